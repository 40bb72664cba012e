/*
 * Stand-in for XNA's Microsoft.Xna.Framework.Net (Xbox LIVE and system link sessions), which
 * MonoGame does not serve. Sessions live within this process: each NetworkSession object is one
 * console's view of a shared session, so two of them in one process are two consoles. Packets are
 * real bytes: PacketWriter and PacketReader are binary streams, and the bytes a gamer sends reach
 * the recipient when the sender's session is updated.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        SystemLink
    }

    public enum SendDataOptions
    {
        /// <summary>
        /// Only this option exists here, and SendData ignores its options argument, so every packet
        /// arrives once and in order; XNA's unreliable options may drop or reorder packets.
        /// </summary>
        ReliableInOrder
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        // Takes the bytes written so far and empties the writer, as sending does.
        internal byte[] TakeData()
        {
            MemoryStream stream = (MemoryStream)OutStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        internal void SetData(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    public class NetworkSessionProperties
    {
        int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        // True when every value set in search is the same here.
        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (search.values[i] != null && search.values[i] != values[i])
                    return false;
            }
            return true;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    public class NetworkGamer : Gamer
    {
        internal Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal NetworkGamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal List<KeyValuePair<NetworkGamer, byte[]>> outbox = new List<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(string gamertag)
            : base(gamertag)
        {
        }

        public bool IsDataAvailable
        {
            get { return inbox.Count > 0; }
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            outbox.Add(new KeyValuePair<NetworkGamer, byte[]>(recipient, data.TakeData()));
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            sender = packet.Key;
            data.SetData(packet.Value);
            return packet.Value.Length;
        }
    }

    // One session as all its consoles share it.
    class SharedSession
    {
        public NetworkSessionProperties Properties;
        public int MaxGamers;
        public List<NetworkGamer> Gamers = new List<NetworkGamer>();
    }

    public class AvailableNetworkSession
    {
        internal SharedSession shared;
        internal IEnumerable<SignedInGamer> localGamers;
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }
    }

    public class NetworkSession
    {
        static List<SharedSession> openSessions = new List<SharedSession>();

        SharedSession shared;
        List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();

        NetworkSession(SharedSession shared, IEnumerable<SignedInGamer> gamers)
        {
            this.shared = shared;
            foreach (SignedInGamer gamer in gamers)
            {
                LocalNetworkGamer local = new LocalNetworkGamer(gamer.Gamertag);
                localGamers.Add(local);
                shared.Gamers.Add(local);
            }
        }

        /// <summary>
        /// Create ignores sessionType and privateGamerSlots, so only maxGamers and the properties
        /// decide which sessions Find lists.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            SharedSession shared = new SharedSession();
            shared.Properties = sessionProperties;
            shared.MaxGamers = maxGamers;
            openSessions.Add(shared);
            return new NetworkSession(shared, localGamers);
        }

        // Lists the open sessions with room whose properties match the search.
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType,
            IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (SharedSession shared in openSessions)
            {
                if (shared.Gamers.Count < shared.MaxGamers && shared.Properties.Matches(searchProperties))
                {
                    AvailableNetworkSession available = new AvailableNetworkSession();
                    available.shared = shared;
                    available.localGamers = localGamers;
                    found.Add(available);
                }
            }
            return new AvailableNetworkSessionCollection(found);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            return new NetworkSession(availableSession.shared, availableSession.localGamers);
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return new GamerCollection<LocalNetworkGamer>(localGamers); }
        }

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get
            {
                return new GamerCollection<NetworkGamer>(shared.Gamers.FindAll(g => !localGamers.Contains(g as LocalNetworkGamer)));
            }
        }

        // Hands what the local gamers sent to recipients still in the session.
        public void Update()
        {
            foreach (LocalNetworkGamer local in localGamers)
            {
                foreach (KeyValuePair<NetworkGamer, byte[]> packet in local.outbox)
                {
                    // A null recipient is dropped here, since no gamer in the list equals null;
                    // XNA instead sends such a packet to every gamer in the session.
                    if (shared.Gamers.Contains(packet.Key))
                        packet.Key.inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(local, packet.Value));
                }
                local.outbox.Clear();
            }
        }

        // Leaves the session; the session closes when its last gamer has left.
        public void Dispose()
        {
            // The session stays open for the gamers still in it until the last one leaves. In XNA,
            // a session that does not allow host migration ends when its host leaves.
            foreach (LocalNetworkGamer local in localGamers)
                shared.Gamers.Remove(local);
            if (shared.Gamers.Count == 0)
                openSessions.Remove(shared);
        }
    }
}
