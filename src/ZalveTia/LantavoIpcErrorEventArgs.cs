/*
 * Carries the exception from an IPC failure, such as a failed connect, to handlers.
 */
using System;

namespace De.Lantavo.Ipc
{
    public class LantavoIpcErrorEventArgs : EventArgs
    {
        public Exception Error { get; }

        public LantavoIpcErrorEventArgs(Exception error)
        {
            Error = error;
        }
    }
}
