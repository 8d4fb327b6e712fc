// Starts the back-end server stand-in: dotnet run --project stubs/Backend -- [--port N] (default 5080).
// It serves until Ctrl+C (or the end of the process).
using System;
using System.Threading;

namespace NorviMex.Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = BackendServer.DefaultPort;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                string value = arg.StartsWith("--port=") ? arg.Substring(7) : arg == "--port" && i + 1 < args.Length ? args[++i] : null;
                if (value == null) continue;
                if (!int.TryParse(value, out port) || port <= 0 || port > 65535)
                {
                    Console.Error.WriteLine("usage: Backend [--port N]   (N: a TCP port, default " + BackendServer.DefaultPort + ")");
                    return 2;
                }
            }
            using (var server = new BackendServer(port))
            {
                server.Start();
                Console.WriteLine("[backend] serving " + server.Url + " and ws://localhost:" + port + " (data: " + server.DataFolder + "); Ctrl+C stops");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
                stop.Wait();
            }
            return 0;
        }
    }
}
