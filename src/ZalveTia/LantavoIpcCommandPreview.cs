/*
 * Asks for a preview image of an area. On top of the area data it carries a preview width and
 * height, an output file name and a data width. Like the other area commands, it is built either
 * from explicit values or by copying from a preview parameter object.
 */
using System;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for preview generation
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandPreview : LantavoIpcCommandArea
    {
        public long PreviewWidth { get; private set; }
        public long PreviewHeight { get; private set; }
        public string OutputFile { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so a caller can set it after
        /// construction. The explicit constructor leaves it at 0.
        /// </summary>
        public uint DataWidth { get; set; }
    

        /// <summary>
        /// Leaves DataWidth at 0 and IccString and FilterString null. The base constructor throws
        /// on a null rectangle or resolution.
        /// </summary>
        public LantavoIpcCommandPreview(string fileName,
                                    LantavoFileType fileType,
                                    LantavoImageDataFormat imageDataFormat,
                                    int pageIndex,
                                    LantavoMillimeterRectangle rectangle,
                                    long previewWidth,
                                    long previewHeight,
                                    string outputFileName,
                                    LantavoResolution resolution,
                                    Guid info)
            : base(fileName, fileType, imageDataFormat, pageIndex, rectangle, resolution, info)
        {
            PreviewWidth = previewWidth;
            PreviewHeight = previewHeight;
            OutputFile = outputFileName;
        }

        /// <summary>
        /// Copies GraphicsDataWidth into DataWidth, together with the ICC and filter strings. The
        /// base null checks do not run on this path.
        /// </summary>
        public LantavoIpcCommandPreview(
            LantavoGffCommandParameterPreview command,
            Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            PreviewWidth = command.PreviewWidth;
            PreviewHeight = command.PreviewHeight;
            OutputFile = command.OutputFile;
            InputFile = command.InputFile;
            FileType = command.FileType;
            PageIndex = command.PageIndex;
            Rectangle = command.Rectangle;
            Resolution = command.Resolution;
            DataWidth = command.GraphicsDataWidth;
            ImageDataFormat = command.ImageDataFormat;
            IccString = command.IccString;
            FilterString = command.FilterString;
        }

        /// <summary>
        /// Prints every field except the ICC and filter strings.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + LantavoNewToolsPortable.InvariantFormat(", PreviewWidth={0}, PreviewHeight={1}, OutputFile={2}, InputFile={3}, FileType={4}, PageIndex={5}, Rectangle={6}, Resolution={7}, DataWidth={8}, ImageDataFormat={9}",
                PreviewWidth,
                PreviewHeight,
                OutputFile,
                InputFile,
                FileType,
                PageIndex,
                Rectangle,
                Resolution,
                DataWidth,
                ImageDataFormat);
        }
    }
}
