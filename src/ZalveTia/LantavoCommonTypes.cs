/*
 * Holds a shared colour-space enum, an RGB histogram with three channels and an empty serializable
 * scanner status.
 */
using System;
using De.Lantavo.Common.Model;

namespace De.Lantavo.Common
{
    public enum LantavoColorManagementColorSpace
    {
        /// <summary>
        /// Values start at 1, so an unset field of this type holds 0, which names no member.
        /// </summary>
        LantavoRgb = 1,
        LantavoCieLab = 2
    }

    public class LantavoHistogramRgb : LantavoHistogram
    {
        public LantavoHistogramChannel RedChannel { get; } = new LantavoHistogramChannel();
        public LantavoHistogramChannel GreenChannel { get; } = new LantavoHistogramChannel();
        public LantavoHistogramChannel BlueChannel { get; } = new LantavoHistogramChannel();
    }

    [Serializable]
    public class LantavoScannerStatus
    {
    }
}
