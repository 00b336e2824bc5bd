// Stands in for the servers the app talks to, as a program: "Stubs.Server <port> [seed file]"
// listens on http://127.0.0.1:<port> until Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace Stubs.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Usage: Stubs.Server <port> [seed file]");
                return 2;
            }

            string seedFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json");

            using (CareBackend backend = CareBackend.Start($"http://127.0.0.1:{port}", seedFile))
            {
                Console.WriteLine($"Care backend, licence server and log server on {backend.Url} (seed {seedFile}); Ctrl+C stops.");
                using (var stop = new ManualResetEventSlim())
                {
                    Console.CancelKeyPress += (sender, e) =>
                    {
                        e.Cancel = true;
                        stop.Set();
                    };
                    stop.Wait();
                }
            }
            return 0;
        }
    }
}
