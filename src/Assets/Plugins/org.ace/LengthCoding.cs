using System.Buffers.Binary;
using System.IO;

namespace org.ace
{
    // Framing: int32 LE payload length + payload.
    public static class LengthCoding
    {
        public static byte[] encode(byte[] data)
        {
            byte[] b = new byte[4 + data.Length];
            BinaryPrimitives.WriteInt32LittleEndian(b, data.Length);
            data.CopyTo(b, 4);
            return b;
        }

        // one whole payload (consumed), or null while incomplete
        public static byte[] decode(ByteArray ba)
        {
            if (ba.Length < 4) return null;
            int n = ba.peekInt();
            // Any length above 1 << 24 (16,777,216 bytes) or below zero throws. In the receive
            // loop this ends the connection.
            if (n < 0 || n > 1 << 24) throw new InvalidDataException("bad frame length " + n);
            // Example: a length of 10 with 12 bytes buffered needs 14, so it returns null and
            // consumes nothing.
            return ba.Length < 4 + n ? null : ba.read(4, n);
        }
    }
}
