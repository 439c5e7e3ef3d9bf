/*
 * Parameter objects for graphics engine commands: engine calls, print, size detect, scan and
 * scanner control. It also has an abstract page area that the histogram, preview and preview tile
 * requests extend with their own outputs. None of these holds logic; each is a set of public
 * get-and-set properties that a caller fills in. Two enums and a few empty serializable classes
 * complete the set.
 */
using System;
using System.Collections.Generic;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;

namespace De.Lantavo.GraphicsEngine
{
    public enum LantavoScannerCommand
    {
        /// <summary>
        /// Status is 0, so it is the value of an unset ScannerCommand.
        /// </summary>
        Status,
        Scan
    }

    public enum LantavoGraphicsDataFormat
    {
        Rgb,
        Cmyk
    }

    [Serializable]
    public class LantavoGffPreviewTile
    {
    }

    [Serializable]
    public class LantavoCommandParameterPrintEntry
    {
    }

    public class LantavoGffCommandParameterEngineCall
    {
        public string EngineCallInput { get; set; }
        public string EngineCallOutput { get; set; }
    }

    public class LantavoGffCommandParameterPrint
    {
        /// <summary>
        /// Unlike the engine call, print input is a collection of entries rather than a string.
        /// </summary>
        public ICollection<LantavoCommandParameterPrintEntry> EngineCallInput { get; set; }
        public string EngineCallOutput { get; set; }
    }

    public class LantavoGffCommandParameterSizeDetect
    {
        public string InputFile { get; set; }
        public bool Extended { get; set; }
        public bool DetectColor { get; set; }
    }

    public class LantavoGffCommandParameterScan
    {
        public string ScannerParameter { get; set; }
        public string EngineCallOutput { get; set; }
        /// <summary>
        /// The type is unsigned, so this width can never be negative.
        /// </summary>
        public uint PreviewDataWidth { get; set; }
    }

    public class LantavoGffCommandParameterScanner
    {
        public string ScannerParameter { get; set; }
        public string GeneralParameter { get; set; }
        public string JobParameter { get; set; }
        public LantavoScannerCommand ScannerCommand { get; set; }
    }

    /// <summary>
    /// Area of a page that histogram, preview and preview tiles are made of
    /// </summary>
    public abstract class LantavoGffCommandParameterArea
    {
        public string InputFile { get; set; }
        public LantavoFileType FileType { get; set; }
        public LantavoImageDataFormat ImageDataFormat { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// Rectangle is given in millimetres and Resolution in dpi, as their model types define.
        /// </summary>
        public LantavoMillimeterRectangle Rectangle { get; set; }
        public LantavoResolution Resolution { get; set; }
        public string IccString { get; set; }
        public string FilterString { get; set; }
    }

    public class LantavoGffCommandParameterHistogram : LantavoGffCommandParameterArea
    {
        /// <summary>
        /// Left unset, this holds 0, which is neither LantavoRgb nor LantavoCieLab.
        /// </summary>
        public LantavoColorManagementColorSpace ColorSpace { get; set; }
    }

    public class LantavoGffCommandParameterPreview : LantavoGffCommandParameterArea
    {
        public long PreviewWidth { get; set; }
        public long PreviewHeight { get; set; }
        public string OutputFile { get; set; }
        public uint GraphicsDataWidth { get; set; }
    }

    public class LantavoGffCommandParameterPreviewTiles : LantavoGffCommandParameterArea
    {
        public long PreviewWidth { get; set; }
        public long PreviewHeight { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so a lazy sequence may be enumerated again by each reader.
        /// </summary>
        public IEnumerable<LantavoGffPreviewTile> Tiles { get; set; }
        public LantavoResolution OutputResolution { get; set; }
        public LantavoHpglSetting HpglSetting { get; set; }
        /// <summary>
        /// LantavoPsSetting has only static members, so an instance carries no per-request values.
        /// </summary>
        public LantavoPsSetting PsSetting { get; set; }
        public LantavoFileFormatSetting FileFormatSetting { get; set; }
        public LantavoColorMode ColorMode { get; set; }
        public LantavoColorManagementColorSpace ColorSpace { get; set; }
        public string ScanPassCache { get; set; }
    }
}
