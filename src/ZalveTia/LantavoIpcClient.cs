/*
 * Opens the client end of a local named pipe in both directions with asynchronous I/O, and reports
 * connection errors through a failure event instead of throwing.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace De.Lantavo.Ipc
{
    public class LantavoIpcClient : LantavoIpcChannelBase
    {
        public LantavoIpcClient(string pipeId)
        {
            this.PipeId = pipeId;
        }

        protected override void CreateAndConnectPipe()
        {
            // Only these four exception types are traced and raised as a failure event; any other
            // exception propagates.
            try
            {
                NamedPipeClientStream pipe = new NamedPipeClientStream(
                    ".",
                    PipeId,
                    PipeDirection.InOut,
                    PipeOptions.Asynchronous);
                // Pipe is set before connecting, so it holds the stream even if Connect fails.
                Pipe = pipe;
                // Waits up to 3000 ms for a server; on expiry TimeoutException is caught below.
                pipe.Connect(3000);
            }
            catch (IOException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(e));
            }
            catch (ArgumentException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(e));
            }
            catch (InvalidOperationException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(e));
            }
            catch (TimeoutException e)
            {
                Common.LantavoTracer.TraceException(e);
                OnConnectionFailed(new LantavoIpcErrorEventArgs(e));
            }
        }
    }

}
