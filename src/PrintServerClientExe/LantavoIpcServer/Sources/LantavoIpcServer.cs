/*
 * Server end of the named pipe channel. Start records the pipe name, begins listening and launches
 * the client process with that name as its first argument. The pipe-creation override replaces any
 * previous pipe with a new single-instance server pipe, blocks until the client connects and then
 * raises ClientConnected. Both a failed connect and the exit of the child process are reported
 * through OnConnectionFailed. Dispose releases the child process handle and the current pipe once.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using De.Lantavo.Common;

namespace De.Lantavo.Ipc
{
    public sealed class LantavoIpcServer : LantavoIpcChannelBase, IDisposable
    {
        public LantavoIpcServer() {}

        public event EventHandler<EventArgs> ClientConnected;

        void OnClientConnected(EventArgs e)
        {
            ClientConnected.Raise(this, e);
        }

        /// <summary>
        /// Handle to the launched client; Start sets it and CloseClientProcess releases it.
        /// </summary>
        Process _childProcess;

        [Common.LantavoTraceEntryExit]
        public void Start(string clientProcessName, string pipeId, string arguments)
        {
            // PipeId is assigned before listening starts because CreateAndConnectPipe names the
            // server pipe from it. Example: pipeId "p1" with arguments "-x" starts the client with
            // the command line "p1 -x".
            PipeId = pipeId;
            StartListeningThread();
            var arg = pipeId + " " + arguments;
            Common.LantavoTracer.TraceInfo("ProcessStart: {0} with arguments: {1}", clientProcessName, arg);
            var processInfo = new ProcessStartInfo(clientProcessName, arg);
            processInfo.UseShellExecute = false;
            _childProcess = Process.Start(processInfo);
            _childProcess.PriorityClass = ProcessPriorityClass.BelowNormal;
            // EnableRaisingEvents is needed for the Exited event to be raised at all.
            _childProcess.EnableRaisingEvents = true;
            _childProcess.Exited += ChildProcess_Exited;
        }


        /// <summary>
        /// Exit of the child counts as a lost connection; the error argument is null because no
        /// exception caused it.
        /// </summary>
        void ChildProcess_Exited(object sender, EventArgs e)
        {
            Common.LantavoTracer.TraceInfo("Child process exited");
            OnConnectionFailed(new LantavoIpcErrorEventArgs(null));
        }

        [Common.LantavoTraceEntryExit]
        protected override void CreateAndConnectPipe()
        {
            NamedPipeServerStream newPipe = null;
            try
            {
                // dispose of old pipe if there is one
                if (Pipe != null)
                {
                    try
                    {
                        Pipe.Dispose();
                    }
                    catch (Exception exp)
                    {
                        Common.LantavoTracer.TraceException(exp);
                    }
                    Pipe = null;
                }
                // Allows at most one server instance, uses byte mode and asynchronous I/O, and
                // sets BufferSize for both the in and out buffers.
                newPipe = new NamedPipeServerStream(PipeId, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, BufferSize, BufferSize);
                // wait for the client to connect
                newPipe.WaitForConnection();
                Pipe = newPipe;
                OnClientConnected(new EventArgs());
                // rescue from dispose
                newPipe = null;
            }
            catch (NotSupportedException exp)
            {
                // Every caught failure is traced and reported as a connection failure instead of
                // being thrown further.
                Common.LantavoTracer.TraceException(exp);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(exp));
            }
            catch (ArgumentException exp)
            {
                Common.LantavoTracer.TraceException(exp);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(exp));
            }
            catch (InvalidOperationException exp)
            {
                Common.LantavoTracer.TraceException(exp);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(exp));
            }
            catch (IOException exp)
            {
                Common.LantavoTracer.TraceException(exp);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(exp));
            }
            finally
            {
                // in case of error or whatever, we need to dispose our new pipe for cleanup
                if (newPipe != null)
                {
                    newPipe.Dispose();
                }
            }
        }

        [Common.LantavoTraceEntryExit]
        void CloseClientProcess()
        {
            // The flag is set before the attempt and stays set even if closing fails below.
            ClientProcessIsClosing = true;
            try
            {
                // Name and Id are read before Close because the Process object cannot report them
                // after its handle is released.
                var procName = _childProcess.ProcessName;
                var procId = _childProcess.Id;
                // Close releases only this object's handle and resources; it does not terminate
                // the child process.
                _childProcess.Close();
                Common.LantavoTracer.TraceInfo("Successfully closed our handle to the process {0}({1})", procName, procId);
            }
            catch (InvalidOperationException exp)
            {
                Common.LantavoTracer.TraceException(exp, "The process has already exited.");
            }
            catch (Win32Exception exp)
            {
                Common.LantavoTracer.TraceException(exp, "The associated process could not be terminated,"
                                                     + " or the process is terminating");
            }
            catch (Exception exp)
            {
                Common.LantavoTracer.TraceException(exp);
            }
        }

        bool _disposed;

        /// <summary>
        /// _disposed turns repeated calls into no-ops; with disposing false nothing is released,
        /// but the flag is still set.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CloseClientProcess();
                    if (Pipe != null)
                        Pipe.Dispose();
                }
                // Note disposing has been done.
                _disposed = true;
            }
        }

        [Common.LantavoTraceEntryExit]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
