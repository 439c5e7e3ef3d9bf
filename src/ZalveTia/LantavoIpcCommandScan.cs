/*
 * Carries a scanner parameter string and an engine output setup string for a scan, plus a preview
 * data width and a main-scan flag. Each of the two constructors fills a different one of these
 * last two values.
 */
using System;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for data exchange with graphics engine
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandScan : LantavoIpcCommandBase
    {
        public string ScannerParameter { get; private set; }
        public string OutputSetupString { get; private set; }

        /// <summary>
        /// Set only by the parameter-object constructor; the explicit constructor leaves it at 0.
        /// </summary>
        public uint PreviewDataWidth { get; private set; }

        /// <summary>
        /// Set only by the explicit constructor; the parameter-object constructor leaves it false.
        /// </summary>
        public bool IsMainScan { get; private set; }

        public LantavoIpcCommandScan(
            string scannerParameter,
            string engineOutputSetup,
            Guid info,
            bool isMainScan)
            : base(info)
        {
            ScannerParameter = scannerParameter;
            OutputSetupString = engineOutputSetup;
            IsMainScan = isMainScan;
        }

        public LantavoIpcCommandScan(
            GraphicsEngine.LantavoGffCommandParameterScan command,
            Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            ScannerParameter = command.ScannerParameter;
            OutputSetupString = command.EngineCallOutput;
            PreviewDataWidth = command.PreviewDataWidth;
        }

        /// <summary>
        /// IsMainScan is not printed.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", ScannerParameter={0}, OutputSetupString={1}, PreviewDataWidth={2}",
                ScannerParameter,
                OutputSetupString,
                PreviewDataWidth);
        }
    }
}
