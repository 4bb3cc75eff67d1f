// Server stand-in for the carrom game: one process standing in for the game's HTTP backend (TAG
// requests), its socket.io server (long-polled events), Photon Cloud's relay and the SMS gateway.
// State lives in memory, seeded from data.json (players, game settings, admin messages, transactions).
// Start: dotnet run --project stubs/server -- [PORT] [DATAFILE]   (PORT 5080 by default, 0 picks a
// free one; DATAFILE defaults to the data.json copied next to the program). Ctrl+C stops it.
using System;
using System.Threading;

namespace CarromServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var server = new Server();
            string url = server.Start(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine($"Carrom server stand-in listening on {url}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
            server.Stop();
        }
    }
}
