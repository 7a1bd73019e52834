// Stands in for the game's server: runs the server stand-in until Ctrl+C.
// Usage: dotnet run --project stubs/GameServer -- [dataFolder] [port] [--log]   (--log prints each request to stderr)
using System;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var positional = args.Where(a => !a.StartsWith("--", StringComparison.Ordinal)).ToArray();
            string? data = positional.Length > 0 ? positional[0] : Server.FindDefaultData();
            if (data == null) { Console.Error.WriteLine("no data folder given and stubs/GameServer/data not found"); return 2; }
            int port = positional.Length > 1 ? int.Parse(positional[1]) : 0;
            using var server = new Server(data, port);
            if (args.Contains("--log")) server.Log = Console.Error;
            Console.WriteLine($"serving {data} at {server.BaseAddress}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            return 0;
        }
    }
}
