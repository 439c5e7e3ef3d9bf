/*
 * Asks for size detection on an input file, with flags for extended detection and color detection.
 * The values come from explicit arguments or from a size-detect parameter object, whose Extended
 * and DetectColor map to DoExtendedDetection and DoDetectColor.
 */
using System;
using De.Lantavo.Common;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for size detection
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandSizeDetect : LantavoIpcCommandBase
    {
        public string InputFile { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// False unless the caller or the parameter object requests extended detection.
        /// </summary>
        public bool DoExtendedDetection { get; private set; }

        /// <summary>
        /// Color detection in LantavoGraphicsEngine
        /// </summary>
        public bool DoDetectColor { get; private set; }
        public LantavoIpcCommandSizeDetect(
            string fileName,
            bool extended,
            bool detectColor,
            Guid info)
            : base(info)
        {
            InputFile = fileName;
            DoExtendedDetection = extended; 
            DoDetectColor = detectColor;
        }

        public LantavoIpcCommandSizeDetect(
            LantavoGffCommandParameterSizeDetect command,
            Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            InputFile = command.InputFile;
            DoExtendedDetection = command.Extended;
            DoDetectColor = command.DetectColor;
        }

        /// <summary>
        /// Prints the file name and both flags; Password is not included.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + LantavoNewToolsPortable.InvariantFormat(", InputFile={0}, DoExtendedDetection={1}, DoDetectColor={2}",
                InputFile,
                DoExtendedDetection,
                DoDetectColor);
        }
    }
}
