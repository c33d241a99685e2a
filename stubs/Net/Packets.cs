// A plain stand-in for XNA's PacketWriter and PacketReader (Microsoft.Xna.Framework.Net), written from
// their callers in this game: a BinaryWriter / BinaryReader over a memory stream holding one packet.
using System.IO;

namespace Microsoft.Xna.Framework.Net {
    public class PacketWriter : BinaryWriter {
        public PacketWriter() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        // The packet written so far; the writer starts empty again, as after XNA's SendData.
        internal byte[] take() {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] packet = stream.ToArray();
            stream.SetLength(0);
            return packet;
        }
    }

    public class PacketReader : BinaryReader {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position { get { return (int)BaseStream.Position; } }

        internal void fill(byte[] packet) {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(packet, 0, packet.Length);
            stream.Position = 0;
        }
    }
}
