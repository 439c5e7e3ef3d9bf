/*
 * Wraps a received IPC command so event handlers get it as event data.
 */
using System;

namespace De.Lantavo.Ipc
{
    public class LantavoDataReceivedEventArgs : EventArgs
    {
        public LantavoIpcCommandBase Command { get; }

        public LantavoDataReceivedEventArgs(LantavoIpcCommandBase command)
        {
            Command = command;
        }
    }
}
