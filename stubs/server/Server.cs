// The server stand-in's HTTP side: routes requests to the game's backend (Backend.cs), the SMS
// gateway, the socket.io events (long polling) and Photon Cloud's relay. Startable in-process:
// new Server().Start(port, dataFile) -> base URL; Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace CarromServer
{
    /// <summary>Queue of events for one socket session or Photon actor; a poll waits up to 1 s for one.</summary>
    class Mailbox
    {
        readonly List<JsonNode> items = new();
        readonly SemaphoreSlim signal = new(0, 1);
        public DateTime Seen = DateTime.UtcNow;

        public void Post(JsonNode n)
        {
            lock (items) { items.Add(n); if (signal.CurrentCount == 0) signal.Release(); }
        }

        public async Task<JsonArray> Take(int ms)
        {
            Seen = DateTime.UtcNow;
            bool empty;
            lock (items) empty = items.Count == 0;
            if (empty) await signal.WaitAsync(ms);
            lock (items)
            {
                var a = new JsonArray(items.ToArray());
                items.Clear();
                signal.Wait(0);
                Seen = DateTime.UtcNow;
                return a;
            }
        }
    }

    class Room
    {
        public string Name;
        public int Max;
        public Dictionary<string, string> Props = new();
        public List<int> Players = new();
        public int Master;
    }

    class Actor
    {
        public int Id;
        public Room Room;
        public Mailbox Box = new();
    }

    public class Server
    {
        public Backend Backend { get; } = new();
        public string BaseUrl { get; private set; }
        public Action<string> Output { get; set; } = Console.WriteLine;
        public TimeSpan Idle = TimeSpan.FromSeconds(30);   // socket sessions / Photon actors silent this long are dropped

        HttpListener http;
        Timer reaper;
        readonly object gate = new();   // guards all state below and the backend's
        readonly Dictionary<string, Mailbox> sessions = new();
        readonly Dictionary<int, Actor> actors = new();
        readonly Dictionary<string, Room> rooms = new();
        int nextActor = 1, nextRoom = 1;

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Loads the data file (default: data.json next to the program), listens on
        /// http://127.0.0.1:PORT/ (0 picks a free port) and returns that base URL.</summary>
        public string Start(int port = 0, string dataFile = null)
        {
            Backend.Log = s => Print(s);
            Backend.Broadcast = BroadcastEvent;
            Backend.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            if (port == 0) port = FreePort();
            BaseUrl = $"http://127.0.0.1:{port}/";
            http = new HttpListener();
            http.Prefixes.Add(BaseUrl);
            http.Start();
            reaper = new Timer(_ => Reap(), null, 5000, 5000);
            _ = Task.Run(Loop);
            return BaseUrl;
        }

        public void Stop()
        {
            reaper?.Dispose();
            try { http?.Stop(); http?.Close(); } catch (ObjectDisposedException) { }
        }

        void Print(string s) => Output?.Invoke(s);

        async Task Loop()
        {
            while (http.IsListening)
            {
                HttpListenerContext c;
                try { c = await http.GetContextAsync(); }
                catch (Exception) { break; }
                _ = Task.Run(() => Serve(c));
            }
        }

        async Task Serve(HttpListenerContext c)
        {
            JsonNode answer;
            int code = 200;
            try
            {
                string body;
                using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8)) body = await r.ReadToEndAsync();
                answer = await Route(c.Request, body);
            }
            catch (Exception e)
            {
                code = 500;
                answer = new JsonObject { ["status"] = "NOT_OK", ["message"] = e.Message };
                Print("error: " + e.Message);
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
                c.Response.StatusCode = code;
                c.Response.ContentType = "application/json; charset=utf-8";
                c.Response.ContentLength64 = bytes.Length;
                await c.Response.OutputStream.WriteAsync(bytes);
                c.Response.Close();
            }
            catch (Exception) { }   // the client went away
        }

        async Task<JsonNode> Route(HttpListenerRequest req, string body)
        {
            string path = req.Url.AbsolutePath.TrimEnd('/');
            string Last(int n) => string.Join("/", path.Split('/').TakeLast(n));
            if (Last(2) == "socket/poll") return await PollSocket(req.QueryString["sid"] ?? "");
            if (Last(2) == "photon/poll") return await PollActor(int.TryParse(req.QueryString["actor"], out var n) ? n : 0);
            if (Last(2).StartsWith("socket/")) lock (gate) return Socket(Last(1), ParseJson(body));
            if (Last(2).StartsWith("photon/")) lock (gate) return Photon(Last(1), ParseJson(body));
            var f = Fields(req.ContentType ?? "", body);
            if (Last(1) == "sms")
            {
                // Nothing is texted here: the message is only URL-decoded and printed, and the
                // answer is success whatever the numbers are. A real SMS gateway delivers the
                // message.
                string msg = WebUtility.UrlDecode(f.GetValueOrDefault("message", ""));
                Print($"SMS to {f.GetValueOrDefault("numbers", "")}: {msg}");
                return new JsonObject { ["status"] = "success" };
            }
            lock (gate)
            {
                string who = new[] { "phone", "myPhone", "senderPhone", "winnerPhone", "mobile", "email", "user_id", "page_name" }
                    .Where(k => f.GetValueOrDefault(k, "") != "").Select(k => k + "=" + f[k]).FirstOrDefault() ?? Backend.Who(f.GetValueOrDefault("token", ""));
                Print($"{DateTime.Now:HH:mm:ss} {f.GetValueOrDefault("TAG", "(no TAG)")} {who}");
                return Backend.Handle(f);
            }
        }

        static JsonObject ParseJson(string body) => string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject ?? new JsonObject();

        /// <summary>Form fields from x-www-form-urlencoded, multipart/form-data or a JSON object; of
        /// repeated fields the first non-empty value counts.</summary>
        static Dictionary<string, string> Fields(string type, string body)
        {
            var f = new Dictionary<string, string>();
            void Add(string k, string v) { if (!f.TryGetValue(k, out var old) || old == "") f[k] = v; }
            if (body.TrimStart().StartsWith("{"))
                foreach (var (k, v) in ParseJson(body)) Add(k, v is JsonValue jv && jv.TryGetValue(out string s) ? s : v?.ToJsonString() ?? "");
            else if (type.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + type.Split("boundary=")[1].Split(';')[0].Trim('"');
                foreach (var part in body.Split(boundary))
                {
                    int cut = part.IndexOf("\r\n\r\n");
                    int ni = part.IndexOf("name=\"");
                    if (cut < 0 || ni < 0 || ni > cut) continue;
                    string name = part.Substring(ni + 6, part.IndexOf('"', ni + 6) - ni - 6);
                    string val = part.Substring(cut + 4);
                    Add(name, val.EndsWith("\r\n") ? val[..^2] : val);
                }
            }
            else
                foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string k = eq < 0 ? pair : pair[..eq], v = eq < 0 ? "" : pair[(eq + 1)..];
                    Add(WebUtility.UrlDecode(k), WebUtility.UrlDecode(v));
                }
            return f;
        }

        // ---- socket.io stand-in ----
        JsonNode Socket(string op, JsonObject b)
        {
            string sid = (string)b["sid"] ?? "";
            if (op == "connect")
            {
                sid = Guid.NewGuid().ToString("N")[..12];
                sessions[sid] = new Mailbox();
                Print($"socket {sid} connected");
                return new JsonObject { ["sid"] = sid };
            }
            if (op == "emit" && sessions.TryGetValue(sid, out var box))
            {
                box.Seen = DateTime.UtcNow;
                string ev = (string)b["event"] ?? "";
                Print($"socket {sid} emits {ev}");
                if (ev == "LEADERBOARD") box.Post(new JsonObject { ["event"] = "LEADERBOARD_RESULT", ["data"] = Backend.Leaderboard() });
            }
            return new JsonObject();
        }

        void BroadcastEvent(string ev, JsonNode data)
        {
            foreach (var box in sessions.Values) box.Post(new JsonObject { ["event"] = ev, ["data"] = data.DeepClone() });
        }

        async Task<JsonNode> PollSocket(string sid)
        {
            Mailbox box;
            lock (gate) sessions.TryGetValue(sid, out box);
            if (box == null) { await Task.Delay(1000); return new JsonArray(); }
            return await box.Take(1000);
        }

        // ---- Photon Cloud relay stand-in ----
        JsonNode Photon(string op, JsonObject b)
        {
            if (op == "connect")
            {
                var a = new Actor { Id = nextActor++ };
                actors[a.Id] = a;
                Print($"photon actor {a.Id} connected");
                return new JsonObject { ["actor"] = a.Id };
            }
            int id = int.TryParse(b["actor"]?.ToString(), out var n) ? n : 0;
            if (!actors.TryGetValue(id, out var me)) return op is "joinRandom" or "create" or "join" ? new JsonObject { ["ok"] = false } : new JsonObject();
            me.Box.Seen = DateTime.UtcNow;
            var props = new Dictionary<string, string>();
            if (b["props"] is JsonObject po) foreach (var (k, v) in po) props[k] = v?.ToString() ?? "";
            string name = b["name"]?.ToString();
            switch (op)
            {
                case "joinRandom":
                    var open = rooms.Values.FirstOrDefault(r => r != me.Room && r.Players.Count < r.Max && props.All(p => r.Props.TryGetValue(p.Key, out var v) && v == p.Value));
                    Print($"photon actor {id} joinRandom {string.Join(",", props.Select(p => p.Key + "=" + p.Value))} -> {open?.Name ?? "none"}");
                    return Enter(me, open);
                case "create":
                    // A room created without a name gets room1, room2 and so on in this stub,
                    // skipping names already in use. Photon Cloud gives such a room a unique name
                    // that the server generates.
                    if (string.IsNullOrEmpty(name)) do name = "room" + nextRoom++; while (rooms.ContainsKey(name));
                    Print($"photon actor {id} creates room {name}{(rooms.ContainsKey(name) ? " (taken)" : "")}");
                    if (rooms.ContainsKey(name)) return new JsonObject { ["ok"] = false };
                    int max = int.TryParse(b["max"]?.ToString(), out var m) && m > 0 ? m : int.MaxValue;
                    return Enter(me, rooms[name] = new Room { Name = name, Max = max, Props = props });
                case "join":
                    rooms.TryGetValue(name ?? "", out var room);
                    Print($"photon actor {id} joins room {name}{(room == null ? " (no such room)" : "")}");
                    return Enter(me, room != null && room != me.Room && room.Players.Count < room.Max ? room : null);
                case "raise":
                    if (me.Room != null)
                        foreach (var o in me.Room.Players.Where(p => p != id))
                            actors[o].Box.Post(new JsonObject { ["code"] = b["code"]?.DeepClone(), ["sender"] = id, ["data"] = b["data"]?.DeepClone() });
                    break;
                case "leave":
                    Leave(me);
                    break;
                case "disconnect":
                    Leave(me);
                    actors.Remove(id);
                    Print($"photon actor {id} disconnected");
                    break;
            }
            return new JsonObject();
        }

        JsonNode Enter(Actor a, Room r)
        {
            if (r == null) return new JsonObject { ["ok"] = false };
            Leave(a);
            // Only the actors already in the room get the join event (code 255) here. Photon Cloud
            // also sends that event to the joining actor, whereas this stub gives the joiner the
            // player list only in its own answer.
            foreach (var o in r.Players) actors[o].Box.Post(new JsonObject { ["code"] = 255, ["sender"] = a.Id, ["data"] = a.Id });
            r.Players.Add(a.Id);
            if (r.Players.Count == 1) r.Master = a.Id;
            a.Room = r;
            return new JsonObject
            {
                ["ok"] = true, ["room"] = r.Name, ["players"] = new JsonArray(r.Players.Select(p => (JsonNode)p).ToArray()), ["master"] = r.Master
            };
        }

        void Leave(Actor a)
        {
            var r = a.Room;
            if (r == null) return;
            a.Room = null;
            r.Players.Remove(a.Id);
            foreach (var o in r.Players) actors[o].Box.Post(new JsonObject { ["code"] = 254, ["sender"] = a.Id, ["data"] = a.Id });
            if (r.Master == a.Id && r.Players.Count > 0) r.Master = r.Players[0];
            if (r.Players.Count == 0) rooms.Remove(r.Name);
        }

        async Task<JsonNode> PollActor(int id)
        {
            Actor a;
            lock (gate) actors.TryGetValue(id, out a);
            if (a == null) { await Task.Delay(1000); return new JsonArray(); }
            return await a.Box.Take(1000);
        }

        void Reap()
        {
            var limit = DateTime.UtcNow - Idle;
            lock (gate)
            {
                foreach (var sid in sessions.Where(s => s.Value.Seen < limit).Select(s => s.Key).ToList())
                {
                    sessions.Remove(sid);
                    Print($"socket {sid} dropped (not polled for {Idle.TotalSeconds} s)");
                }
                foreach (var a in actors.Values.Where(a => a.Box.Seen < limit).ToList())
                {
                    Leave(a);
                    actors.Remove(a.Id);
                    Print($"photon actor {a.Id} dropped (silent for {Idle.TotalSeconds} s)");
                }
            }
        }
    }
}
