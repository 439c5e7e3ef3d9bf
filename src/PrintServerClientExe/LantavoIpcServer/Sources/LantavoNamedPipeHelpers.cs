/*
 * Length-prefixed message framing over a pipe stream. WriteAll sends a four-byte length in machine
 * byte order and then the payload. ReadAll reads that length and keeps reading until that many
 * bytes have arrived. Both sides use BitConverter, so the two ends agree on the length only when
 * they share endianness.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace De.Lantavo.Ipc
{
    public static class LantavoNamedPipeHelpers
    {
        const int InitialBufferSize = 64 * 1024;

        public static byte[] ReadAll(this PipeStream pipe)
        {
            if (pipe == null)
            {
                throw new ArgumentNullException("pipe");
            }
            var sizeBuf = new byte[4];
            // If the pipe closes before any length byte arrives, sizeRead is 0, length decodes as
            // 0 and the call returns an empty array. A partial prefix of one to three bytes throws
            // instead.
            var sizeRead = ReadAllBytes(pipe, sizeBuf);
            if (sizeRead != 0 && sizeRead < sizeBuf.Length)
            {
                throw new IOException("Pipe closed within a message length.");
            }
            var length = BitConverter.ToInt32(sizeBuf, 0);
            if (length < 0)
            {
                throw new IOException("Invalid message length received from pipe.");
            }
            // grow the buffer as data actually arrives instead of trusting the announced size up front
            var ret = new byte[Math.Min(length, InitialBufferSize)];
            var received = 0;
            while (received < length)
            {
                if (received == ret.Length)
                {
                    // Doubling is capped at length: for length 200000 the buffer grows from 65536
                    // to 131072 and then to 200000. The long cast keeps the doubling from
                    // overflowing int.
                    Array.Resize(ref ret, (int)Math.Min((long)ret.Length * 2, length));
                }
                var readNow = pipe.Read(ret, received, ret.Length - received);
                if (readNow == 0)
                {
                    break;
                }
                received += readNow;
                // A disconnect ends the loop early, and the check below then throws if the message
                // is still short.
                if (!pipe.IsConnected)
                {
                    break;
                }
            }
            if (received < length)
            {
                throw new IOException("Pipe closed within a message.");
            }
            return ret;
        }


        public static void WriteAll(this PipeStream pipe, byte[] data)
        {
            if (pipe == null)
            {
                throw new ArgumentNullException("pipe");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The length prefix is the payload length only, so an empty array is sent as a zero
            // prefix with no body.
            var sizeBytes = BitConverter.GetBytes(data.Length);
            pipe.Write(sizeBytes, 0, sizeBytes.Length);
            pipe.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Loops until the buffer is full, a read returns 0 or the pipe disconnects. It returns the
        /// number of bytes actually read, which the caller compares with the buffer size.
        /// </summary>
        static int ReadAllBytes(this PipeStream pipe, byte[] data)
        {
            var fullLength = 0;
            var toRead = data.Length;
            int readNow;
            do
            {
                readNow = pipe.Read(data, fullLength, toRead);
                fullLength += readNow;
                toRead -= readNow;
            } while ((toRead > 0) && (readNow != 0) && (pipe.IsConnected));
            return fullLength;
        }
    }
}
