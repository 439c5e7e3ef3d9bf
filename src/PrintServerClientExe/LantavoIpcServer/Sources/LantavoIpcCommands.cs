/*
 * Serializable message objects for the IPC channel: one request that carries print setup for the
 * graphics engine, and replies for completion, size detection, page detail, errors, progress,
 * per-page PostScript files, graphics data chunks, histograms, cost tracking and scanner status.
 * Each class passes a Guid to LantavoIpcCommandBase and exposes its payload through private-set
 * properties that only its constructor assigns, so a built message does not change. Each ToString
 * appends its payload fields to the base text with invariant formatting for tracing. The histogram
 * reply flattens a typed histogram into three channel dictionaries plus a color space tag, and
 * rebuilds a histogram from them on request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Print request for the graphics engine. It is built either from explicit input entries and an
    /// output setup string, or by copying both values from a print command parameter object.
    /// </summary>
    [Serializable]
    public class LantavoIpcCommandGffCallPrint : LantavoIpcCommandBase
    {
        /// <summary>
        /// The input collection must not be null and is stored as given; the output setup string
        /// may be null.
        /// </summary>
        public LantavoIpcCommandGffCallPrint(ICollection<GraphicsEngine.LantavoCommandParameterPrintEntry> engineInputSetups, string engineOutputSetup, Guid info)
            : base(info)
        {
            if (engineInputSetups == null)
            {
                throw new ArgumentNullException("engineInputSetups");
            }
            InputSetupStrings = engineInputSetups;
            OutputSetupString = engineOutputSetup;
        }

        public ICollection<GraphicsEngine.LantavoCommandParameterPrintEntry> InputSetupStrings { get; private set; }

        public string OutputSetupString { get; private set; }

        /// <summary>
        /// Only the command itself is checked for null; its EngineCallInput and EngineCallOutput
        /// are stored as they are.
        /// </summary>
        public LantavoIpcCommandGffCallPrint(GraphicsEngine.LantavoGffCommandParameterPrint command, Guid info)
            : base(info)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            InputSetupStrings = command.EngineCallInput;
            OutputSetupString = command.EngineCallOutput;
        }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", InputSetupStrings={0}, OutputSetupString={1}", InputSetupStrings, OutputSetupString);
        }
    }


    /// <summary>
    /// Generic completion reply with a success flag and an optional log file path;
    /// LantavoIpcReplyHistogramFinished extends it with histogram data.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyCommandFinished : LantavoIpcCommandBase
    {
        public LantavoIpcReplyCommandFinished(bool success, string logFile, Guid info)
            : base(info)
        {
            Success = success;
            LogFile = logFile;
        }

        public bool Success { get; private set; }

        public string LogFile { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", Success={0}, LogFile={1}", Success, LogFile);
        }
    }


    /// <summary>
    /// Reply with the detected file details; Complete tells whether detection finished, and
    /// building one also writes a trace line.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplySizeDetect : LantavoIpcCommandBase
    {
        public LantavoIpcReplySizeDetect(Common.Model.LantavoFileDetail fileDetail, bool complete, Guid info, string logFile)
            : base(info)
        {
            if (fileDetail == null)
            {
                throw new ArgumentNullException("fileDetail");
            }
            FileDetail = fileDetail;
            Complete = complete;
            LogFile = logFile;
            // Only the file name part of OriginalFileName is traced, so the directory does not
            // appear in the log.
            Common.LantavoTracer.TraceInfo(
                "Size detect: File {0}, Type {1}, {2} pages",
                Path.GetFileName(fileDetail.OriginalFileName),
                fileDetail.FileType,
                fileDetail.TotalNumberOfPages);
        }

        public bool Complete { get; private set; }

        public Common.Model.LantavoFileDetail FileDetail { get; private set; }

        public string LogFile { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", FileDetail={0}, Complete={1}, LogFile={2}", FileDetail, Complete, LogFile);
        }
    }


    /// <summary>
    /// Reply for a single page; IndexWithinPageDetails places it in the receiver's page list and is
    /// not range-checked here.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyPageDetail : LantavoIpcCommandBase
    {
        public LantavoIpcReplyPageDetail(Common.Model.LantavoPageDetail pageDetail, int indexWithinPageDetails, Guid info)
            : base(info)
        {
            if (pageDetail == null)
            {
                throw new ArgumentNullException("pageDetail");
            }
            PageDetail = pageDetail;
            IndexWithinPageDetails = indexWithinPageDetails;
        }

        public Common.Model.LantavoPageDetail PageDetail { get; private set; }

        public int IndexWithinPageDetails { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", PageDetail={0}, Index={1}", PageDetail, IndexWithinPageDetails);
        }
    }


    /// <summary>
    /// Wraps a non-null exception as the reply payload.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyError : LantavoIpcCommandBase
    {
        public LantavoIpcReplyError(Exception error, Guid info)
            : base(info)
        {
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }
            Error = error;
        }

        public Exception Error { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", Error={0}", Error);
        }
    }


    /// <summary>
    /// The progress value is passed through unchanged; no range is enforced.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyProgress : LantavoIpcCommandBase
    {
        public LantavoIpcReplyProgress(double progress, Guid info)
            : base(info)
        {
            Progress = progress;
        }

        public double Progress { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", Progress={0}", Progress);
        }
    }


    /// <summary>
    /// Reports one page written as a separate file; neither the path nor the index is validated.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyMultipagePs : LantavoIpcCommandBase
    {
        public LantavoIpcReplyMultipagePs(string pageFilePath, int pageIndex, Guid info)
            : base(info)
        {
            PageFilePath = pageFilePath;
            PageIndex = pageIndex;
        }

        public string PageFilePath { get; private set; }

        public int PageIndex { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", FilePath={0}, PageIndex={1}", PageFilePath, PageIndex);
        }
    }


    /// <summary>
    /// One chunk of graphics data; EndOfData marks the last chunk, and Data may be null.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyGraphicsData : LantavoIpcCommandBase
    {
        public LantavoIpcReplyGraphicsData(byte[] data, bool endOfData, Guid info)
            : base(info)
        {
            Data = data;
            EndOfData = endOfData;
        }

        public byte[] Data { get; private set; }

        public bool EndOfData { get; private set; }

        public override string ToString()
        {
            // Logs only the chunk length, or <na> for null data, not the bytes themselves.
            return base.ToString() + ", Data.Length=" + (Data == null ? "<na>" : Data.Length.ToString(CultureInfo.InvariantCulture));
        }
    }


    [Serializable]
    public class LantavoIpcReplyGraphicsDataInit : LantavoIpcCommandBase
    {
        public LantavoIpcReplyGraphicsDataInit(GraphicsEngine.LantavoGraphicsDataFormat dataFormat, Guid info)
            : base(info)
        {
            DataFormat = dataFormat;
        }

        public GraphicsEngine.LantavoGraphicsDataFormat DataFormat { get; private set; }

        public override string ToString()
        {
            return (base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", DataFormat={0}", DataFormat));
        }
    }


    /// <summary>
    /// Completion reply that stores the histogram as three plain channel dictionaries plus a color
    /// space tag instead of the histogram object.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyHistogramFinished : LantavoIpcReplyCommandFinished
    {
        public LantavoIpcReplyHistogramFinished(Common.Model.LantavoHistogram histogram, bool success, string logFile, Guid info)
            : base(success, logFile, info)
        {
            if (histogram == null)
            {
                throw new ArgumentNullException("histogram");
            }
            // Slot mapping: for RGB, One is red, Two is green and Three is blue; for Lab, One is
            // a, Two is b and Three is L. Histogram() must use the same mapping to rebuild the
            // channels.
            var rgb = histogram as Common.LantavoHistogramRgb;
            var lab = histogram as Common.Model.LantavoHistogramLab;
            // If the histogram is neither RGB nor Lab, no branch runs: the three dictionaries stay
            // null and ColorSpace keeps its default value.
            if (rgb != null)
            {
                HistogramDataThree = rgb.BlueChannel.HistogramData;
                HistogramDataOne = rgb.RedChannel.HistogramData;
                HistogramDataTwo = rgb.GreenChannel.HistogramData;
                ColorSpace = Common.LantavoColorManagementColorSpace.LantavoRgb;
            }
            if (lab != null)
            {
                HistogramDataThree = lab.LChannel.HistogramData;
                HistogramDataOne = lab.AChannel.HistogramData;
                HistogramDataTwo = lab.BChannel.HistogramData;
                ColorSpace = Common.LantavoColorManagementColorSpace.LantavoCieLab;
            }
        }

        public Dictionary<byte, Int32> HistogramDataOne { get; private set; }

        public Dictionary<byte, Int32> HistogramDataTwo { get; private set; }

        public Dictionary<byte, Int32> HistogramDataThree { get; private set; }

        public Common.LantavoColorManagementColorSpace ColorSpace { get; private set; }

        /// <summary>
        /// Builds a new histogram of the stored color space by feeding each dictionary back into
        /// the channel it came from. For any other ColorSpace value it traces an error and returns
        /// null.
        /// </summary>
        public Common.Model.LantavoHistogram Histogram()
        {
            switch (ColorSpace)
            {
                case Common.LantavoColorManagementColorSpace.LantavoCieLab:
                {
                    var hist = new Common.Model.LantavoHistogramLab();
                    hist.LChannel.SetHistogramData(HistogramDataThree);
                    hist.AChannel.SetHistogramData(HistogramDataOne);
                    hist.BChannel.SetHistogramData(HistogramDataTwo);
                    return hist;
                }
                case Common.LantavoColorManagementColorSpace.LantavoRgb:
                {
                    var hist = new Common.LantavoHistogramRgb();
                    hist.BlueChannel.SetHistogramData(HistogramDataThree);
                    hist.RedChannel.SetHistogramData(HistogramDataOne);
                    hist.GreenChannel.SetHistogramData(HistogramDataTwo);
                    return hist;
                }
            }
            Common.LantavoTracer.TraceError("Unsupported color space {0}", ColorSpace);
            return null;
        }

        public override string ToString()
        {
            // Placeholder {3} puts ColorSpace first in the text, even though it is the last
            // argument.
            return (base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", ColorSpace={3}, HistogramDataOne={0}, HistogramDataTwo={1}, HistogramDataThree={2}", HistogramDataOne, HistogramDataTwo,
                HistogramDataThree, ColorSpace));
        }
    }


    /// <summary>
    /// Cost tracking result tied to a print object by its numeric id; only the data object is
    /// checked for null.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyCostTrackingData : LantavoIpcCommandBase
    {
        public LantavoIpcReplyCostTrackingData(
            Common.Model.LantavoCostTrackingData costTrackingData,
            long printObjectId,
            Guid info)
            : base(info)
        {
            if (costTrackingData == null)
            {
                throw new ArgumentNullException("costTrackingData");
            }
            PrintObjectId = printObjectId;
            CostTrackingData = costTrackingData;
        }

        public long PrintObjectId { get; private set; }

        public Common.Model.LantavoCostTrackingData CostTrackingData { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", PrintObjectId={0}, CostTrackingData={1}", PrintObjectId, CostTrackingData);
        }
    }


    /// <summary>
    /// Scanner status reply; the status object is required.
    /// </summary>
    [Serializable]
    public class LantavoIpcReplyScannerStatus : LantavoIpcCommandBase
    {
        public LantavoIpcReplyScannerStatus(Common.LantavoScannerStatus scannerStatus, Guid info)
            : base(info)
        {
            if (scannerStatus == null)
            {
                throw new ArgumentNullException("scannerStatus");
            }
            ScannerStatus = scannerStatus;
        }

        public Common.LantavoScannerStatus ScannerStatus { get; private set; }

        public override string ToString()
        {
            return base.ToString() + Common.LantavoNewToolsPortable.InvariantFormat(", ScannerStatus={0}", ScannerStatus);
        }
    }
}
