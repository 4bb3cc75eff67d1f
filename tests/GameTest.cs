// What the tests share: the server stand-in on a free port, one player in-process through the
// example with a stepped clock, and a second player as an example process.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using CarromServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected Server Server;
    protected Player Game;
    protected string Url;
    protected readonly StringBuilder ServerLog = new StringBuilder();
    protected readonly string Dir = Directory.CreateTempSubdirectory("carrom").FullName;
    Peer peer;

    /// <summary>A player's record on the server, by phone.</summary>
    protected CarromServer.Player ServerPlayer(string phone) => Server.Backend.Players.First(p => p.phone == phone);

    /// <summary>Starts the server (its data file changed by <paramref name="edit"/>) and the game at a scene.</summary>
    protected Player Open(string scene = null, Action<JsonObject> edit = null)
    {
        string data = Path.Combine(AppContext.BaseDirectory, "data.json");
        if (edit != null)
        {
            var json = JsonNode.Parse(File.ReadAllText(data)).AsObject();
            edit(json);
            data = Path.Combine(Dir, "data.json");
            File.WriteAllText(data, json.ToJsonString());
        }
        Server = new Server { Output = line => { lock (ServerLog) ServerLog.AppendLine(line); } };
        Url = Server.Start(0, data);
        Game = Player.Start(Url, Path.Combine(Dir, "one.prefs"), scene, false);
        return Game;
    }

    protected string Do(params string[] actions) => string.Concat(actions.Select(Game.Do));

    protected static GameObject Find(string path) => SceneLoader.Resolve(path) ?? throw new Exception("no object " + path);

    protected static string Text(string path)
    {
        var go = Find(path);
        return go.GetComponent<InputField>()?.text ?? go.GetComponent<Text>().text;
    }

    protected static bool Active(string path) => Find(path).activeInHierarchy;

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    protected void Until(Func<bool> condition, string what, float seconds = 20)
    {
        Assert.True(Game.WaitUntil(condition, seconds), "timed out waiting for " + what + "\n" + Game.Log);
    }

    protected void UntilScene(string scene) => Until(() => Scene == scene, "scene " + scene);

    /// <summary>The last one-time code the server's SMS log sent to a number.</summary>
    protected string Code(string number)
    {
        lock (ServerLog)
        {
            var m = Regex.Matches(ServerLog.ToString(), "SMS to " + number + @": \D*(\d{6})");
            return m.Count == 0 ? null : m[m.Count - 1].Groups[1].Value;
        }
    }

    /// <summary>The older login, from LoginScene to StartScene.</summary>
    protected void LogIn(string phone, string password)
    {
        Do("type Canvas/LoginPanel/Phone " + phone, "type Canvas/LoginPanel/Password " + password, "tap Canvas/LoginPanel/LoginBtn");
        UntilScene("StartScene");
        Settle();
    }

    /// <summary>Runs frames until the server has had no request for a moment (at most 5 s), so the
    /// answers of what the game asked for are in.</summary>
    protected void Settle()
    {
        int seen = -1;
        var quietSince = DateTime.UtcNow;
        for (var end = DateTime.UtcNow.AddSeconds(5); DateTime.UtcNow < end;)
        {
            int now;
            lock (ServerLog) now = ServerLog.Length;
            if (now != seen) { seen = now; quietSince = DateTime.UtcNow; }
            else if (DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(300)) return;
            Game.Step(1);
            Thread.Sleep(10);
        }
    }

    /// <summary>A second player: the example as its own process, fed actions on standard input.</summary>
    protected Peer Second(string scene = null) => peer = new Peer(Url, Path.Combine(Dir, "two.prefs"), scene);

    public virtual void Dispose()
    {
        peer?.Dispose();
        Engine.Reset();
        // Photon's client is static and outlives Engine.Reset: leave it disconnected for the next test,
        // with no scene loaded (a match's PhotonReconnecter would connect again at once).
        Photon.Pun.PhotonNetwork.Disconnect();
        for (int i = 0; i < 500 && Photon.Pun.PhotonNetwork.NetworkClientState is not (Photon.Realtime.ClientState.Disconnected or Photon.Realtime.ClientState.PeerCreated); i++)
        {
            Engine.Step(0.02f);
            Thread.Sleep(5);
        }
        Server?.Stop();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    protected sealed class Peer : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public Peer(string url, string prefs, string scene)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Example.dll")}\" --prefs \"{prefs}\" {scene}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            start.Environment["CARROM_SERVER"] = url;
            process = Process.Start(start);
            process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Send(params string[] actions)
        {
            foreach (var a in actions) process.StandardInput.WriteLine(a);
            process.StandardInput.Flush();
        }

        /// <summary>Waits (in real time, while the first player's frames run) until the output holds the text.</summary>
        public void WaitFor(string text, Player other, float seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Output.Contains(text))
            {
                Assert.True(DateTime.UtcNow < end, "the second player never printed \"" + text + "\"\n" + Output);
                if (other != null) other.Step(1); else Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            try { Send("quit"); if (!process.WaitForExit(5000)) process.Kill(true); } catch (Exception) { }
        }
    }
}
