// Stand-in for XNA's Microsoft.Xna.Framework.Net session types: the session enums, the session
// properties, the sessions a search finds (with their quality of service) and the event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch }

    public enum NetworkSessionState { Lobby, Playing, Ended }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = Reliable | InOrder }

    // Eight integer slots that the game defines; an unset slot is null. Searches match on them.
    public class NetworkSessionProperties
    {
        private readonly int?[] m_values = new int?[8];

        public int? this[int index]
        {
            get { return m_values[index]; }
            set { m_values[index] = value; }
        }
    }

    // A session that a search found.
    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession() { }

        public NetworkSessionProperties SessionProperties { get; internal set; }
        public string HostGamertag { get; internal set; }
        public int OpenPublicGamerSlots { get; internal set; }
        public QualityOfService QualityOfService { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        // The results hold nothing that needs releasing.
        public void Dispose() { }
    }

    // The measured connection to a found session's host.
    public class QualityOfService
    {
        internal QualityOfService() { }

        public TimeSpan AverageRoundtripTime { get; internal set; }
        public int BytesPerSecondUpstream { get; internal set; }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs { }

    public class GameEndedEventArgs : EventArgs { }

    public class NetworkSessionEndedEventArgs : EventArgs { }

    public class InviteAcceptedEventArgs : EventArgs { }
}
