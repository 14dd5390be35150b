/*
 * Packs fields into bytes and unpacks them. An instance is either a writer (BeginWrite, then e
 * calls, then EndWrite) or a reader (BeginRead, then d, dia and dfa calls, then EndRead), and only
 * the half it was created for works. A reader must call its methods with the same types in the
 * same order the writer used, because nothing marks field types in the stream.
 */
using System.IO;
using System.Text;

namespace org.ace
{
    // Little-endian int/long/float, bool as 1 byte; strings, arrays and nested
    // ISerialize as int32 length (-1 = null) + data. d() reads in e() order.
    public class MiniEncode
    {
        BinaryWriter w;
        BinaryReader r;

        public static MiniEncode BeginWrite() { return new MiniEncode { w = new BinaryWriter(new MemoryStream()) }; }

        public void e(int v) { w.Write(v); }
        public void e(long v) { w.Write(v); }
        public void e(float v) { w.Write(v); }
        public void e(bool v) { w.Write(v); }
        /// <summary>
        /// A null string is written as the count -1, and "" as count 0 with no bytes. For example,
        /// "ab" becomes 02 00 00 00 61 62.
        /// </summary>
        public void e(string v) { eb(v == null ? null : Encoding.UTF8.GetBytes(v)); }
        /// <summary>
        /// A nested object is stored as a length-prefixed blob of its own encode output. d&lt;T&gt;
        /// hands that blob alone to T.decode.
        /// </summary>
        public void e(ISerialize v) { eb(v == null ? null : v.encode()); }
        public void e(int[] v) { w.Write(v == null ? -1 : v.Length); if (v != null) foreach (int x in v) w.Write(x); }
        public void e(float[] v) { w.Write(v == null ? -1 : v.Length); if (v != null) foreach (float x in v) w.Write(x); }
        void eb(byte[] b) { w.Write(b == null ? -1 : b.Length); if (b != null) w.Write(b); }

        /// <summary>
        /// Returns every byte written so far, copied out of the memory stream.
        /// </summary>
        public byte[] EndWrite() { w.Flush(); return ((MemoryStream)w.BaseStream).ToArray(); }

        public static MiniEncode BeginRead(byte[] data) { return new MiniEncode { r = new BinaryReader(new MemoryStream(data)) }; }

        public void d(ref int v) { v = r.ReadInt32(); }
        public void d(ref long v) { v = r.ReadInt64(); }
        public void d(ref float v) { v = r.ReadSingle(); }
        public void d(ref bool v) { v = r.ReadBoolean(); }
        public void d(ref string v) { byte[] b = db(); v = b == null ? null : Encoding.UTF8.GetString(b); }

        /// <summary>
        /// The count -1 gives default(T), which is null for a class.
        /// </summary>
        public T d<T>() where T : ISerialize, new()
        {
            byte[] b = db();
            if (b == null) return default(T);
            T v = new T();
            v.decode(b);
            return v;
        }

        public int[] dia()
        {
            // len checks that count × 4 bytes remain before allocating, so a corrupt count fails
            // early. Example: 8 bytes left and a count of 3 gives 3 > 8 / 4 = 2, so it throws
            // EndOfStreamException.
            int n = len(4);
            int[] a = n < 0 ? null : new int[n];
            for (int i = 0; i < n; i++) a[i] = r.ReadInt32();
            return a;
        }

        public float[] dfa()
        {
            int n = len(4);
            float[] a = n < 0 ? null : new float[n];
            for (int i = 0; i < n; i++) a[i] = r.ReadSingle();
            return a;
        }

        byte[] db() { int n = len(1); return n < 0 ? null : r.ReadBytes(n); }

        // count, -1 = null; must fit in the remaining bytes
        int len(int size)
        {
            int n = r.ReadInt32();
            // The division rounds down. The count -1 always passes, because the remaining length
            // is never negative.
            if (n > (r.BaseStream.Length - r.BaseStream.Position) / size) throw new EndOfStreamException();
            return n;
        }

        public void EndRead() { r.Dispose(); }
    }
}
