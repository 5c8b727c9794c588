using System;
using System.Buffers.Binary;

namespace EvroVio.Net
{
    /// <summary>
    /// A packet to the host's network: MesgId, Srcid and SubCommand as little-endian int32, then the body.
    /// </summary>
    public class SPacket
    {
        public int MesgId;
        public int Srcid;
        public int SubCommand;
        public byte[] Body = Array.Empty<byte>();

        public byte[] PacketBytes
        {
            get
            {
                var bytes = new byte[12 + Body.Length];
                BinaryPrimitives.WriteInt32LittleEndian(bytes, MesgId);
                BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(4), Srcid);
                BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(8), SubCommand);
                Body.CopyTo(bytes, 12);
                return bytes;
            }
        }
    }

    /// <summary>A packet from the host, read from the layout SPacket writes.</summary>
    public class SReadPacket : SPacket
    {
        public SReadPacket(byte[] data)
        {
            MesgId = BinaryPrimitives.ReadInt32LittleEndian(data);
            Srcid = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(4));
            SubCommand = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(8));
            Body = data[12..];
        }
    }
}
