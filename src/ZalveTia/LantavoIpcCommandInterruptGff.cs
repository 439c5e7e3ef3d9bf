using System;

namespace De.Lantavo.Ipc 
{
    /// <summary>
    /// Specialized command to interrupt graphics engine
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandInterruptGff : LantavoIpcCommandBase
    {
        public LantavoIpcCommandInterruptGff(Guid info) : base(info) {}
    }
}
