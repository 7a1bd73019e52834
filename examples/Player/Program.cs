// The start: runs the game as Unity's player would, reading commands from standard input and printing the screen.
// Usage: dotnet run --project examples/Player -- [dataFolder]     (default: stubs/GameServer/data)
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using var host = new GameHost(args.Length > 0 ? args[0] : null);
            host.Server.Log = Console.Error;   // each request the server stand-in receives, as its own --log prints them
            Console.Error.WriteLine($"Player: server stand-in at {host.Server.BaseAddress}; commands: {GameHost.Usage}");
            try { host.Start(1f); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            if (host.Missing.Count > 0)
                Console.Error.WriteLine("Player: root components not in the build, skipped: " + string.Join(", ", host.Missing));
            Console.Write(host.Show());
            string? line;
            int opened = 0;
            while ((line = Console.ReadLine()) != null)
            {
                try { if (!host.Execute(line)) break; }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                lock (UnityEngine.Application.openedURLs)   // each address the game opens (a mail, a store page, an in-app browser's page), as the server's requests are printed
                    for (; opened < UnityEngine.Application.openedURLs.Count; opened++) Console.Error.WriteLine("OpenURL " + UnityEngine.Application.openedURLs[opened]);
                Console.WriteLine("----");
                Console.Write(host.Show());
                if (UnityEngine.Application.quitRequested) { Console.WriteLine("the game quit"); break; }
            }
            return 0;
        }
    }
}
