/*
 * Holds received bytes that are not yet consumed, in buf from pos up to end. The receive loop
 * appends with write. LengthCoding then checks the first four bytes with peekInt and takes whole
 * frames with read, which moves pos past them.
 */
using System;
using System.Buffers.Binary;

namespace org.ace
{
    // Received bytes not yet consumed; write() appends.
    public class ByteArray
    {
        byte[] buf;
        int pos, end;

        public ByteArray(byte[] data) { buf = data ?? new byte[0]; end = buf.Length; }

        public int Length { get { return end - pos; } }

        /// <summary>
        /// Does not consume anything. The caller must first make sure Length is at least 4.
        /// </summary>
        public int peekInt() { return BinaryPrimitives.ReadInt32LittleEndian(buf.AsSpan(pos, 4)); }

        public byte[] read(int skip, int n)
        {
            byte[] r = buf.AsSpan(pos + skip, n).ToArray();
            pos += skip + n;
            return r;
        }

        public void write(byte[] data, int offset, int count)
        {
            int left = Length;
            if (end + count > buf.Length) // compact or grow
            {
                // Compacts in place when the unread bytes plus the new ones fit, and grows only
                // when they do not. Example: capacity 8192, pos 8000, end 8192, count 100 gives
                // left 192, and 292 fits, so the 192 bytes move to the front. A first write into
                // the empty buffer allocates exactly count bytes.
                byte[] nb = left + count > buf.Length ? new byte[Math.Max(buf.Length * 2, left + count)] : buf;
                Buffer.BlockCopy(buf, pos, nb, 0, left);
                buf = nb;
                pos = 0;
                end = left;
            }
            Buffer.BlockCopy(data, offset, buf, end, count);
            end += count;
        }
    }
}
