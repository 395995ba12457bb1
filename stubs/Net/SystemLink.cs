// Stand-in for the console's System Link network: one TCP connection between two copies of the game
// on this machine (loopback). The copy that hosts a SystemLink session listens on one address and
// port; searches and joins connect there.
// Setting: the environment variable PONG_SYSTEMLINK = "address:port", default "127.0.0.1:3074"
// (this machine). One copy at a time can host on a given port.
// Every message is a frame: its length (int), then its bytes. A thread per connection reads the
// frames into a queue that NetworkSession.Update empties on the game's thread.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Microsoft.Xna.Framework.Net
{
    internal sealed class SystemLink
    {
        private readonly TcpClient m_client;
        private readonly BinaryWriter m_writer;
        private readonly ConcurrentQueue<byte[]> m_frames = new ConcurrentQueue<byte[]>();
        private volatile bool m_closed = false;

        internal SystemLink(TcpClient client)
        {
            m_client = client;
            m_client.NoDelay = true;
            m_writer = new BinaryWriter(client.GetStream());
            Thread reader = new Thread(Read);
            reader.IsBackground = true;
            reader.Start();
        }

        // Where the host listens, read from the setting each time it is used.
        internal static IPEndPoint EndPoint
        {
            get { return IPEndPoint.Parse(Environment.GetEnvironmentVariable("PONG_SYSTEMLINK") ?? "127.0.0.1:3074"); }
        }

        internal static SystemLink Connect()
        {
            TcpClient client = new TcpClient();
            client.Connect(EndPoint);
            return new SystemLink(client);
        }

        // True once the other side has gone and every frame it sent has been taken.
        internal bool IsClosed { get { return m_closed && m_frames.IsEmpty; } }

        internal bool TryReceive(out byte[] frame)
        {
            return m_frames.TryDequeue(out frame);
        }

        internal void Send(byte[] frame)
        {
            try
            {
                m_writer.Write(frame.Length);
                m_writer.Write(frame);
                m_writer.Flush();
            }
            catch (Exception)
            {
                // The other side has gone: the reader sees it and the session drops this link.
            }
        }

        internal void Close()
        {
            m_client.Close();
        }

        private void Read()
        {
            try
            {
                BinaryReader reader = new BinaryReader(m_client.GetStream());
                while (true)
                {
                    m_frames.Enqueue(reader.ReadBytes(reader.ReadInt32()));
                }
            }
            catch (Exception)
            {
                // End of stream or closed socket: the connection is over.
            }
            m_closed = true;
        }
    }
}
