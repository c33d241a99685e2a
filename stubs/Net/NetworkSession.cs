// A plain stand-in for XNA's Xbox LIVE network sessions (Microsoft.Xna.Framework.Net), written from
// their callers in this game. There is no Xbox LIVE here: sessions live in a static list of this
// process, so only sessions within one process connect, and Find finds none elsewhere.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net {
    public enum NetworkSessionType { PlayerMatch }

    public enum SendDataOptions { ReliableInOrder }

    // Eight optional values; Find matches the ones the search sets.
    public class NetworkSessionProperties : List<int?> {
        public NetworkSessionProperties() : base(new int?[8]) { }
    }

    public class NetworkGamer { }

    public class LocalNetworkGamer : NetworkGamer {
        internal AvailableNetworkSession shared;
        internal Queue<KeyValuePair<NetworkGamer, byte[]>> arriving = new Queue<KeyValuePair<NetworkGamer, byte[]>>();
        internal Queue<KeyValuePair<NetworkGamer, byte[]>> received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        public bool IsDataAvailable { get { return received.Count > 0; } }

        // To every other gamer in the session; they can read it after their session's next Update.
        public void SendData(PacketWriter data, SendDataOptions options) {
            byte[] packet = data.take();
            foreach (LocalNetworkGamer gamer in shared.members) {
                if (gamer != this) gamer.arriving.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, packet));
            }
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender) {
            KeyValuePair<NetworkGamer, byte[]> packet = received.Dequeue();
            sender = packet.Key;
            data.fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> {
        internal GamerCollection(IList<T> list) : base(list) { }
    }

    // A session as Find reports it; here it is the session itself, shared by its members.
    public class AvailableNetworkSession {
        internal List<LocalNetworkGamer> members = new List<LocalNetworkGamer>();
        internal NetworkSessionProperties properties;
        internal int max_gamers;
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession> {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
    }

    public class NetworkSession : System.IDisposable {
        private static List<AvailableNetworkSession> sessions = new List<AvailableNetworkSession>();

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }

        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties) {
            AvailableNetworkSession session = new AvailableNetworkSession { properties = sessionProperties, max_gamers = maxGamers };
            sessions.Add(session);
            return Join(session);
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                                             NetworkSessionProperties searchProperties) {
            return new AvailableNetworkSessionCollection(sessions.FindAll(session =>
                session.members.Count < session.max_gamers && matches(session.properties, searchProperties)));
        }

        private static bool matches(NetworkSessionProperties properties, NetworkSessionProperties search) {
            for (int i = 0; i < search.Count; i++) {
                if (search[i] != null && search[i] != properties[i]) return false;
            }
            return true;
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession) {
            LocalNetworkGamer gamer = new LocalNetworkGamer { shared = availableSession };
            availableSession.members.Add(gamer);
            return new NetworkSession { LocalGamers = new GamerCollection<LocalNetworkGamer>(new[] { gamer }) };
        }

        // Makes the packets sent to this session's gamers since the last Update readable.
        public void Update() {
            foreach (LocalNetworkGamer gamer in LocalGamers) {
                while (gamer.arriving.Count > 0) gamer.received.Enqueue(gamer.arriving.Dequeue());
            }
        }

        // Leaves the session; the last one out closes it.
        public void Dispose() {
            foreach (LocalNetworkGamer gamer in LocalGamers) {
                gamer.shared.members.Remove(gamer);
                if (gamer.shared.members.Count == 0) sessions.Remove(gamer.shared);
            }
        }
    }
}
