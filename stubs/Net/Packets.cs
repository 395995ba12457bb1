// Stand-in for XNA's Microsoft.Xna.Framework.Net.PacketWriter and PacketReader: a BinaryWriter and
// a BinaryReader over a memory stream, with the Vector3 forms (three floats: X, Y, Z).
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        private readonly MemoryStream m_stream;

        public PacketWriter() : this(new MemoryStream()) { }

        private PacketWriter(MemoryStream stream) : base(stream)
        {
            m_stream = stream;
        }

        public int Length { get { return (int)m_stream.Length; } }

        public void Write(Vector3 value)
        {
            Write(value.X);
            Write(value.Y);
            Write(value.Z);
        }

        // Returns what was written and empties the writer, as sending does.
        internal byte[] TakeBytes()
        {
            byte[] bytes = m_stream.ToArray();
            m_stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        private readonly MemoryStream m_stream;

        public PacketReader() : this(new MemoryStream()) { }

        private PacketReader(MemoryStream stream) : base(stream)
        {
            m_stream = stream;
        }

        public int Length { get { return (int)m_stream.Length; } }

        public Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            return new Vector3(x, y, ReadSingle());
        }

        // Replaces the contents with a received packet, read from its start.
        internal void Load(byte[] packet)
        {
            m_stream.SetLength(0);
            m_stream.Write(packet, 0, packet.Length);
            m_stream.Position = 0;
        }
    }
}
