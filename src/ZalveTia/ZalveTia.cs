/*
 * Runs one side of a named-pipe link that exchanges LantavoIpcCommandBase messages between
 * processes. StartListeningThread starts two background threads. The messaging thread lets the
 * derived class create and connect the pipe, then reads and deserializes messages into a bounded
 * queue. The consumer thread takes messages off that queue and raises DataReceived. SendCommand
 * can be called from any thread, writes are serialized with PipeLock, and pipe failures are traced
 * and mostly reported through PipeReadWriteError rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;

namespace De.Lantavo.Ipc {

    /// <summary>
    /// Base class for IPC channels
    /// </summary>
    public abstract class LantavoIpcChannelBase
    {
        /// <summary>
        /// 2 * 1024 * 1024 = 2,097,152 bytes, exposed to derived classes through BufferSize.
        /// </summary>
        private const int BUFFER_SIZE = 2*1024*1024; // 2 MB
        /// <summary>
        /// At most 100 received messages wait for the consumer. Once the queue is full, Add in
        /// DoReceive blocks, so a slow DataReceived handler holds up further reads from the pipe.
        /// </summary>
        private const int RECEIVED_ITEMS_BOUNDED_CAPACITY = 100;

        private Thread _readingConsumerThread;

        /// <summary>
        /// Used by SendCommand under PipeLock and by DoReceive on the messaging thread. The binder
        /// controls which types the serialized type names are mapped to.
        /// </summary>
        private readonly NetDataContractSerializer _dcs = new NetDataContractSerializer { Binder = new LantavoIpcSerializationBinder() };

        private readonly BlockingCollection<LantavoDataReceivedEventArgs>
            _receivedItems = new BlockingCollection<LantavoDataReceivedEventArgs>(RECEIVED_ITEMS_BOUNDED_CAPACITY);

        protected int BufferSize
        {
            get { return BUFFER_SIZE;  }
        }

        /// <summary>
        /// Shared lock for pipe writes. Derived classes can take it to keep their own writes from
        /// interleaving with SendCommand.
        /// </summary>
        protected object PipeLock { get; } = new object();
        protected Thread PipeMessagingThread { get; private set; }

        protected string PipeId { get; set; }
        protected PipeStream Pipe { get; set; }
        /// <summary>
        /// Checked by the listening loop only between messages, so setting it ends the loop only
        /// after the current DoReceive returns.
        /// </summary>
        protected bool ClientProcessIsClosing { get; set; }

        #region Events

        /// <summary>
        /// Raised on the consumer thread, one message at a time, in the order the messages were
        /// read.
        /// </summary>
        public event EventHandler<LantavoDataReceivedEventArgs> DataReceived;
        protected void OnDataReceived(LantavoDataReceivedEventArgs e)
        {
            DataReceived.Raise(this, e);
        }

        /// <summary>
        /// Raised on the thread that hit the failure, either the caller of SendCommand or the
        /// messaging thread. A null exception in the arguments means a zero-length read.
        /// </summary>
        public event EventHandler<LantavoIpcErrorEventArgs> PipeReadWriteError;
        protected void OnPipeReadWriteError(LantavoIpcErrorEventArgs e)
        {
            PipeReadWriteError.Raise(this, e);
        }

        /// <summary>
        /// Only derived classes can raise this, through OnConnectionFailed.
        /// </summary>
        public event EventHandler<LantavoIpcErrorEventArgs> ConnectionFailed;
        protected void OnConnectionFailed(LantavoIpcErrorEventArgs e)
        {
            ConnectionFailed.Raise(this, e);
        }

        #endregion

        /// <summary>
        /// When the pipe is not connected, the command is dropped with no event or exception. A
        /// null Pipe makes IsConnected throw, and the last catch reports that as a read-write
        /// error.
        /// </summary>
        public void SendCommand(LantavoIpcCommandBase command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            try
            {
                if (Pipe.IsConnected)
                {
                    lock (PipeLock)
                    {
                        using (MemoryStream mem = new MemoryStream())
                        {
                            // The whole message is serialized into memory first, so WriteAll gets
                            // one complete byte array.
                            _dcs.Serialize(mem, command);
                            LantavoNamedPipeHelpers.WriteAll(Pipe, mem.ToArray());
                        }
                        Pipe.Flush();
                        // WaitForPipeDrain is called only on Windows NT platforms; it blocks until
                        // the other end has read everything written.
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                            Pipe.WaitForPipeDrain();
                    }
                }
            }
            catch (IOException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnPipeReadWriteError(new LantavoIpcErrorEventArgs(e));
            }
            catch (ObjectDisposedException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnPipeReadWriteError(new LantavoIpcErrorEventArgs(e));
            }
            catch (Exception e)
            {
                Common.LantavoTracer.TraceException(e);
                OnPipeReadWriteError(new LantavoIpcErrorEventArgs(e));
            }
        }

        [Common.LantavoTraceEntryExit]
        public void StartListeningThread()
        {
            // Both threads are background threads, so they do not keep the process alive on exit.
            // The consumer is started first, so it is already waiting in Take when the messaging
            // thread queues the first message.
            PipeMessagingThread = new Thread(ListeningThreadAction)
            {
                Name = GetType().Name + ".PipeMessagingThread",
                IsBackground = true
            };
            _readingConsumerThread = new Thread(ReadingConsumerThreadAction)
            {
                Name = GetType().Name+".ReadingConsumerThread",
                IsBackground = true
            };
            _readingConsumerThread.Start();
            PipeMessagingThread.Start();
        }

        /// <summary>
        /// Reads one whole message and queues it. Returns true to keep listening, and false to end
        /// the loop on an empty read, on a payload that is not a LantavoIpcCommandBase, or on any
        /// exception.
        /// </summary>
        protected bool DoReceive()
        {
            try
            {
                using (MemoryStream mem = new MemoryStream(LantavoNamedPipeHelpers.ReadAll(Pipe)))
                {
                    mem.Position = 0;

                    // A read that returns no bytes is taken as the peer dropping the connection;
                    // the event then carries no exception.
                    if (mem.Length == 0) //test for connection drop
                    {
                        OnPipeReadWriteError(new LantavoIpcErrorEventArgs(null));
                        return false;
                    }

                    LantavoIpcCommandBase cmd = null;
                    try
                    {
                        cmd = _dcs.Deserialize(mem) as LantavoIpcCommandBase;
                    }
                    catch (Exception e)
                    {
                        Common.LantavoTracer.TraceException(e);
                        Common.LantavoTracer.TraceError("Received {0} bytes which cannot be deserialized", mem.Length);
                        // The failure is traced with its byte count and rethrown, so the outer
                        // handlers below decide whether to raise PipeReadWriteError.
                        throw;
                    }

                    // "as" yields null when the payload deserializes to some other type; this also
                    // stops listening.
                    if (cmd == null)
                    {
                        Common.LantavoTracer.TraceWarning("Command is null");
                        return false;
                    }
                    // Hands the message to the consumer thread instead of raising DataReceived
                    // here, so the read loop does not wait on event handlers unless the queue is
                    // full.
                    _receivedItems.Add(new LantavoDataReceivedEventArgs(cmd));
                }
            }
            catch (IOException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnPipeReadWriteError(new LantavoIpcErrorEventArgs(e));
                return false;
            }
            catch (ObjectDisposedException e)
            {
                Common.LantavoTracer.TraceInfo("IPC pipe was disposed.");
                OnPipeReadWriteError(new LantavoIpcErrorEventArgs(e));
                return false;
            }
            catch (XmlException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnPipeReadWriteError(new LantavoIpcErrorEventArgs(e));
                return false;
            }
            catch (SerializationException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnPipeReadWriteError(new LantavoIpcErrorEventArgs(e));
                return false;
            }
            catch (Exception e)
            {
                // Other exceptions are traced but raise no event; the loop still stops.
                Common.LantavoTracer.TraceException(e);
                return false;
            }
            return true;
        }

        [Common.LantavoTraceEntryExit]
        protected void ListeningThreadAction()
        {
            // CreateAndConnectPipe must assign Pipe before DoIpcListening starts reading from it.
            CreateAndConnectPipe();
            DoIpcListening();
        }

        [Common.LantavoTraceEntryExit]
        private void ReadingConsumerThreadAction()
        {
            // IsCompleted turns true only after CompleteAdding has been called and the queue is
            // empty, so messages already queued are still delivered after listening stops.
            while (!_receivedItems.IsCompleted)
            {
                try
                {
                    LantavoDataReceivedEventArgs eventArgs = _receivedItems.Take();
                    OnDataReceived(eventArgs);
                }
                catch (InvalidOperationException e)
                {
                    // Take throws this when adding completes while the thread is waiting on an
                    // empty queue; the loop condition then ends the thread.
                    Common.LantavoTracer.TraceException(e);
                }
            }
        }
        [Common.LantavoTraceEntryExit]
        protected void DoIpcListening()
        {
            // hasContent starts true, so the first pass only checks ClientProcessIsClosing. After
            // that, each pass calls DoReceive and the loop stops at its first false result.
            for (bool hasContent = true;
                hasContent && !ClientProcessIsClosing;
                hasContent = DoReceive()) {}
            // Lets the consumer thread finish once it has drained the queue.
            _receivedItems.CompleteAdding();
        }

        protected abstract void CreateAndConnectPipe();
    }
}
