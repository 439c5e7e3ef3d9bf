// Stand-in for the graphics-engine process (the renderer), which is not part of this project and is not rebuilt.
// It does the child's part only: connects to the pipe whose id LantavoIpcServer.Start passes as the first argument,
// answers each command with LantavoIpcReplyCommandFinished and ends when its pipe fails or drops.
using System.Threading;
using De.Lantavo.Ipc;

namespace De.Lantavo.GraphicsEngine
{
    static class Program
    {
        static void Main(string[] args)
        {
            var ended = new ManualResetEvent(false);
            var client = new LantavoIpcClient(args[0]);
            client.DataReceived += (sender, e) => client.SendCommand(new LantavoIpcReplyCommandFinished(true, null, e.Command.Info));
            client.ConnectionFailed += (sender, e) => ended.Set();
            client.PipeReadWriteError += (sender, e) =>
            {
                if (e.Error == null)
                {
                    ended.Set();
                }
            };
            client.StartListeningThread();
            ended.WaitOne();
        }
    }
}
