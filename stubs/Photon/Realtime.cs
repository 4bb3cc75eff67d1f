// Stand-in for Photon's Photon.Realtime types that the scripts name: rooms, players, options, causes, the client.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

    public enum DisconnectCause
    {
        None, ExceptionOnConnect, Exception, ServerTimeout, ClientTimeout,
        DisconnectByServerLogic, DisconnectByServerReasonUnknown, DisconnectByClientLogic
    }

    public enum ClientState { PeerCreated, ConnectingToMasterServer, ConnectedToMasterServer, Joining, Joined, Disconnecting, Disconnected }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public bool IsVisible = true;
        public bool IsOpen = true;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }

    public class AppSettings
    {
        public string Server;     // the relay's base URL, e.g. http://127.0.0.1:5080/
    }

    public class Player
    {
        internal Room room;
        public int ActorNumber { get; }
        public bool IsLocal { get; }
        public string NickName { get; set; } = "";
        public bool IsMasterClient => room != null && room.MasterClientId == ActorNumber;
        public Player(int actorNumber, bool isLocal) { ActorNumber = actorNumber; IsLocal = isLocal; }
        public override string ToString() => "#" + ActorNumber.ToString("00") + " '" + NickName + "'";
    }

    public class Room
    {
        public string Name { get; internal set; }
        public int MaxPlayers { get; internal set; }
        /// <summary>
        /// Setting IsOpen or IsVisible here only stores the value on this object; in Photon the
        /// Room setters also send the change to the server, so other players and the lobby see it.
        /// </summary>
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public int MasterClientId { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int PlayerCount => Players.Count;
        public override string ToString() => "Room: '" + Name + "' " + PlayerCount + "/" + MaxPlayers;
    }

    // The connection PhotonNetwork uses; EventReceived gets every event, 254 and 255 included.
    public class LoadBalancingClient
    {
        public event Action<EventData> EventReceived;
        public ClientState State { get; internal set; } = ClientState.PeerCreated;
        public Room CurrentRoom { get; internal set; }
        public Player LocalPlayer { get; internal set; }
        internal void RaiseEventReceived(EventData e)
        {
            if (EventReceived == null) return;
            foreach (Action<EventData> handler in EventReceived.GetInvocationList())
            {
                try { handler(e); }
                catch (Exception x) { UnityEngine.Debug.LogException(x); }
            }
        }
    }
}
