// Stand-in for Photon's ExitGames.Client.Photon types that the scripts name: EventData, Hashtable, SendOptions.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public int Sender;
        public object CustomData;
        public override string ToString() => "Event " + Code + " from " + Sender + ": " + CustomData;
    }

    // Photon's Hashtable: a missing key reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public bool Reliability { get; set; }
    }
}
