// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSession, which MonoGame does not have.
// The creating machine is the host and its first local gamer is the Host gamer. As in XNA, events
// and packets wait for Update(), which raises or delivers them in the order they happened.
// Local and Player Match sessions stay in this process (no Xbox LIVE here: a Player Match search
// finds nothing). A System Link session also reaches other copies of the game on this machine
// through SystemLink.cs (address and port setting there): the host answers searches with the
// session's description, gives joining gamers their Ids and passes on to every machine what
// changes (gamers joining and leaving, ready flags, game start and end, properties, packets).
// What other machines send is taken in at the start of Update, before any event is raised.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        // The game never accepts invites here: there is no Xbox LIVE.
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        private readonly List<NetworkGamer> m_allGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> m_localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> m_remoteGamers = new List<NetworkGamer>();
        // Events to raise and packets to deliver on the next Update, oldest first.
        private List<Action> m_pending = new List<Action>();
        private byte m_nextGamerId = 0;
        private bool m_disposed = false;
        private int m_maxGamers;

        // System Link: the host's connections (one per other machine, or per search that asked), or
        // a client's one connection to the host.
        private readonly List<SystemLink> m_links = new List<SystemLink>();
        private TcpListener m_listener = null;
        // A client's gamers that have asked the host to join, oldest first.
        private readonly Queue<SignedInGamer> m_joining = new Queue<SignedInGamer>();

        // What a frame between two machines carries: its first byte.
        private enum FrameKind : byte { Session, Properties, Join, Joined, Left, Ready, Started, Ended, Data }

        private NetworkSession(NetworkSessionType sessionType, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, bool isHost)
        {
            SessionType = sessionType;
            m_maxGamers = maxGamers;
            PrivateGamerSlots = privateGamerSlots;
            SessionProperties = sessionProperties;
            IsHost = isHost;
            SessionState = NetworkSessionState.Lobby;
            AllGamers = new GamerCollection<NetworkGamer>(m_allGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(m_localGamers);
            RemoteGamers = new GamerCollection<NetworkGamer>(m_remoteGamers);
        }

        #region Properties

        public NetworkSessionType SessionType { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public int PrivateGamerSlots { get; set; }
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        // True on the machine that created the session (or took over from a host that left).
        public bool IsHost { get; private set; }
        public NetworkGamer Host { get; private set; }

        // Live views over the session's lists, in join order.
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }

        public bool IsEveryoneReady
        {
            get { return m_allGamers.TrueForAll(g => g.IsReady); }
        }

        private int OpenPublicGamerSlots
        {
            get { return Math.Max(0, m_maxGamers - PrivateGamerSlots - m_allGamers.Count); }
        }

        #endregion

        #region Creating, finding and joining

        // Makes this machine the host of a new session with the given local gamers. A System Link
        // host listens for other copies of the game.
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            NetworkSession session = new NetworkSession(sessionType, maxGamers, privateGamerSlots, sessionProperties, true);
            foreach (SignedInGamer gamer in localGamers)
            {
                session.AddLocalGamer(gamer);
            }
            if (sessionType == NetworkSessionType.SystemLink) { session.Listen(); }
            return session;
        }

        // The search runs on a worker thread; the result is complete when IsCompleted is true.
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            Task<List<AvailableNetworkSession>> search = Task.Factory.StartNew(state => Find(sessionType, gamers, searchProperties), asyncState);
            if (callback != null) { search.ContinueWith(t => callback(t)); }
            return search;
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return new AvailableNetworkSessionCollection(((Task<List<AvailableNetworkSession>>)result).Result);
        }

        // Asks the System Link host at the setting's address for its session (it answers every
        // connection with a Session frame). Nothing answers a Player Match search: no Xbox LIVE.
        private static List<AvailableNetworkSession> Find(NetworkSessionType sessionType, List<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> sessions = new List<AvailableNetworkSession>();
            if (sessionType != NetworkSessionType.SystemLink) { return sessions; }
            try
            {
                Stopwatch roundtrip = Stopwatch.StartNew();
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(SystemLink.EndPoint);
                    client.ReceiveTimeout = 2000;
                    BinaryReader reader = new BinaryReader(client.GetStream());
                    // The frame's length and kind (Session), then what a search needs of it.
                    reader.ReadInt32();
                    reader.ReadByte();
                    AvailableNetworkSession session = new AvailableNetworkSession();
                    session.HostGamertag = reader.ReadString();
                    session.OpenPublicGamerSlots = reader.ReadByte();
                    session.SessionProperties = new NetworkSessionProperties();
                    session.SessionProperties.Read(reader);
                    session.QualityOfService = new QualityOfService();
                    session.QualityOfService.AverageRoundtripTime = roundtrip.Elapsed;
                    session.m_localGamers = localGamers;
                    if (session.SessionProperties.Matches(searchProperties)) { sessions.Add(session); }
                }
            }
            catch (Exception)
            {
                // No copy of the game hosts a session there.
            }
            return sessions;
        }

        // Connects to the found session's host, which gives the searching gamers their Ids, and
        // returns once they are in. Throws when the host has no open slot for them or has gone.
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            NetworkSession session = new NetworkSession(NetworkSessionType.SystemLink, 0, 0, new NetworkSessionProperties(), false);
            SystemLink link = SystemLink.Connect();
            session.m_links.Add(link);
            foreach (SignedInGamer gamer in availableSession.m_localGamers)
            {
                session.AddLocalGamer(gamer);
            }
            while (session.m_joining.Count > 0)
            {
                byte[] frame;
                if (link.TryReceive(out frame)) { session.Apply(link, frame); }
                else if (link.IsClosed)
                {
                    session.Dispose();
                    throw new InvalidOperationException("The session is full or has ended.");
                }
                else { Thread.Sleep(1); }
            }
            return session;
        }

        // As in XNA when no invite has been accepted (there is no Xbox LIVE here).
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new InvalidOperationException("No invite has been accepted.");
        }

        #endregion

        #region Gamers

        // On the host the gamer is in the session at once; GamerJoined is raised by the next Update.
        // A client asks the host, and the gamer is in when the host's answer arrives.
        public void AddLocalGamer(SignedInGamer signedInGamer)
        {
            if (IsHost)
            {
                AddGamer(new LocalNetworkGamer(this, m_nextGamerId++, signedInGamer));
            }
            else
            {
                m_joining.Enqueue(signedInGamer);
                Broadcast(Frame(FrameKind.Join, w => w.Write(signedInGamer.Gamertag)), null);
            }
        }

        // Adds a local or remote gamer to the session's lists and announces it on the next
        // Update. The first gamer of the session is its host.
        internal void AddGamer(NetworkGamer gamer)
        {
            if (Host == null) { Host = gamer; }
            m_allGamers.Add(gamer);
            if (gamer.IsLocal) { m_localGamers.Add((LocalNetworkGamer)gamer); }
            else { m_remoteGamers.Add(gamer); }
            m_pending.Add(() => { if (GamerJoined != null) { GamerJoined(this, new GamerJoinedEventArgs(gamer)); } });
        }

        // Takes a remote gamer out of the lists; GamerLeft is raised by the next Update.
        private void RemoveGamer(NetworkGamer gamer)
        {
            m_allGamers.Remove(gamer);
            m_remoteGamers.Remove(gamer);
            m_pending.Add(() => { if (GamerLeft != null) { GamerLeft(this, new GamerLeftEventArgs(gamer)); } });
            if (IsHost) { Broadcast(Frame(FrameKind.Left, w => w.Write(gamer.Id)), null); }
        }

        internal void ReadyChanged(NetworkGamer gamer)
        {
            Broadcast(Frame(FrameKind.Ready, w => { w.Write(gamer.Id); w.Write(gamer.IsReady); }), null);
        }

        // The host clears every gamer's ready flag, for example when a game ends.
        public void ResetReady()
        {
            foreach (NetworkGamer gamer in m_allGamers)
            {
                gamer.IsReady = false;
            }
        }

        #endregion

        #region Game state

        // Lobby -> Playing now; GameStarted is raised by the next Update (on the other machines,
        // by the Update that takes in the host's word).
        public void StartGame()
        {
            SessionState = NetworkSessionState.Playing;
            m_pending.Add(() => { if (GameStarted != null) { GameStarted(this, new GameStartedEventArgs()); } });
            if (IsHost) { Broadcast(Frame(FrameKind.Started, w => { }), null); }
        }

        // Playing -> Lobby now; GameEnded is raised by the next Update.
        public void EndGame()
        {
            SessionState = NetworkSessionState.Lobby;
            m_pending.Add(() => { if (GameEnded != null) { GameEnded(this, new GameEndedEventArgs()); } });
            if (IsHost) { Broadcast(Frame(FrameKind.Ended, w => { }), null); }
        }

        #endregion

        #region Update and packets

        // Raises the events and delivers the packets of everything that happened since the last
        // Update, in the order it happened. What the handlers cause waits for the next Update.
        public void Update()
        {
            if (m_disposed) { return; }
            Receive();
            List<Action> pending = m_pending;
            m_pending = new List<Action>();
            foreach (Action action in pending)
            {
                if (m_disposed) { return; }
                action();
            }
        }

        // Queues the bytes for the recipient, or for every other gamer when recipient is null; they
        // reach the recipients' inboxes on the next Update.
        internal void Send(LocalNetworkGamer sender, byte[] data, NetworkGamer recipient)
        {
            foreach (NetworkGamer gamer in m_allGamers)
            {
                if (recipient == null ? gamer != sender : gamer == recipient)
                {
                    LocalNetworkGamer localGamer = gamer as LocalNetworkGamer;
                    if (localGamer != null)
                    {
                        m_pending.Add(() => localGamer.Deliver(data, sender));
                    }
                    else
                    {
                        gamer.m_link.Send(Frame(FrameKind.Data, w => { w.Write(sender.Id); w.Write(gamer.Id); w.Write(data); }));
                    }
                }
            }
        }

        #endregion

        #region System Link

        // Listens at the setting's address for searches and joins from other copies of the game.
        private void Listen()
        {
            m_listener = new TcpListener(SystemLink.EndPoint);
            // The port can be used again at once after a session on it has ended.
            m_listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_listener.Start();
        }

        // Takes in what the other machines sent, in order: a new connection gets the session's
        // description, changed properties go out, and a connection that has closed takes its
        // gamers with it.
        private void Receive()
        {
            while (m_listener != null && m_listener.Pending())
            {
                SystemLink link = new SystemLink(m_listener.AcceptTcpClient());
                m_links.Add(link);
                link.Send(Frame(FrameKind.Session, w =>
                {
                    w.Write(Host.Gamertag);
                    w.Write((byte)OpenPublicGamerSlots);
                    SessionProperties.Write(w);
                    w.Write((byte)SessionState);
                    w.Write((byte)m_maxGamers);
                    w.Write((byte)PrivateGamerSlots);
                    w.Write(AllowHostMigration);
                }));
            }
            if (IsHost && SessionProperties.m_changed)
            {
                SessionProperties.m_changed = false;
                Broadcast(Frame(FrameKind.Properties, w => SessionProperties.Write(w)), null);
            }
            foreach (SystemLink link in m_links.ToArray())
            {
                byte[] frame;
                while (link.TryReceive(out frame)) { Apply(link, frame); }
                if (link.IsClosed) { Drop(link); }
            }
        }

        // Acts on one frame from another machine. Events it causes wait in m_pending.
        private void Apply(SystemLink link, byte[] frame)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(frame));
            NetworkGamer gamer;
            switch ((FrameKind)reader.ReadByte())
            {
                case FrameKind.Session:
                    reader.ReadString();
                    reader.ReadByte();
                    SessionProperties.Read(reader);
                    SessionState = (NetworkSessionState)reader.ReadByte();
                    m_maxGamers = reader.ReadByte();
                    PrivateGamerSlots = reader.ReadByte();
                    AllowHostMigration = reader.ReadBoolean();
                    break;
                case FrameKind.Properties:
                    SessionProperties.Read(reader);
                    break;
                case FrameKind.Join:
                    // Host: a gamer of the link's machine asks to join; with no open slot the
                    // link is closed. A machine's first gamer is first told who is there.
                    if (OpenPublicGamerSlots <= 0) { link.Close(); break; }
                    if (!m_remoteGamers.Exists(g => g.m_link == link))
                    {
                        foreach (NetworkGamer other in m_allGamers) { link.Send(JoinedFrame(other, false)); }
                    }
                    gamer = new NetworkGamer(this, m_nextGamerId++, reader.ReadString(), false);
                    gamer.m_link = link;
                    AddGamer(gamer);
                    foreach (SystemLink other in m_links) { other.Send(JoinedFrame(gamer, other == link)); }
                    break;
                case FrameKind.Joined:
                    // Client: a gamer of the session; this machine's own come back in the order
                    // they asked.
                    byte id = reader.ReadByte();
                    bool isReady = reader.ReadBoolean();
                    string gamertag = reader.ReadString();
                    if (reader.ReadBoolean()) { gamer = new LocalNetworkGamer(this, id, m_joining.Dequeue()); }
                    else { gamer = new NetworkGamer(this, id, gamertag, false); gamer.m_link = link; }
                    gamer.m_isReady = isReady;
                    // Should this machine become the host, its new Ids follow the host's.
                    if (id >= m_nextGamerId) { m_nextGamerId = (byte)(id + 1); }
                    AddGamer(gamer);
                    break;
                case FrameKind.Left:
                    RemoveGamer(FindGamer(reader.ReadByte()));
                    break;
                case FrameKind.Ready:
                    FindGamer(reader.ReadByte()).m_isReady = reader.ReadBoolean();
                    if (IsHost) { Broadcast(frame, link); }
                    break;
                case FrameKind.Started:
                    StartGame();
                    break;
                case FrameKind.Ended:
                    EndGame();
                    break;
                case FrameKind.Data:
                    // For a gamer of this machine, or (host) for one of another machine.
                    NetworkGamer sender = FindGamer(reader.ReadByte());
                    gamer = FindGamer(reader.ReadByte());
                    byte[] data = reader.ReadBytes(frame.Length - 3);
                    LocalNetworkGamer localGamer = gamer as LocalNetworkGamer;
                    if (localGamer != null) { m_pending.Add(() => localGamer.Deliver(data, sender)); }
                    else { gamer.m_link.Send(frame); }
                    break;
            }
        }

        // A connection has closed: its gamers leave. A client whose host has gone becomes the host
        // when host migration is allowed (and listens in turn); otherwise its session ends.
        private void Drop(SystemLink link)
        {
            m_links.Remove(link);
            foreach (NetworkGamer gamer in m_remoteGamers.FindAll(g => g.m_link == link))
            {
                RemoveGamer(gamer);
            }
            if (IsHost) { return; }
            if (AllowHostMigration)
            {
                IsHost = true;
                Host = m_localGamers[0];
                Listen();
            }
            else
            {
                SessionState = NetworkSessionState.Ended;
                m_pending.Add(() => { if (SessionEnded != null) { SessionEnded(this, new NetworkSessionEndedEventArgs()); } });
            }
        }

        private NetworkGamer FindGamer(byte id)
        {
            return m_allGamers.Find(g => g.Id == id);
        }

        private void Broadcast(byte[] frame, SystemLink except)
        {
            foreach (SystemLink link in m_links)
            {
                if (link != except) { link.Send(frame); }
            }
        }

        private static byte[] JoinedFrame(NetworkGamer gamer, bool isRecipientsOwn)
        {
            return Frame(FrameKind.Joined, w => { w.Write(gamer.Id); w.Write(gamer.IsReady); w.Write(gamer.Gamertag); w.Write(isRecipientsOwn); });
        }

        private static byte[] Frame(FrameKind kind, Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)kind);
            write(writer);
            return stream.ToArray();
        }

        #endregion

        // Leaves the session: remote gamers are announced as gone and the session ends; the other
        // machines see the connection close. Nothing is raised after this.
        public void Dispose()
        {
            if (m_disposed) { return; }
            SessionState = NetworkSessionState.Ended;
            foreach (NetworkGamer gamer in m_remoteGamers)
            {
                if (GamerLeft != null) { GamerLeft(this, new GamerLeftEventArgs(gamer)); }
            }
            m_disposed = true;
            m_pending.Clear();
            if (m_listener != null) { m_listener.Stop(); }
            foreach (SystemLink link in m_links)
            {
                link.Close();
            }
        }
    }
}
