// The example: `dotnet run --project example -- [--prefs FILE] [SCENE]`, then one player action a line on
// standard input (tap, type, drag, release, key, wait, show, scene, quit). CARROM_SERVER names the server.
using System;
using System.Collections.Concurrent;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        string prefs = null, scene = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
            else scene = args[i];
        }
        string server = Environment.GetEnvironmentVariable("CARROM_SERVER");
        if (string.IsNullOrEmpty(server)) server = "http://127.0.0.1:5080/";

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        var player = Player.Start(server, prefs, scene, true);
        while (!player.Quit)
        {
            if (lines.TryTake(out var line)) player.Do(line);
            else player.Frame();
        }
    }
}
