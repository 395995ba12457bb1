// Stand-in for XNA's Microsoft.Xna.Framework.Net session types: the session enums, the session
// properties, the sessions a search finds (with their quality of service) and the event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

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
        // Set by every change, so the host knows to send the slots again.
        internal bool m_changed = false;

        public int? this[int index]
        {
            get { return m_values[index]; }
            set { m_values[index] = value; m_changed = true; }
        }

        // True when every slot the search sets has the same value here.
        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; i < m_values.Length; i++)
            {
                if (search.m_values[i].HasValue && search.m_values[i] != m_values[i]) { return false; }
            }
            return true;
        }

        internal void Write(BinaryWriter writer)
        {
            foreach (int? value in m_values)
            {
                writer.Write(value.HasValue);
                writer.Write(value.GetValueOrDefault());
            }
        }

        internal void Read(BinaryReader reader)
        {
            for (int i = 0; i < m_values.Length; i++)
            {
                bool hasValue = reader.ReadBoolean();
                int value = reader.ReadInt32();
                m_values[i] = hasValue ? value : (int?)null;
            }
        }
    }

    // A session that a search found, with the local gamers that searched (they are the ones who join).
    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession() { }

        internal List<SignedInGamer> m_localGamers;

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
