/*
 * Requests a preview rendered as a set of tiles. Besides the area data it carries the overall
 * preview size, the tile list, an output resolution, the HPGL, PostScript and file format
 * settings, a color mode and color space, and a scan pass cache string. Both constructors set
 * every property: one from explicit arguments and one from a preview-tiles parameter object. Only
 * the explicit constructor runs the base null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Specialized command for preview generation
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandPreviewTile : LantavoIpcCommandArea
    {
        public long PreviewWidth { get; private set; }
        public long PreviewHeight { get; private set; }
        /// <summary>
        /// Stored as the reference passed in, not copied. A lazily evaluated sequence is evaluated
        /// again each time it is enumerated, including by ToString.
        /// </summary>
        public IEnumerable<LantavoGffPreviewTile> Tiles { get; private set; }
        public LantavoResolution OutputResolution { get; private set; }
        public LantavoHpglSetting HpglSetting { get; private set; }
        public LantavoPsSetting PsSetting { get; private set; }
        public LantavoFileFormatSetting FileFormatSetting { get; private set; }
        public LantavoColorMode ColorMode { get; private set; }
        public LantavoColorManagementColorSpace ColorSpace { get; private set; }
        public string ScanPassCache { get; private set; }

        /// <summary>
        /// The caller passes the resolution of the source area and a separate outputResolution.
        /// filterString and iccString go to the protected base properties.
        /// </summary>
        public LantavoIpcCommandPreviewTile(string fileName,
            LantavoFileType fileType,
            LantavoImageDataFormat imageDataFormat,
            int pageIndex,
            LantavoMillimeterRectangle rectangle,
            long previewWidth,
            long previewHeight,
            IEnumerable<LantavoGffPreviewTile> tiles,
            LantavoResolution resolution,
            Guid info,
            LantavoResolution outputResolution,
            string filterString,
            string iccString,
            LantavoHpglSetting hpglSetting,
            LantavoPsSetting psSetting,
            LantavoFileFormatSetting fileFormatSetting,
            LantavoColorMode colorMode,
            LantavoColorManagementColorSpace colorSpace,
            string scanPassCache)
            : base(fileName, fileType, imageDataFormat, pageIndex, rectangle, resolution, info)
        {
            PreviewWidth = previewWidth;
            PreviewHeight = previewHeight;
            Tiles = tiles;
            OutputResolution = outputResolution;
            FilterString = filterString;
            IccString = iccString;
            HpglSetting = hpglSetting;
            PsSetting = psSetting;
            FileFormatSetting = fileFormatSetting;
            ScanPassCache = scanPassCache;
            ColorMode = colorMode;
            ColorSpace = colorSpace;
        }

        /// <summary>
        /// A null command throws ArgumentNullException before any property is set.
        /// </summary>
        public LantavoIpcCommandPreviewTile(
            LantavoGffCommandParameterPreviewTiles command,
            Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            PreviewWidth = command.PreviewWidth;
            PreviewHeight = command.PreviewHeight;
            InputFile = command.InputFile;
            FileType = command.FileType;
            PageIndex = command.PageIndex;
            Rectangle = command.Rectangle;
            Resolution = command.Resolution;
            ImageDataFormat = command.ImageDataFormat;
            Tiles = command.Tiles;
            OutputResolution = command.OutputResolution;
            FilterString = command.FilterString;
            IccString = command.IccString;
            HpglSetting = command.HpglSetting;
            PsSetting = command.PsSetting;
            FileFormatSetting = command.FileFormatSetting;
            ColorMode = command.ColorMode;
            ColorSpace = command.ColorSpace;
            ScanPassCache = command.ScanPassCache;
        }

        /// <summary>
        /// Tiles.Count() enumerates the sequence, so Tiles must not be null here; for example, four
        /// tiles print as "Tiles=4". The settings objects, the strings and the output resolution
        /// are left out.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + LantavoNewToolsPortable.InvariantFormat(", PreviewWidth={0}, PreviewHeight={1}, InputFile={2}, FileType={3}, PageIndex={4}, Rectangle={5}, Resolution={6}, Tiles={7}, ImageDataFormat={8}",
                PreviewWidth,
                PreviewHeight,
                InputFile,
                FileType,
                PageIndex,
                Rectangle,
                Resolution,
                Tiles.Count(),
                ImageDataFormat);
        }
    }
}
