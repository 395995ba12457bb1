// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkGamer and LocalNetworkGamer: the gamers of
// a NetworkSession. A local gamer wraps the SignedInGamer it was added with and keeps an inbox of
// the packets sent to it.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isLocal)
        {
            Session = session;
            Id = id;
            Gamertag = gamertag;
            IsLocal = isLocal;
        }

        // The connection a remote gamer is reached through (null for local gamers).
        internal SystemLink m_link;
        internal bool m_isReady;

        // Unique within the session: the host gives every gamer its Id.
        public byte Id { get; private set; }
        public NetworkSession Session { get; private set; }
        public bool IsLocal { get; private set; }
        public bool IsHost { get { return Session.Host == this; } }

        // A change is sent to the other machines in the session.
        public bool IsReady
        {
            get { return m_isReady; }
            set
            {
                if (m_isReady == value) { return; }
                m_isReady = value;
                Session.ReadyChanged(this);
            }
        }
        // Zero for gamers on this machine.
        public TimeSpan RoundtripTime { get; internal set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<KeyValuePair<byte[], NetworkGamer>> m_inbox = new Queue<KeyValuePair<byte[], NetworkGamer>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedInGamer)
            : base(session, id, signedInGamer.Gamertag, true)
        {
            SignedInGamer = signedInGamer;
        }

        // The same object the gamer was added with (its Tag is the game's LocalPlayer).
        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable { get { return m_inbox.Count > 0; } }

        // Sends the writer's bytes to every other gamer in the session, then empties the writer.
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            SendData(data, options, null);
        }

        // Sends the writer's bytes to the recipient, then empties the writer. The packet arrives
        // on the session's next Update.
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            Session.Send(this, data.TakeBytes(), recipient);
        }

        // Loads the oldest packet into the reader (from its start) and returns its length.
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte[], NetworkGamer> packet = m_inbox.Dequeue();
            sender = packet.Value;
            data.Load(packet.Key);
            return packet.Key.Length;
        }

        internal void Deliver(byte[] data, NetworkGamer sender)
        {
            m_inbox.Enqueue(new KeyValuePair<byte[], NetworkGamer>(data, sender));
        }
    }
}
