// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSession, which MonoGame does not have.
// The session runs in-process: the creating machine is the host and its first local gamer is the
// Host gamer. As in XNA, events and packets wait for Update(), which raises or delivers them in
// the order they happened. Remote gamers (System Link) are not available yet: searches find nothing.
using System;
using System.Collections.Generic;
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

        private NetworkSession(NetworkSessionType sessionType, int privateGamerSlots, NetworkSessionProperties sessionProperties, bool isHost)
        {
            SessionType = sessionType;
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
        // True on the machine that created the session.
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

        #endregion

        #region Creating, finding and joining

        // Makes this machine the host of a new session with the given local gamers.
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            NetworkSession session = new NetworkSession(sessionType, privateGamerSlots, sessionProperties, true);
            foreach (SignedInGamer gamer in localGamers)
            {
                session.AddLocalGamer(gamer);
            }
            return session;
        }

        // The search finishes at once and the callback runs before this returns.
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            // No other machine can be reached yet, so no session is found.
            FindAsyncResult result = new FindAsyncResult(asyncState, new List<AvailableNetworkSession>());
            if (callback != null) { callback(result); }
            return result;
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return new AvailableNetworkSessionCollection(((FindAsyncResult)result).m_sessions);
        }

        // Sessions are only ever found on other machines, which cannot be reached yet.
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new InvalidOperationException("The session can no longer be joined.");
        }

        // As in XNA when no invite has been accepted (there is no Xbox LIVE here).
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new InvalidOperationException("No invite has been accepted.");
        }

        #endregion

        #region Gamers

        // The gamer is in the session at once; GamerJoined is raised by the next Update.
        public void AddLocalGamer(SignedInGamer signedInGamer)
        {
            AddGamer(new LocalNetworkGamer(this, m_nextGamerId++, signedInGamer));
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

        // Lobby -> Playing now; GameStarted is raised by the next Update.
        public void StartGame()
        {
            SessionState = NetworkSessionState.Playing;
            m_pending.Add(() => { if (GameStarted != null) { GameStarted(this, new GameStartedEventArgs()); } });
        }

        // Playing -> Lobby now; GameEnded is raised by the next Update.
        public void EndGame()
        {
            SessionState = NetworkSessionState.Lobby;
            m_pending.Add(() => { if (GameEnded != null) { GameEnded(this, new GameEndedEventArgs()); } });
        }

        #endregion

        #region Update and packets

        // Raises the events and delivers the packets of everything that happened since the last
        // Update, in the order it happened. What the handlers cause waits for the next Update.
        public void Update()
        {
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
                }
            }
        }

        #endregion

        // Leaves the session: remote gamers are announced as gone and the session ends. Nothing is
        // raised after this.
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
        }

        // A session search that has already finished, holding what it found.
        private class FindAsyncResult : IAsyncResult
        {
            internal readonly List<AvailableNetworkSession> m_sessions;

            public FindAsyncResult(object asyncState, List<AvailableNetworkSession> sessions)
            {
                AsyncState = asyncState;
                m_sessions = sessions;
            }

            public object AsyncState { get; private set; }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return new System.Threading.ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
