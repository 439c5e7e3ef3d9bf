/*
 * Carries one scanner command value together with general, scanner and job parameter strings. It
 * is built either from explicit values or by copying a scanner parameter object field for field;
 * neither path checks the strings.
 */
using System;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for scanner
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandScanner : LantavoIpcCommandBase
    {
        public LantavoScannerCommand ScannerCommand { get; private set; }
        public string GeneralParameter { get; private set; }
        public string ScannerParameter { get; private set; }
        public string JobParameter { get; private set; }

        public LantavoIpcCommandScanner(
            LantavoScannerCommand scannerCommand,
            string generalParameter,
            string scannerParameter,
            string jobParameter,
            Guid info)
            : base(info)
        {
            ScannerParameter = scannerParameter;
            GeneralParameter = generalParameter;
            JobParameter = jobParameter;
            ScannerCommand = scannerCommand;
        }

        /// <summary>
        /// A null command throws ArgumentNullException; otherwise the four fields are copied as
        /// they are.
        /// </summary>
        public LantavoIpcCommandScanner(
            LantavoGffCommandParameterScanner command,
            Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            ScannerParameter = command.ScannerParameter;
            GeneralParameter = command.GeneralParameter;
            JobParameter = command.JobParameter;
            ScannerCommand = command.ScannerCommand;
        }

        /// <summary>
        /// Prints the command value under the key "Command", followed by the three parameter
        /// strings.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", Command={0}, GeneralParameter={1}, ScannerParameter={2}, JobParameter={3}",
                ScannerCommand,
                GeneralParameter,
                ScannerParameter,
                JobParameter);
        }
    }
}
