/*
 * Exercises the named-pipe link between LantavoIpcServer and LantavoIpcClient: starting the real
 * engine program, connection failures, every command and reply crossing the pipe intact, ordering
 * when the peer closes, malformed frames and refused null arguments. Most tests use ConnectedEnds,
 * where the server starts a child that never touches the pipe and a client in the test process
 * takes the engine's end, so events on both ends are observed here. Events arrive on listener
 * threads and are pushed into BlockingCollections. Next takes them one at a time and fails the
 * test once Timeout runs out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;
using Xunit;

namespace De.Lantavo.Ipc.Tests
{
    public class LantavoIpcTests
    {
        /// <summary>
        /// Bound on every wait below, including process start and pipe connection; a wait that
        /// exceeds it fails the test instead of hanging it.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Shared geometry values, so that commands built in different ways within one test get
        /// identical inputs and their ToString output can be compared.
        /// </summary>
        static readonly LantavoMillimeterRectangle Rectangle = new LantavoMillimeterRectangle(1, 2, 210, 297);
        static readonly LantavoResolution Resolution = new LantavoResolution(300, 600);

        // env takes the pipe id for a variable and runs the rest: a child that ends by itself after a second without connecting
        const string ChildThatDoesNotConnect = "env";
        /// <summary>
        /// The command env runs after setting the variable: the child sleeps for one second and
        /// exits without touching the pipe, so only the test's own peer can connect.
        /// </summary>
        const string ItsArguments = "sleep 1";

        static string NewPipeId()
        {
            // The id has the form "ZALVETIA_PIPE=" followed by 32 hex digits (GUID format "N" has
            // no hyphens), so env can take it as a variable assignment. A fresh GUID per call
            // keeps the pipes of different tests apart.
            return "ZALVETIA_PIPE=" + Guid.NewGuid().ToString("N");
        }

        static T Next<T>(BlockingCollection<T> items)
        {
            T item;
            // A BlockingCollection created without arguments is FIFO, so successive calls return
            // items in the order the event handlers added them; the tests that compare sequences
            // rely on this.
            Assert.True(items.TryTake(out item, Timeout), "nothing arrived in time");
            return item;
        }

        /// <summary>
        /// Collects the Trace output written while action runs and returns it as text.
        /// </summary>
        static string Traced(Action action)
        {
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                action();
            }
            finally
            {
                // Trace.Listeners is global, so the listener is removed even when action throws;
                // otherwise it would keep collecting output from later tests.
                Trace.Listeners.Remove(listener);
            }
            return log.ToString();
        }

        /// <summary>
        /// A server whose started child ends without connecting, and a client in this process as the engine's end
        /// </summary>
        sealed class ConnectedEnds : IDisposable
        {
            public readonly LantavoIpcServer Server = new LantavoIpcServer();
            public readonly LantavoIpcClient Client;
            /// <summary>
            /// What each end's DataReceived delivered, kept in arrival order for Next.
            /// </summary>
            public readonly BlockingCollection<LantavoIpcCommandBase> ServerReceived = new BlockingCollection<LantavoIpcCommandBase>();
            public readonly BlockingCollection<LantavoIpcCommandBase> ClientReceived = new BlockingCollection<LantavoIpcCommandBase>();
            /// <summary>
            /// The event args of each PipeReadWriteError, so that tests can check that there were
            /// none or inspect their Error.
            /// </summary>
            public readonly BlockingCollection<LantavoIpcErrorEventArgs> ServerErrors = new BlockingCollection<LantavoIpcErrorEventArgs>();
            public readonly BlockingCollection<LantavoIpcErrorEventArgs> ClientErrors = new BlockingCollection<LantavoIpcErrorEventArgs>();

            /// <summary>
            /// Order matters: handlers are attached before Start so that ClientConnected cannot be
            /// missed, and the client uses the same pipe id so that it, not the child, connects.
            /// The constructor returns only after a full exchange, so a test can send from either
            /// end at once.
            /// </summary>
            public ConnectedEnds()
            {
                var pipeId = NewPipeId();
                var connected = new ManualResetEventSlim();
                Server.ClientConnected += (sender, e) => connected.Set();
                Server.DataReceived += (sender, e) => ServerReceived.Add(e.Command);
                Server.PipeReadWriteError += (sender, e) => ServerErrors.Add(e);
                Server.Start(ChildThatDoesNotConnect, pipeId, ItsArguments);
                Client = new LantavoIpcClient(pipeId);
                Client.DataReceived += (sender, e) => ClientReceived.Add(e.Command);
                Client.PipeReadWriteError += (sender, e) => ClientErrors.Add(e);
                Client.StartListeningThread();
                // Construction fails here if the client has not connected within Timeout.
                Assert.True(connected.Wait(Timeout));
                // the client sends only once its own end is connected, which it is when it has read
                Server.SendCommand(new LantavoIpcCommandInterruptGff(Guid.NewGuid()));
                // Consumes the handshake command, so ClientReceived holds only what the test
                // itself sends.
                Next(ClientReceived);
            }

            public void Dispose()
            {
                // Only the server is disposed; closing its end is what the client sees as a
                // dropped pipe, as MessagesSentBeforeThePeerClosesAreAllRaisedInOrderThenTheDrop
                // checks.
                Server.Dispose();
            }
        }

        [Fact]
        public void TheServerStartsTheEngineWhichAnswersACommand()
        {
            using (var server = new LantavoIpcServer())
            {
                var connected = new ManualResetEventSlim();
                var replies = new BlockingCollection<LantavoIpcCommandBase>();
                server.ClientConnected += (sender, e) => connected.Set();
                server.DataReceived += (sender, e) => replies.Add(e.Command);
                // Runs the LantavoGraphicsEngine program from the test output directory. With no
                // further arguments it receives only the pipe id, connects and answers each
                // command with a finished reply carrying that command's Info.
                server.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LantavoGraphicsEngine.exe"), NewPipeId(), "");
                Assert.True(connected.Wait(Timeout));

                var command = new LantavoIpcCommandSizeDetect("a.pdf", false, false, Guid.NewGuid());
                server.SendCommand(command);
                var reply = Assert.IsType<LantavoIpcReplyCommandFinished>(Next(replies));
                // Matching Info ties the reply to the command it answers.
                Assert.Equal(command.Info, reply.Info);
                Assert.True(reply.Success);
            }
        }

        [Fact]
        public void AClientWithNobodyServingItsPipeRaisesConnectionFailed()
        {
            var failures = new BlockingCollection<LantavoIpcErrorEventArgs>();
            // Nothing serves this pipe, so the client's attempt to connect can only run out of
            // time.
            var client = new LantavoIpcClient(NewPipeId());
            client.ConnectionFailed += (sender, e) => failures.Add(e);
            client.StartListeningThread();
            // The failure is reported through ConnectionFailed with a TimeoutException, not thrown
            // from StartListeningThread. The test passes only if the client's own connect timeout
            // ends within Timeout.
            Assert.IsType<TimeoutException>(Next(failures).Error);
        }

        [Fact]
        public void TheEngineProcessEndingRaisesConnectionFailed()
        {
            using (var server = new LantavoIpcServer())
            {
                var failed = new ManualResetEventSlim();
                server.ConnectionFailed += (sender, e) => failed.Set();
                // The child exits about a second after start without connecting, and the server
                // reports this as ConnectionFailed.
                server.Start(ChildThatDoesNotConnect, NewPipeId(), ItsArguments);
                Assert.True(failed.Wait(Timeout));
            }
        }

        [Fact]
        public void EachKindOfCommandAndReplyKeepsItsFieldsAcrossThePipe()
        {
            // Has an inner exception, to show that the whole exception chain crosses the pipe and
            // not only the outer message.
            var error = new InvalidOperationException("engine failed", new IOException("disk full"));
            // 3 MiB is 3,145,728 bytes, enough to make this one frame far larger than any of the
            // others. The fixed seed 1 makes its content the same on every run.
            var data = new byte[3 * 1024 * 1024];
            new Random(1).NextBytes(data);
            var fileDetail = new LantavoFileDetail { OriginalFileName = "/in/a.pdf", FileType = LantavoFileType.Pdf, TotalNumberOfPages = 3 };
            // One instance of each command and reply type except the histogram reply, which is
            // tested separately. All of them go from client to server, because the direction does
            // not change how a message is encoded.
            var sent = new List<LantavoIpcCommandBase>
            {
                new LantavoIpcCommandInit(7, "/opt/engine", "/opt/engine/data", "/tmp/debug", true, Guid.NewGuid()),
                new LantavoIpcCommandSizeDetect("a.pdf", true, false, Guid.NewGuid()),
                new LantavoIpcCommandPreview("a.pdf", LantavoFileType.Pdf, LantavoImageDataFormat.Cmyk, 2, Rectangle, 640, 480, "out.raw", Resolution, Guid.NewGuid()) { DataWidth = 1920 },
                new LantavoIpcCommandPreviewTile("a.ps", LantavoFileType.PostScript, LantavoImageDataFormat.Rgb, 1, Rectangle, 64, 48, new[] { new LantavoGffPreviewTile() }, Resolution, Guid.NewGuid(),
                    Resolution, "filter", "icc", new LantavoHpglSetting(), new LantavoPsSetting(), new LantavoFileFormatSetting(), LantavoColorMode.Grayscale, LantavoColorManagementColorSpace.LantavoCieLab, "cache"),
                new LantavoIpcCommandHistogram("a.pdf", LantavoFileType.Pdf, LantavoImageDataFormat.Rgb, 0, Rectangle, Resolution, Guid.NewGuid(), LantavoColorManagementColorSpace.LantavoRgb),
                new LantavoIpcCommandGffCall("in", "out", Guid.NewGuid(), 1024),
                new LantavoIpcCommandGffCallMultipagePs("in.ps", "out", Guid.NewGuid()),
                new LantavoIpcCommandGffCallPrint(new List<LantavoCommandParameterPrintEntry> { new LantavoCommandParameterPrintEntry() }, "printer", Guid.NewGuid()),
                new LantavoIpcCommandScan("scanner", "out", Guid.NewGuid(), true),
                new LantavoIpcCommandScanner(LantavoScannerCommand.Scan, "general", "scanner", "job", Guid.NewGuid()),
                new LantavoIpcCommandInterruptGff(Guid.NewGuid()),
                new LantavoIpcReplyCommandFinished(true, "log.txt", Guid.NewGuid()),
                new LantavoIpcReplySizeDetect(fileDetail, true, Guid.NewGuid(), "log.txt"),
                new LantavoIpcReplyPageDetail(new LantavoPageDetail(), 2, Guid.NewGuid()),
                new LantavoIpcReplyError(error, Guid.NewGuid()),
                new LantavoIpcReplyProgress(0.25, Guid.NewGuid()),
                new LantavoIpcReplyMultipagePs("page2.ps", 2, Guid.NewGuid()),
                new LantavoIpcReplyGraphicsData(data, true, Guid.NewGuid()),
                new LantavoIpcReplyGraphicsDataInit(LantavoGraphicsDataFormat.Cmyk, Guid.NewGuid()),
                new LantavoIpcReplyCostTrackingData(new LantavoCostTrackingData(), 42, Guid.NewGuid()),
                new LantavoIpcReplyScannerStatus(new LantavoScannerStatus(), Guid.NewGuid())
            };
            var received = new List<LantavoIpcCommandBase>();
            using (var ends = new ConnectedEnds())
            {
                // Everything is sent before anything is read, so later messages queue behind
                // earlier ones. Index i of received matches index i of sent only because delivery
                // keeps the send order.
                sent.ForEach(ends.Client.SendCommand);
                sent.ForEach(command => received.Add(Next(ends.ServerReceived)));
            }

            for (var i = 0; i < sent.Count; i++)
            {
                Assert.IsType(sent[i].GetType(), received[i]);
                // ToString lists the fields as "Name=value" pairs (see the checks on progress and
                // scan below), so equal strings mean the fields survived the crossing.
                Assert.Equal(sent[i].ToString(), received[i].ToString());
            }
            // The exception, the byte array and the nested file detail are compared directly in
            // addition to the ToString check.
            var receivedError = received.OfType<LantavoIpcReplyError>().Single().Error;
            Assert.IsType<InvalidOperationException>(receivedError);
            Assert.Equal("engine failed", receivedError.Message);
            Assert.Equal("disk full", Assert.IsType<IOException>(receivedError.InnerException).Message);
            Assert.Equal(data, received.OfType<LantavoIpcReplyGraphicsData>().Single().Data);
            Assert.Equal(3, received.OfType<LantavoIpcReplySizeDetect>().Single().FileDetail.TotalNumberOfPages);
            var progress = received.OfType<LantavoIpcReplyProgress>().Single();
            // With a fixed Info this reads, for example, "Info=<that guid>, Progress=0.25".
            Assert.Equal("Info=" + progress.Info + ", Progress=0.25", progress.ToString());
            // Constructing a size-detect reply writes a trace line with the file name, file type
            // and page count; this reply has no log file.
            Assert.Contains("Size detect: File a.pdf, Type Pdf, 3 pages", Traced(() => new LantavoIpcReplySizeDetect(fileDetail, true, Guid.NewGuid(), null)));
        }

        [Fact]
        public void CommandsTakeTheValuesOfTheEngineParameterObjects()
        {
            var info = Guid.NewGuid();
            var tiles = new[] { new LantavoGffPreviewTile() };
            // Each pair holds one command built from positional arguments and one built from the
            // engine's parameter object. Equal ToString output shows that the parameter-object
            // constructor copies the same values.
            var pairs = new[]
            {
                new LantavoIpcCommandBase[]
                {
                    new LantavoIpcCommandSizeDetect("a.pdf", true, true, info),
                    new LantavoIpcCommandSizeDetect(new LantavoGffCommandParameterSizeDetect { InputFile = "a.pdf", Extended = true, DetectColor = true }, info)
                },
                new LantavoIpcCommandBase[]
                {
                    new LantavoIpcCommandHistogram("a.pdf", LantavoFileType.Pdf, LantavoImageDataFormat.Cmyk, 1, Rectangle, Resolution, info, LantavoColorManagementColorSpace.LantavoCieLab),
                    new LantavoIpcCommandHistogram(new LantavoGffCommandParameterHistogram { InputFile = "a.pdf", FileType = LantavoFileType.Pdf, ImageDataFormat = LantavoImageDataFormat.Cmyk,
                        PageIndex = 1, Rectangle = Rectangle, Resolution = Resolution, ColorSpace = LantavoColorManagementColorSpace.LantavoCieLab }, info)
                },
                new LantavoIpcCommandBase[]
                {
                    new LantavoIpcCommandPreview("a.pdf", LantavoFileType.Pdf, LantavoImageDataFormat.Rgb, 1, Rectangle, 640, 480, "out.raw", Resolution, info) { DataWidth = 1920 },
                    new LantavoIpcCommandPreview(new LantavoGffCommandParameterPreview { InputFile = "a.pdf", FileType = LantavoFileType.Pdf, PageIndex = 1, Rectangle = Rectangle,
                        Resolution = Resolution, PreviewWidth = 640, PreviewHeight = 480, OutputFile = "out.raw", GraphicsDataWidth = 1920 }, info)
                },
                new LantavoIpcCommandBase[]
                {
                    new LantavoIpcCommandPreviewTile("a.ps", LantavoFileType.PostScript, LantavoImageDataFormat.Rgb, 1, Rectangle, 64, 48, tiles, Resolution, info,
                        null, null, null, null, null, null, LantavoColorMode.Color, LantavoColorManagementColorSpace.LantavoRgb, null),
                    new LantavoIpcCommandPreviewTile(new LantavoGffCommandParameterPreviewTiles { InputFile = "a.ps", FileType = LantavoFileType.PostScript, PageIndex = 1,
                        Rectangle = Rectangle, Resolution = Resolution, PreviewWidth = 64, PreviewHeight = 48, Tiles = tiles }, info)
                },
                new LantavoIpcCommandBase[]
                {
                    new LantavoIpcCommandGffCall("in", "out", info),
                    new LantavoIpcCommandGffCall(new LantavoGffCommandParameterEngineCall { EngineCallInput = "in", EngineCallOutput = "out" }, info)
                },
                new LantavoIpcCommandBase[]
                {
                    new LantavoIpcCommandGffCallMultipagePs("in", "out", info),
                    new LantavoIpcCommandGffCallMultipagePs(new LantavoGffCommandParameterEngineCall { EngineCallInput = "in", EngineCallOutput = "out" }, info)
                },
                new LantavoIpcCommandBase[]
                {
                    new LantavoIpcCommandScanner(LantavoScannerCommand.Scan, "general", "scanner", "job", info),
                    new LantavoIpcCommandScanner(new LantavoGffCommandParameterScanner { ScannerCommand = LantavoScannerCommand.Scan, GeneralParameter = "general",
                        ScannerParameter = "scanner", JobParameter = "job" }, info)
                }
            };
            foreach (var pair in pairs)
            {
                Assert.Equal(pair[0].ToString(), pair[1].ToString());
            }

            var entries = new List<LantavoCommandParameterPrintEntry>();
            var print = new LantavoIpcCommandGffCallPrint(new LantavoGffCommandParameterPrint { EngineCallInput = entries, EngineCallOutput = "printer" }, info);
            // The print command keeps the caller's list instance itself, so later changes to
            // entries are visible through InputSetupStrings.
            Assert.Same(entries, print.InputSetupStrings);
            Assert.Equal("printer", print.OutputSetupString);
            var scan = new LantavoIpcCommandScan(new LantavoGffCommandParameterScan { ScannerParameter = "scanner", EngineCallOutput = "out", PreviewDataWidth = 1920 }, info);
            // The fields are listed in this order, and the preview width comes from the parameter
            // object's PreviewDataWidth.
            Assert.Equal("Info=" + info + ", ScannerParameter=scanner, OutputSetupString=out, PreviewDataWidth=1920", scan.ToString());

            // Init copies the static LantavoPsSetting.TextAlphaBits when it is constructed: the
            // setting is Off during construction and Full afterwards, yet init still reports Off.
            // The static is left at Full when the test ends.
            LantavoPsSetting.TextAlphaBits = LantavoPostscriptAntiAliasingMode.Off;
            var init = new LantavoIpcCommandInit(1, "engine", "data", "debug", false, info);
            LantavoPsSetting.TextAlphaBits = LantavoPostscriptAntiAliasingMode.Full;
            Assert.Equal(LantavoPostscriptAntiAliasingMode.Off, init.TextAlphaBits);
            // GraphicsAlphaBits is not changed in between, so either reading of it gives this
            // value.
            Assert.Equal(LantavoPsSetting.GraphicsAlphaBits, init.GraphicsAlphaBits);
        }

        [Fact]
        public void HistogramRepliesRebuildTheirHistogramAfterCrossing()
        {
            var rgb = new LantavoHistogramRgb();
            // Each channel gets a different one-entry dictionary, so a channel restored into the
            // wrong place would fail the comparisons below.
            rgb.RedChannel.SetHistogramData(new Dictionary<byte, int> { { 0, 1 } });
            rgb.GreenChannel.SetHistogramData(new Dictionary<byte, int> { { 1, 2 } });
            rgb.BlueChannel.SetHistogramData(new Dictionary<byte, int> { { 2, 3 } });
            var lab = new LantavoHistogramLab();
            lab.LChannel.SetHistogramData(new Dictionary<byte, int> { { 3, 4 } });
            lab.AChannel.SetHistogramData(new Dictionary<byte, int> { { 4, 5 } });
            lab.BChannel.SetHistogramData(new Dictionary<byte, int> { { 5, 6 } });
            LantavoIpcReplyHistogramFinished rgbReply, labReply;
            using (var ends = new ConnectedEnds())
            {
                ends.Client.SendCommand(new LantavoIpcReplyHistogramFinished(rgb, true, null, Guid.NewGuid()));
                ends.Client.SendCommand(new LantavoIpcReplyHistogramFinished(lab, true, null, Guid.NewGuid()));
                rgbReply = Assert.IsType<LantavoIpcReplyHistogramFinished>(Next(ends.ServerReceived));
                labReply = Assert.IsType<LantavoIpcReplyHistogramFinished>(Next(ends.ServerReceived));
            }

            // Histogram() builds a new histogram from what crossed the pipe, and its type follows
            // the color space sent: RGB in, LantavoHistogramRgb out; Lab in, LantavoHistogramLab
            // out.
            var rebuiltRgb = Assert.IsType<LantavoHistogramRgb>(rgbReply.Histogram());
            Assert.Equal(rgb.RedChannel.HistogramData, rebuiltRgb.RedChannel.HistogramData);
            Assert.Equal(rgb.GreenChannel.HistogramData, rebuiltRgb.GreenChannel.HistogramData);
            Assert.Equal(rgb.BlueChannel.HistogramData, rebuiltRgb.BlueChannel.HistogramData);
            var rebuiltLab = Assert.IsType<LantavoHistogramLab>(labReply.Histogram());
            Assert.Equal(lab.LChannel.HistogramData, rebuiltLab.LChannel.HistogramData);
            Assert.Equal(lab.AChannel.HistogramData, rebuiltLab.AChannel.HistogramData);
            Assert.Equal(lab.BChannel.HistogramData, rebuiltLab.BChannel.HistogramData);

            // This reply is built in the test process and never sent, so only the rebuild step is
            // exercised.
            var grey = new LantavoIpcReplyHistogramFinished(new GreyHistogram(), true, null, Guid.NewGuid());
            // Preset to a non-null value, so that the null check proves Histogram() returned null
            // and not that the assignment never ran.
            LantavoHistogram rebuiltGrey = rgb;
            // A histogram that is neither RGB nor Lab makes Histogram() trace "Unsupported color
            // space" and return null rather than throw.
            Assert.Contains("Unsupported color space", Traced(() => rebuiltGrey = grey.Histogram()));
            Assert.Null(rebuiltGrey);
        }

        /// <summary>
        /// A histogram subclass with no channels of its own, so it matches neither supported color
        /// space.
        /// </summary>
        class GreyHistogram : LantavoHistogram
        {
        }

        [Fact]
        public void ANormalExchangeRaisesNoPipeErrorOnEitherEnd()
        {
            using (var ends = new ConnectedEnds())
            {
                // The client answers every command, as the engine does, so that one full exchange
                // happens in both directions.
                ends.Client.DataReceived += (sender, e) => ends.Client.SendCommand(new LantavoIpcReplyCommandFinished(true, null, e.Command.Info));
                var command = new LantavoIpcCommandInterruptGff(Guid.NewGuid());
                ends.Server.SendCommand(command);
                Assert.Equal(command.Info, Next(ends.ServerReceived).Info);
                // These checks run after the reply has arrived, so they cover every error that
                // either end could have raised during the exchange.
                Assert.Empty(ends.ServerErrors);
                Assert.Empty(ends.ClientErrors);
            }
        }

        [Fact]
        public void MessagesSentBeforeThePeerClosesAreAllRaisedInOrderThenTheDrop()
        {
            // Created without using, because disposing it in the middle of the test is the step
            // under test.
            var ends = new ConnectedEnds();
            var dropped = new ManualResetEventSlim();
            // Attached after ConnectedEnds' own handler, which has already added the error to
            // ClientErrors by the time this one runs.
            ends.Client.PipeReadWriteError += (sender, e) => dropped.Set();
            // hold the first message until the drop is reported, so that the others wait in the queue
            ends.Client.DataReceived += (sender, e) =>
            {
                if (!dropped.IsSet)
                {
                    // If no drop is reported, the wait gives up after Timeout and the assertions
                    // below decide the result.
                    dropped.Wait(Timeout);
                    Thread.Sleep(200);
                }
            };
            // Four different reply types, including one that carries an exception, all queued
            // behind the held first message.
            var sent = new LantavoIpcCommandBase[]
            {
                new LantavoIpcReplyProgress(0.5, Guid.NewGuid()),
                new LantavoIpcReplyError(new IOException("disk full"), Guid.NewGuid()),
                new LantavoIpcReplySizeDetect(new LantavoFileDetail(), true, Guid.NewGuid(), null),
                new LantavoIpcReplyCommandFinished(true, null, Guid.NewGuid())
            };
            foreach (var message in sent)
            {
                ends.Server.SendCommand(message);
            }
            // Closes the server's end while the client still holds the first message and has three
            // more queued.
            ends.Dispose();

            // A drop at a frame boundary is reported with a null Error. The LantavoGraphicsEngine
            // program treats the same null Error as the signal to end.
            Assert.Null(Next(ends.ClientErrors).Error);
            // Select is lazy: Assert.Equal walks the second sequence, which calls Next once per
            // message, so all four are taken and compared with the send order.
            Assert.Equal(sent.Select(message => message.Info), sent.Select(message => Next(ends.ClientReceived).Info));
        }

        /// <summary>
        /// A raw NamedPipeClientStream takes the engine's place and writes the UTF-8 bytes with
        /// WriteAll as one frame. Text that is not XML fails with XmlException, and XML that is not
        /// a command fails with SerializationException. In the third case, BindToType maps assembly
        /// "0" to the assembly of object and finds StringBuilder. StringBuilder is not in
        /// AllowedTypes, not generic, not primitive and not an exception, so the binder refuses it.
        /// </summary>
        [Theory]
        [InlineData("<a", typeof(XmlException))]
        [InlineData("not a command", typeof(SerializationException))]
        [InlineData("<a z:Type=\"System.Text.StringBuilder\" z:Assembly=\"0\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\"/>", typeof(SerializationException))]
        public void AFrameThatIsNotACommandRaisesAPipeErrorWithItsCause(string frame, Type cause)
        {
            var pipeId = NewPipeId();
            var errors = new BlockingCollection<LantavoIpcErrorEventArgs>();
            using (var server = new LantavoIpcServer())
            using (var peer = new NamedPipeClientStream(".", pipeId, PipeDirection.InOut))
            {
                server.PipeReadWriteError += (sender, e) => errors.Add(e);
                server.Start(ChildThatDoesNotConnect, pipeId, ItsArguments);
                // The child never connects, so this peer is the only client of the server's pipe.
                peer.Connect((int)Timeout.TotalMilliseconds);
                peer.WriteAll(Encoding.UTF8.GetBytes(frame));
                Assert.IsType(cause, Next(errors).Error);
            }
        }

        /// <summary>
        /// The full frame would be a 4-byte length of 100, in BitConverter's byte order, followed
        /// by 100 zero bytes. 2 bytes cut off inside the length. 10 bytes give the whole length and
        /// 6 of the 100 body bytes.
        /// </summary>
        [Theory]
        [InlineData(2)]  // within the length
        [InlineData(10)] // within the 100 bytes that the length announces
        public void APeerThatClosesWithinAFrameRaisesAPipeErrorWithAnIOException(int bytesSent)
        {
            var pipeId = NewPipeId();
            var errors = new BlockingCollection<LantavoIpcErrorEventArgs>();
            using (var server = new LantavoIpcServer())
            {
                server.PipeReadWriteError += (sender, e) => errors.Add(e);
                server.Start(ChildThatDoesNotConnect, pipeId, ItsArguments);
                using (var peer = new NamedPipeClientStream(".", pipeId, PipeDirection.InOut))
                {
                    peer.Connect((int)Timeout.TotalMilliseconds);
                    // Only the first bytesSent bytes are written before the using block closes the
                    // peer.
                    peer.Write(BitConverter.GetBytes(100).Concat(new byte[100]).ToArray(), 0, bytesSent);
                }
                // A close inside a frame is reported as an IOException, unlike a close between
                // frames, which gives a null Error.
                Assert.IsType<IOException>(Next(errors).Error);
            }
        }

        [Fact]
        public void NullArgumentsAreRefused()
        {
            var info = Guid.NewGuid();
            // The client is never connected, so this shows that the argument is checked before any
            // pipe use.
            Assert.Throws<ArgumentNullException>("command", () => new LantavoIpcClient(NewPipeId()).SendCommand(null));
            Assert.Throws<ArgumentNullException>("resolution", () => new LantavoIpcCommandHistogram("a.pdf", LantavoFileType.Pdf, LantavoImageDataFormat.Rgb, 0, Rectangle, null, info, LantavoColorManagementColorSpace.LantavoRgb));
            Assert.Throws<ArgumentNullException>("rectangle", () => new LantavoIpcCommandPreview("a.pdf", LantavoFileType.Pdf, LantavoImageDataFormat.Rgb, 0, null, 1, 1, "out", Resolution, info));
            // The cast makes the null the entry collection, whose parameter is named
            // engineInputSetups.
            Assert.Throws<ArgumentNullException>("engineInputSetups", () => new LantavoIpcCommandGffCallPrint((ICollection<LantavoCommandParameterPrintEntry>)null, "printer", info));
            // Every constructor that takes an engine parameter object refuses null under the name
            // "command".
            var parameterObjects = new Action[]
            {
                () => new LantavoIpcCommandSizeDetect(null, info),
                () => new LantavoIpcCommandHistogram(null, info),
                () => new LantavoIpcCommandPreview(null, info),
                () => new LantavoIpcCommandPreviewTile(null, info),
                () => new LantavoIpcCommandGffCall(null, info),
                () => new LantavoIpcCommandGffCallMultipagePs(null, info),
                () => new LantavoIpcCommandGffCallPrint(null, info),
                () => new LantavoIpcCommandScan(null, info),
                () => new LantavoIpcCommandScanner(null, info)
            };
            foreach (var action in parameterObjects)
            {
                Assert.Throws<ArgumentNullException>("command", action);
            }
            // Reply constructors name the refused argument after the object they carry.
            Assert.Throws<ArgumentNullException>("fileDetail", () => new LantavoIpcReplySizeDetect(null, true, info, null));
            Assert.Throws<ArgumentNullException>("pageDetail", () => new LantavoIpcReplyPageDetail(null, 0, info));
            Assert.Throws<ArgumentNullException>("error", () => new LantavoIpcReplyError(null, info));
            Assert.Throws<ArgumentNullException>("histogram", () => new LantavoIpcReplyHistogramFinished(null, true, null, info));
            Assert.Throws<ArgumentNullException>("costTrackingData", () => new LantavoIpcReplyCostTrackingData(null, 0, info));
            Assert.Throws<ArgumentNullException>("scannerStatus", () => new LantavoIpcReplyScannerStatus(null, info));
        }
    }
}
