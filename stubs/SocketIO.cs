// Stand-in for the socket.io Unity asset (SocketIOComponent, SocketIOEvent, and its global JSONObject).
// It talks to the server stand-in by long polling: socket/connect, socket/emit, socket/poll (url = server base URL).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using SimpleJSON;
using UnityEngine;

// The asset's JSONObject lives in the global namespace.
public class JSONObject
{
    readonly JSONNode node;

    public JSONObject() { node = JSONNode.NewObject(); }
    public JSONObject(string json) { node = JSON.Parse(json) ?? JSONNode.NewNull(); }
    public JSONObject(Dictionary<string, string> dic)
    {
        node = JSONNode.NewObject();
        foreach (var kv in dic) node[kv.Key] = kv.Value;
    }
    internal JSONObject(JSONNode node) { this.node = node ?? JSONNode.NewNull(); }
    internal JSONNode Node => node;

    public int Count => node.Count;
    public List<string> keys => new List<string>(node.Keys);

    // A missing field reads as null, like the asset.
    public JSONObject this[string key] => node.IsObject && node[key].Tag != JSONNodeType.Missing ? new JSONObject(node[key]) : null;
    public JSONObject this[int index] => index >= 0 && index < node.Count ? new JSONObject(node[index]) : throw new ArgumentOutOfRangeException(nameof(index));

    // The string, number and boolean fields as text; nested objects and lists are left out.
    public Dictionary<string, string> ToDictionary()
    {
        var result = new Dictionary<string, string>();
        foreach (string k in node.Keys)
        {
            JSONNode v = node[k];
            if (!v.IsObject && !v.IsArray && !v.IsNull) result[k] = v.Value;
        }
        return result;
    }

    public override string ToString() => node.ToString();
}

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name { get; set; }
        public JSONObject data { get; set; }
        public SocketIOEvent(string name) : this(name, null) { }
        public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
        public override string ToString() => string.Format("[SocketIOEvent: name={0}, data={1}]", name, data);
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url;

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
        readonly BlockingCollection<string> outgoing = new BlockingCollection<string>();
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        volatile string sid;
        readonly object gate = new object();
        string baseUrl;
        volatile bool warned;
        volatile string warning;              // logged on the main thread

        public bool IsConnected => sid != null;

        public void Start()
        {
            if (string.IsNullOrEmpty(url)) { Debug.LogError("SocketIOComponent: no url set"); return; }
            // The asset opens a WebSocket to its url and speaks socket.io over it; this one sends
            // plain HTTP requests under url, on two background threads, so a url written for the
            // asset does not reach a server here.
            baseUrl = url.EndsWith("/") ? url : url + "/";
            new Thread(PollLoop) { IsBackground = true, Name = "socket.io poll" }.Start();
            new Thread(SendLoop) { IsBackground = true, Name = "socket.io send" }.Start();
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.TryGetValue(ev, out var list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            if (handlers.TryGetValue(ev, out var list)) list.Remove(callback);
        }

        public void Emit(string ev) => Emit(ev, null);

        public void Emit(string ev, JSONObject data)
        {
            var body = JSONNode.NewObject();
            body["event"] = ev;
            // With no data this sends an empty object, where the asset's Emit(ev) sends the event
            // name with no data argument at all.
            body["data"] = data?.Node ?? JSONNode.NewObject();
            outgoing.Add(body.ToString());
        }

        // Hands the received events to the handlers, in order, on the main thread.
        public void Update()
        {
            if (warning != null) { Debug.LogWarning(warning); warning = null; }
            while (received.TryDequeue(out var e))
            {
                if (!handlers.TryGetValue(e.name, out var list)) continue;
                foreach (var h in list.ToArray())
                {
                    try { h(e); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
        }

        public void OnDestroy() => stop.Cancel();

        // Gets a session id, retrying quietly while the server cannot be reached.
        string Session()
        {
            lock (gate)
            while (sid == null && !stop.IsCancellationRequested)
            {
                string answer = Wire.Send(baseUrl + "socket/connect", "{}");
                JSONNode n = Wire.Json(answer);
                if (n != null && n["sid"] != null) { sid = n["sid"]; warned = false; break; }
                Unreachable();
            }
            return sid;
        }

        void Unreachable()
        {
            if (!warned) { warned = true; warning = "SocketIO: cannot reach " + baseUrl + ", retrying"; }
            stop.Token.WaitHandle.WaitOne(1000);
        }

        void PollLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                string s = Session();
                if (s == null) return;
                string answer = Wire.Send(baseUrl + "socket/poll?sid=" + Uri.EscapeDataString(s), null);
                JSONNode list = Wire.Json(answer);
                if (list == null || !list.IsArray)
                {
                    // The server is away or forgot this session: start a new one.
                    if (answer != null) sid = null; else Unreachable();
                    continue;
                }
                foreach (JSONNode e in list)
                    received.Enqueue(new SocketIOEvent(e["event"], new JSONObject(e["data"])));
            }
        }

        void SendLoop()
        {
            try
            {
                foreach (string item in outgoing.GetConsumingEnumerable(stop.Token))
                {
                    while (!stop.IsCancellationRequested)
                    {
                        string s = Session();
                        if (s == null) return;
                        string answer = Wire.Send(baseUrl + "socket/emit", "{\"sid\":" + Quoted(s) + "," + item.Substring(1));
                        if (answer == "") sid = null;        // a session the server no longer knows
                        else if (answer != null) break;
                        else Unreachable();
                    }
                }
            }
            catch (OperationCanceledException) { }
        }

        static string Quoted(string s) { var sb = new StringBuilder(); JSONNode.Quote(sb, s); return sb.ToString(); }
    }

    // HTTP calls to the server stand-in, shared by the socket and Photon stand-ins.
    internal static class Wire
    {
        public static JSONNode Json(string text)
        {
            try { return string.IsNullOrEmpty(text) ? null : JSON.Parse(text); }
            catch (FormatException) { return null; }
        }

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        // POSTs the JSON body (GET when body is null); returns the answer text, or null when the server cannot be reached.
        public static string Send(string url, string body)
        {
            try
            {
                using var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (body != null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                using var response = client.Send(request);
                string text = new System.IO.StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                return response.IsSuccessStatusCode ? text : "";
            }
            catch (Exception) { return null; }
        }
    }
}
