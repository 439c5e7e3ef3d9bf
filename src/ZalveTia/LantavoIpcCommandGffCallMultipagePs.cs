using System;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for data exchange with graphics engine when preparing a multi-page ps for printing,
    /// The Main Thread waits for the graphic engine process to finish to know if a multi-page includes pages with
    /// different orientations
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandGffCallMultipagePs : LantavoIpcCommandBase
    {
        /// <summary>
        /// It carries the same setup strings as a plain engine call. Being a separate type lets the
        /// receiver tell a multi-page print preparation apart by type alone.
        /// </summary>
        public string InputSetupString { get; private set; }
        public string OutputSetupString { get; private set; }

        public LantavoIpcCommandGffCallMultipagePs(
            string engineInputSetup,
            string engineOutputSetup,
            Guid info)
            : base(info)
        {
            InputSetupString = engineInputSetup;
            OutputSetupString = engineOutputSetup;
        }

        /// <summary>
        /// Throws on a null parameter object. Otherwise it copies the engine input and output
        /// setups unchanged.
        /// </summary>
        public LantavoIpcCommandGffCallMultipagePs(
            GraphicsEngine.LantavoGffCommandParameterEngineCall command,
            Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            InputSetupString = command.EngineCallInput;
            OutputSetupString = command.EngineCallOutput;
        }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", InputSetupString={0}, OutputSetupString={1}",
                InputSetupString,
                OutputSetupString);
        }
    }
}
