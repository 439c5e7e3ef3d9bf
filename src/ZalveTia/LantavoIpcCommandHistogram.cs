/*
 * Asks for a histogram of an area of a page and adds a color space to the area data. It is built
 * either from explicit values, which go through the base null checks, or by copying every field
 * from a histogram parameter object.
 */
using System;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for histogram generation
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandHistogram : LantavoIpcCommandArea
    {
        /// <summary>
        /// Set by both constructors; this is the only field the command adds to the area data.
        /// </summary>
        public LantavoColorManagementColorSpace ColorSpace { get; protected set; }

        public LantavoIpcCommandHistogram(string fileName,
                                      LantavoFileType fileType,
                                      LantavoImageDataFormat imageDataFormat,
                                      int pageIndex,
                                      LantavoMillimeterRectangle rectangle,
                                      LantavoResolution resolution,
                                      Guid info,
                                      LantavoColorManagementColorSpace colorSpace)
            : base(fileName, fileType, imageDataFormat, pageIndex, rectangle, resolution, info)
        {
            ColorSpace = colorSpace;
        }

        /// <summary>
        /// Copies every area field, including the ICC and filter strings that the full constructor
        /// leaves null. This path skips the base null checks, so Rectangle and Resolution hold
        /// whatever the parameter object holds.
        /// </summary>
        public LantavoIpcCommandHistogram(
            LantavoGffCommandParameterHistogram command,
            Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            InputFile = command.InputFile;
            FileType = command.FileType;
            PageIndex = command.PageIndex;
            Rectangle = command.Rectangle;
            Resolution = command.Resolution;
            ImageDataFormat = command.ImageDataFormat;
            ColorSpace = command.ColorSpace;
            IccString = command.IccString;
            FilterString = command.FilterString;
        }

        /// <summary>
        /// ColorSpace, IccString and FilterString are not included in the output.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + LantavoNewToolsPortable.InvariantFormat(", InputFile={0}, FileType={1}, PageIndex={2}, Rectangle={3}, Resolution={4}, ImageDataFormat={5}",
                InputFile,
                FileType,
                PageIndex,
                Rectangle,
                Resolution,
                ImageDataFormat);
        }
    }
}
