/*
 * Shared data model. It holds histograms whose channels map byte values to counts, and enums for
 * file type, image format and colour mode. It also has serializable file details, plus fixed
 * millimetre rectangles and dpi resolutions that print with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace De.Lantavo.Common.Model
{
    /// <summary>
    /// Has no members, so readers cast to the Lab or Rgb subclass to reach the channels.
    /// </summary>
    public abstract class LantavoHistogram
    {
    }

    public class LantavoHistogramLab : LantavoHistogram
    {
        public LantavoHistogramChannel LChannel { get; } = new LantavoHistogramChannel();
        public LantavoHistogramChannel AChannel { get; } = new LantavoHistogramChannel();
        public LantavoHistogramChannel BChannel { get; } = new LantavoHistogramChannel();
    }

    public class LantavoHistogramChannel
    {
        /// <summary>
        /// Maps a byte key to an int count, and starts as an empty dictionary.
        /// </summary>
        public Dictionary<byte, int> HistogramData { get; private set; } = new Dictionary<byte, int>();

        /// <summary>
        /// Stores the given reference, not a copy, so later changes by the caller show here; null
        /// is stored as given.
        /// </summary>
        public void SetHistogramData(Dictionary<byte, int> histogramData)
        {
            HistogramData = histogramData;
        }
    }

    public enum LantavoFileType
    {
        /// <summary>
        /// Unknown is 0, so it is the default of an unset FileType.
        /// </summary>
        Unknown,
        PostScript,
        Pdf
    }

    public enum LantavoImageDataFormat
    {
        Rgb,
        Cmyk
    }

    public enum LantavoColorMode
    {
        Color,
        Grayscale
    }

    [Serializable]
    public class LantavoFileDetail
    {
        public string OriginalFileName { get; set; }
        public LantavoFileType FileType { get; set; }
        public int TotalNumberOfPages { get; set; }
    }

    [Serializable]
    public class LantavoPageDetail
    {
    }

    [Serializable]
    public class LantavoCostTrackingData
    {
    }

    /// <summary>
    /// Position and size of an area in millimetres
    /// </summary>
    [Serializable]
    public class LantavoMillimeterRectangle
    {
        /// <summary>
        /// Does no checks, so negative or zero sizes are kept as given, and the private setters
        /// stop any change from outside the class afterwards.
        /// </summary>
        public LantavoMillimeterRectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public override string ToString()
        {
            // The invariant culture keeps the decimal point, so (10.5, 20, 100, 50) gives
            // "10.5mm,20mm 100mm x 50mm" in any locale.
            return string.Format(CultureInfo.InvariantCulture, "{0}mm,{1}mm {2}mm x {3}mm", X, Y, Width, Height);
        }
    }

    /// <summary>
    /// Horizontal and vertical resolution in dpi
    /// </summary>
    [Serializable]
    public class LantavoResolution
    {
        public LantavoResolution(double horizontal, double vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        public double Horizontal { get; private set; }
        public double Vertical { get; private set; }

        public override string ToString()
        {
            // For example, (300, 600) gives "300 x 600 dpi" whatever the current culture.
            return string.Format(CultureInfo.InvariantCulture, "{0} x {1} dpi", Horizontal, Vertical);
        }
    }

    public enum LantavoPostscriptAntiAliasingMode
    {
        Off = 1,
        Full = 4
    }

    /// <summary>
    /// PostScript settings; the static members are the defaults that the engine is started with
    /// </summary>
    [Serializable]
    public class LantavoPsSetting
    {
        /// <summary>
        /// These properties are static, so one value is shared across the whole process, and
        /// setting one changes what every later reader sees. The defaults are Full, Full, false,
        /// false and 0.
        /// </summary>
        public static LantavoPostscriptAntiAliasingMode TextAlphaBits { get; set; } = LantavoPostscriptAntiAliasingMode.Full;
        public static LantavoPostscriptAntiAliasingMode GraphicsAlphaBits { get; set; } = LantavoPostscriptAntiAliasingMode.Full;
        public static bool AlignToPixels { get; set; }
        public static bool SuppressDelayBind { get; set; }
        public static byte MinimumLineWidthMode { get; set; }
    }

    [Serializable]
    public class LantavoHpglSetting
    {
    }

    [Serializable]
    public class LantavoFileFormatSetting
    {
    }
}
