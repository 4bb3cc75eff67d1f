// Stand-in for Photon PUN 2 (Photon.Pun): PhotonNetwork and the callback behaviours, played through the
// server stand-in's relay (photon/connect, joinRandom, create, join, raise, disconnect, poll).
// Requests go out in order on one background thread; answers and events are dispatched on the main
// thread from Engine.BeforeUpdate, to the callback targets (MonoBehaviourPunCallbacks add themselves
// in OnEnable) and to NetworkingClient.EventReceived.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using Photon.Realtime;
using SimpleJSON;
using UnityEngine;
using Wire = SocketIO.Wire;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public class MonoBehaviourPun : MonoBehaviour { }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }

    public static class PhotonNetwork
    {
        public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
        public static LoadBalancingClient NetworkingClient { get; } = new LoadBalancingClient();
        public static int SendRate { get; set; } = 30;
        public static int SerializationRate { get; set; } = 10;

        public static ClientState NetworkClientState => NetworkingClient.State;
        public static bool IsConnected => State is ClientState.ConnectedToMasterServer or ClientState.Joining or ClientState.Joined;
        public static Room CurrentRoom => NetworkingClient.CurrentRoom;
        public static Player LocalPlayer => NetworkingClient.LocalPlayer;
        public static bool IsMasterClient => CurrentRoom != null && LocalPlayer != null && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;
        public static Player[] PlayerList => CurrentRoom == null ? new Player[0] : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray();

        static ClientState State { get => NetworkingClient.State; set => NetworkingClient.State = value; }
        static readonly List<object> targets = new List<object>();
        static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static readonly BlockingCollection<Request> outbox = new BlockingCollection<Request>();
        static readonly List<EventData> held = new List<EventData>();   // events that came in while joining
        static volatile int session;
        static string baseUrl;
        static bool warned;

        class Request
        {
            public string path, url, body;
            public int session;
            public bool retry;
            public Action<JSONNode> done;     // on the main thread; gets null when the server could not be reached
        }

        static PhotonNetwork()
        {
            new Thread(SendLoop) { IsBackground = true, Name = "photon send" }.Start();
        }

        public static void AddCallbackTarget(object target) { if (!targets.Contains(target)) targets.Add(target); }
        public static void RemoveCallbackTarget(object target) => targets.Remove(target);

        public static bool ConnectUsingSettings()
        {
            Hook();
            if (State != ClientState.Disconnected && State != ClientState.PeerCreated)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + State);
                return false;
            }
            // Only AppSettings.Server is read, and it becomes the relay's base URL; without it the
            // call logs an error and returns false. The app id and region that PUN connects with
            // play no part in this stub.
            string server = PhotonServerSettings.AppSettings.Server;
            if (string.IsNullOrEmpty(server)) { Debug.LogError("PhotonServerSettings.AppSettings.Server is not set"); return false; }
            baseUrl = server.EndsWith("/") ? server : server + "/";
            int s = ++session;
            State = ClientState.ConnectingToMasterServer;
            Send("connect", JSONNode.NewObject(), answer =>
            {
                if (s != session) return;
                if (answer == null || answer["actor"].IsNull) { session++; Finish(DisconnectCause.ExceptionOnConnect); return; }
                NetworkingClient.LocalPlayer = new Player(int.Parse(answer["actor"]), true);
                State = ClientState.ConnectedToMasterServer;
                Callbacks(c => c.OnConnected());
                Callbacks(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public static bool JoinRandomRoom() => JoinRandomRoom(null, 0);

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            if (!OnMaster("JoinRandomRoom")) return false;
            var body = Actor();
            // Only the expected properties go to the relay, as strings. expectedMaxPlayers is not
            // sent and only sets the room size when the answer gives none, whereas PUN also
            // matches on the player count.
            body["props"] = Props(expectedCustomRoomProperties);
            return Matchmake("joinRandom", body, expectedCustomRoomProperties, expectedMaxPlayers, false,
                c => c.OnJoinRandomFailed(32760, "No match found"));
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!OnMaster("CreateRoom")) return false;
            roomOptions ??= new RoomOptions();
            var body = Actor();
            body["name"] = roomName;
            body["max"] = JSONNode.NewNumber(roomOptions.MaxPlayers);
            body["props"] = Props(roomOptions.CustomRoomProperties);
            return Matchmake("create", body, roomOptions.CustomRoomProperties, roomOptions.MaxPlayers, true,
                c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            if (!OnMaster("JoinRoom")) return false;
            // As PUN: a call without a room name is refused on the spot and leaves the client on the master.
            if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required."); return false; }
            var body = Actor();
            body["name"] = roomName;
            return Matchmake("join", body, null, 0, false, c => c.OnJoinRoomFailed(32758, "Game does not exist"));
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            Hook();
            if (State != ClientState.Joined)
            {
                Debug.LogWarning("RaiseEvent(" + eventCode + ") failed. Your event is not being sent! Check if your are in a Room");
                return false;
            }
            JSONNode data = Encode(eventContent);
            var body = Actor();
            body["code"] = JSONNode.NewNumber(eventCode);
            body["data"] = data;
            // The receiver group, any target actors and the send options are not sent, so the
            // relay alone decides who gets the event. ReceiverGroup.All only adds a local copy,
            // which is handed out at the next Drain.
            Send("raise", body, null);
            if (raiseEventOptions?.Receivers == ReceiverGroup.All)
            {
                var ev = new EventData { Code = eventCode, Sender = LocalPlayer.ActorNumber, CustomData = Decode(data) };
                int s = session;
                inbox.Enqueue(() => { if (s == session) Deliver(ev); });
            }
            return true;
        }

        public static void Disconnect()
        {
            Hook();
            if (State is ClientState.Disconnected or ClientState.PeerCreated or ClientState.Disconnecting) return;
            session++;
            State = ClientState.Disconnecting;
            if (LocalPlayer == null) { inbox.Enqueue(() => Finish(DisconnectCause.DisconnectByClientLogic)); return; }
            outbox.Add(new Request { path = "disconnect", url = baseUrl, body = Actor().ToString(), session = session,
                done = _ => Finish(DisconnectCause.DisconnectByClientLogic) });
        }

        static bool OnMaster(string operation)
        {
            Hook();
            if (State == ClientState.ConnectedToMasterServer) return true;
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnConnectedToMaster. State: " + State);
            return false;
        }

        static bool Matchmake(string path, JSONNode body, Hashtable props, int max, bool created, Action<MonoBehaviourPunCallbacks> failed)
        {
            int s = session;
            State = ClientState.Joining;
            Send(path, body, answer =>
            {
                if (s != session) return;
                if (answer == null || answer["ok"].Value != "true")
                {
                    State = ClientState.ConnectedToMasterServer;
                    held.Clear();
                    Callbacks(failed);
                    return;
                }
                var room = new Room
                {
                    Name = answer["room"],
                    MaxPlayers = answer["max"].IsNull ? max : int.Parse(answer["max"]),
                    MasterClientId = int.Parse(answer["master"]),
                };
                // The room's custom properties here are only the ones this client asked for or
                // created the room with, so a room joined by name has none, unlike PUN, which
                // fills them from the server.
                if (props != null) foreach (var kv in props) room.CustomProperties[kv.Key] = kv.Value;
                foreach (JSONNode a in answer["players"])
                {
                    int n = int.Parse(a);
                    var p = n == LocalPlayer.ActorNumber ? LocalPlayer : new Player(n, false);
                    p.room = room;
                    room.Players[n] = p;
                }
                NetworkingClient.CurrentRoom = room;
                State = ClientState.Joined;
                if (created) Callbacks(c => c.OnCreatedRoom());
                Callbacks(c => c.OnJoinedRoom());
                var early = held.ToArray();
                held.Clear();
                foreach (var ev in early) Deliver(ev);
            });
            return true;
        }

        static JSONNode Actor()
        {
            var body = JSONNode.NewObject();
            body["actor"] = JSONNode.NewNumber(LocalPlayer?.ActorNumber ?? 0);
            return body;
        }

        static JSONNode Props(Hashtable props)
        {
            var node = JSONNode.NewObject();
            if (props != null) foreach (var kv in props) node[kv.Key.ToString()] = kv.Value?.ToString();
            return node;
        }

        static void Send(string path, JSONNode body, Action<JSONNode> done)
        {
            outbox.Add(new Request { path = path, url = baseUrl, body = body.ToString(), session = session, retry = true, done = done });
        }

        // The background sender: one request at a time, in order; retries quietly while the server is away.
        static void SendLoop()
        {
            foreach (var r in outbox.GetConsumingEnumerable())
                try { Perform(r); }
                catch (Exception e) { inbox.Enqueue(() => Debug.LogException(e)); }
        }

        static void Perform(Request r)
        {
            string answer = Wire.Send(r.url + "photon/" + r.path, r.body);
            // Where PUN would time out and call OnDisconnected, a request with retry set is sent
            // again each second while the relay cannot be reached and the session is unchanged, so
            // connecting and matchmaking wait with no callback.
            while (answer == null && r.retry && r.session == session)
            {
                if (!warned) { warned = true; inbox.Enqueue(() => Debug.LogWarning("Photon: cannot reach " + r.url + ", retrying")); }
                Thread.Sleep(1000);
                answer = Wire.Send(r.url + "photon/" + r.path, r.body);
            }
            if (answer != null) warned = false;
            JSONNode node = Wire.Json(answer);
            if (r.done != null) inbox.Enqueue(() => r.done(node));
            if (r.path == "connect" && node != null && !node["actor"].IsNull && r.session == session)
            {
                int actor = int.Parse(node["actor"]);
                new Thread(() => PollLoop(r.session, actor, r.url)) { IsBackground = true, Name = "photon poll" }.Start();
            }
        }

        static void PollLoop(int s, int actor, string url)
        {
            DateTime lastAnswer = DateTime.UtcNow;
            while (s == session)
            {
                string answer = Wire.Send(url + "photon/poll?actor=" + actor, null);
                JSONNode list = Wire.Json(answer);
                if (list == null || !list.IsArray)
                {
                    // Answered but not a list: the relay forgot this actor. Silent for 10 s: timed out.
                    if (answer != null || DateTime.UtcNow - lastAnswer > TimeSpan.FromSeconds(10))
                    {
                        var cause = answer != null ? DisconnectCause.DisconnectByServerLogic : DisconnectCause.ClientTimeout;
                        inbox.Enqueue(() => { if (s == session) { session++; Finish(cause); } });
                        return;
                    }
                    Thread.Sleep(500);
                    continue;
                }
                lastAnswer = DateTime.UtcNow;
                foreach (JSONNode e in list)
                {
                    EventData ev;
                    try { ev = new EventData { Code = (byte)int.Parse(e["code"]), Sender = int.Parse((string)e["sender"] ?? "0"), CustomData = Decode(e["data"]) }; }
                    catch (Exception x) { inbox.Enqueue(() => Debug.LogException(x)); continue; }
                    inbox.Enqueue(() =>
                    {
                        if (s != session) return;
                        if (State == ClientState.Joining) held.Add(ev); else Deliver(ev);
                    });
                }
            }
        }

        static void Hook()
        {
            Engine.BeforeUpdate -= Drain;
            Engine.BeforeUpdate += Drain;
        }

        static void Drain()
        {
            while (inbox.TryDequeue(out var action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Finish(DisconnectCause cause)
        {
            bool inRoom = CurrentRoom != null;
            held.Clear();
            NetworkingClient.CurrentRoom = null;
            NetworkingClient.LocalPlayer = null;
            State = ClientState.Disconnected;
            if (inRoom) Callbacks(c => c.OnLeftRoom());
            Callbacks(c => c.OnDisconnected(cause));
        }

        // A player joining (255) or leaving (254) updates the room first, as in PUN.
        static void Deliver(EventData ev)
        {
            Room room = CurrentRoom;
            int actor = ev.CustomData is int a ? a : ev.Sender;
            if (room != null && ev.Code == 255 && !room.Players.ContainsKey(actor))
            {
                var p = new Player(actor, false) { room = room };
                room.Players[actor] = p;
                Callbacks(c => c.OnPlayerEnteredRoom(p));
            }
            if (room != null && ev.Code == 254 && room.Players.Remove(actor, out var gone))
            {
                bool wasMaster = room.MasterClientId == actor && room.Players.Count > 0;
                if (wasMaster) room.MasterClientId = room.Players.Keys.Min();
                Callbacks(c => c.OnPlayerLeftRoom(gone));
                if (wasMaster) Callbacks(c => c.OnMasterClientSwitched(room.Players[room.MasterClientId]));
            }
            foreach (var t in Live())
                if (t is IOnEventCallback cb)
                {
                    try { cb.OnEvent(ev); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            NetworkingClient.RaiseEventReceived(ev);
        }

        static List<object> Live()
        {
            targets.RemoveAll(t => t is UnityEngine.Object o && o == null);
            return targets.Where(t => !(t is Behaviour b) || b.isActiveAndEnabled).ToList();
        }

        static void Callbacks(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (var t in Live())
                if (t is MonoBehaviourPunCallbacks cb)
                {
                    try { call(cb); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        // Event payloads travel as {"t": type, "v": value} so that the receiver gets the same .NET types back.
        static JSONNode Encode(object o)
        {
            switch (o)
            {
                case null: return JSONNode.NewNull();
                case bool b: return Tag("bool", JSONNode.NewBool(b));
                case int i: return Tag("int", JSONNode.NewNumber(i));
                case float f: return Tag("float", JSONNode.NewNumber(f));
                case string s: return Tag("string", s);
                case Vector2 v: return Tag("Vector2", Pair(v));
                case bool[] a: return Tag("bool[]", Many(a, x => JSONNode.NewBool(x)));
                case int[] a: return Tag("int[]", Many(a, x => JSONNode.NewNumber(x)));
                case string[] a: return Tag("string[]", Many(a, x => x));
                case Vector2[] a: return Tag("Vector2[]", Many(a, Pair));
                case object[] a: return Tag("object[]", Many(a, Encode));
                // Only the types above can be sent. A byte, a Vector3, a byte array or a Hashtable
                // throws here, though Photon serializes them, and RaiseEvent then throws to its
                // caller instead of returning.
                default: throw new ArgumentException("Photon: cannot serialize " + o.GetType());
            }
        }

        static JSONNode Tag(string type, JSONNode value)
        {
            var n = JSONNode.NewObject();
            n["t"] = type;
            n["v"] = value;
            return n;
        }

        static JSONNode Pair(Vector2 v) => Many(new[] { v.x, v.y }, x => JSONNode.NewNumber(x));

        static JSONNode Many<T>(T[] items, Func<T, JSONNode> one)
        {
            var n = JSONNode.NewArray();
            foreach (var x in items) n.Add(one(x));
            return n;
        }

        static float F(JSONNode n) => float.Parse(n, CultureInfo.InvariantCulture);
        static Vector2 V2(JSONNode n) => new Vector2(F(n[0]), F(n[1]));

        static object Decode(JSONNode n)
        {
            if (n == null || n.IsNull) return null;
            if (n.IsArray) return n.Select(Decode).ToArray();
            if (!n.IsObject)
            {
                if (n.Tag == JSONNodeType.Boolean) return n.Value == "true";
                if (n.Tag == JSONNodeType.String) return n.Value;
                if (int.TryParse(n, out int i)) return i;
                return double.Parse(n, CultureInfo.InvariantCulture);
            }
            JSONNode v = n["v"];
            switch ((string)n["t"])
            {
                case "bool": return v.Value == "true";
                case "int": return int.Parse(v);
                case "float": return F(v);
                case "string": return (string)v;
                case "Vector2": return V2(v);
                case "bool[]": return v.Select(x => x.Value == "true").ToArray();
                case "int[]": return v.Select(x => int.Parse(x)).ToArray();
                case "string[]": return v.Select(x => (string)x).ToArray();
                case "Vector2[]": return v.Select(V2).ToArray();
                case "object[]": return v.Select(Decode).ToArray();
                default: return null;
            }
        }
    }
}
