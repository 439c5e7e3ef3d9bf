/*
 * Holds what an area-based command tells the graphics engine: an input file and its type, a page
 * index, a millimeter rectangle on that page, a resolution, the image data format, plus ICC and
 * filter strings. Derived commands either pass the values to the full constructor, which rejects a
 * null rectangle or resolution, or call the Guid-only constructor and fill the protected setters
 * themselves.
 */
using System;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Base class for commands with area information
    /// </summary>
    [Serializable]
    public abstract class LantavoIpcCommandArea : LantavoIpcCommandBase
    {
        public string InputFile { get; protected set; }
        public LantavoFileType FileType { get; protected set; }
        public LantavoImageDataFormat ImageDataFormat { get; protected set; }
        public int PageIndex { get; protected set; }
        public LantavoMillimeterRectangle Rectangle { get; protected set; }
        public LantavoResolution Resolution { get; protected set; }
        public string IccString { get; protected set; }
        public string FilterString { get; protected set; }

        protected LantavoIpcCommandArea(Guid info)
            : base(info)
        {
        }

        /// <summary>
        /// Neither constructor sets IccString or FilterString, so they stay null unless a derived
        /// class assigns them. Only rectangle and resolution are checked; a null file name is
        /// stored as given.
        /// </summary>
        protected LantavoIpcCommandArea(string fileName, LantavoFileType fileType, LantavoImageDataFormat imageDataFormat, int pageIndex, LantavoMillimeterRectangle rectangle, LantavoResolution resolution, Guid info)
            : base(info)
        {
            if (resolution == null)
            {
                throw new ArgumentNullException("resolution");
            }
            if (rectangle == null)
            {
                throw new ArgumentNullException("rectangle");
            }
            InputFile = fileName;
            FileType = fileType;
            PageIndex = pageIndex;
            Rectangle = rectangle;
            Resolution = resolution;
            ImageDataFormat = imageDataFormat;
        }

        /// <summary>
        /// Appends the area fields to the base text, for example "Info=..., InputFile=a.pdf,
        /// FileType=..., PageIndex=0, ...". The ICC and filter strings are left out.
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
