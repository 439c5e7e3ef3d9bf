/*
 * Carries an input and an output setup string for one graphics engine call, optionally with a
 * preview data width. The strings are either given directly or copied from an engine-call
 * parameter object.
 */
using System;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for data exchange with graphics engine
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandGffCall : LantavoIpcCommandBase
    {
        public string InputSetupString { get; private set; }
        public string OutputSetupString { get; private set; }
        /// <summary>
        /// Zero unless the four-argument constructor supplies a value; the other two constructors
        /// leave it at 0.
        /// </summary>
        public uint PreviewDataWidth { get; private set; }

        public LantavoIpcCommandGffCall(
            string engineInputSetup,
            string engineOutputSetup,
            Guid info)
            : base(info)
        {
            InputSetupString = engineInputSetup;
            OutputSetupString = engineOutputSetup;
            PreviewDataWidth = 0;
        }

        public LantavoIpcCommandGffCall(
            string engineInputSetup,
            string engineOutputSetup,
            Guid info,
            uint previewDataWidth)
            : base(info)
        {
            InputSetupString = engineInputSetup;
            OutputSetupString = engineOutputSetup;
            PreviewDataWidth = previewDataWidth;
        }


        /// <summary>
        /// Copies EngineCallInput and EngineCallOutput. A null command throws before anything is
        /// assigned, and PreviewDataWidth keeps its default of 0.
        /// </summary>
        public LantavoIpcCommandGffCall(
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

        /// <summary>
        /// Prints both setup strings in full, followed by the width.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", InputSetupString={0}, OutputSetupString={1}, PreviewDataWidth={2}",
                InputSetupString,
                OutputSetupString,
                PreviewDataWidth);
        }
    }

}
