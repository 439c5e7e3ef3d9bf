/*
 * Runs an engine process from the command line. It builds one init command and one size-detect
 * command per file argument, and starts an IPC server with the engine path and a fresh pipe name.
 * It sends every command once the engine connects, and exits when each command's Info has come
 * back in a finished reply or after 30 seconds. The event handlers and the main thread share the
 * pending set and the wait handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace De.Lantavo.Ipc.Example
{
    /// <summary>
    /// The print application's part: starts the graphics engine, sends it an init and a size detect
    /// for each file, and waits until each command is finished
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: mono LantavoIpcExample.exe FILE...");
                // Exit code 2 means no files were given, 1 means the wait timed out, and 0 means
                // every command finished.
                return 2;
            }
            var engine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LantavoGraphicsEngine.exe");
            var commands = new List<LantavoIpcCommandBase> { new LantavoIpcCommandInit(1, engine, null, null, false, Guid.NewGuid()) };
            commands.AddRange(args.Select(file => new LantavoIpcCommandSizeDetect(Path.GetFullPath(file), false, false, Guid.NewGuid())));
            // With two files, three Info values are pending, and only the third distinct finished
            // reply empties the set.
            var pending = new HashSet<Guid>(commands.Select(command => command.Info));
            var allFinished = new ManualResetEvent(false);

            using (var server = new LantavoIpcServer())
            {
                server.ClientConnected += (sender, e) =>
                {
                    Console.WriteLine("Engine connected");
                    commands.ForEach(server.SendCommand);
                };
                server.DataReceived += (sender, e) =>
                {
                    Console.WriteLine("Received {0}: {1}", e.Command.GetType().Name, e.Command);
                    lock (pending)
                    {
                        // A repeated or unknown Info makes Remove return false, so the signal is
                        // set at most once, right after the last pending entry goes.
                        if (e.Command is LantavoIpcReplyCommandFinished && pending.Remove(e.Command.Info) && pending.Count == 0)
                        {
                            allFinished.Set();
                        }
                    }
                };
                server.PipeReadWriteError += (sender, e) => Console.WriteLine("Pipe error: {0}", e.Error == null ? "pipe closed" : e.Error.Message);
                server.ConnectionFailed += (sender, e) => Console.WriteLine("Connection failed: {0}", e.Error == null ? "engine ended" : e.Error.Message);
                // Handlers are attached before Start, and the Guid in N format keeps each run's
                // pipe name distinct.
                server.Start(engine, "LantavoIpcExample-" + Guid.NewGuid().ToString("N"), "");

                if (!allFinished.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    Console.Error.WriteLine("{0} command(s) got no finished reply", pending.Count);
                    return 1;
                }
                return 0;
            }
        }
    }
}
