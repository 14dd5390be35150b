/*
 * Holds one message as two int headers plus a raw body. encode lays out type, command and body for
 * sending, and decode splits a received frame back into them. getMessage reads the body as an int,
 * a string or an ISerialize chosen by T, so sender and receiver must agree on the body form for
 * each command.
 */
using System;
using System.Buffers.Binary;

namespace org.ace
{
    // int32 type, int32 command, message bytes (kept raw, decoded by getMessage).
    public class SocketModel
    {
        public int type;
        public int command;
        byte[] msg;

        public SocketModel() { }

        // message: int, string (or null) or ISerialize
        public SocketModel(int type, int command, object message)
        {
            this.type = type;
            this.command = command;
            // An int body is 4 raw little-endian bytes, with no length prefix.
            if (message is int i) { msg = new byte[4]; BinaryPrimitives.WriteInt32LittleEndian(msg, i); }
            else if (message is ISerialize s) msg = s.encode();
            else if (message == null || message is string)
            {
                MiniEncode me = MiniEncode.BeginWrite();
                me.e((string)message);
                msg = me.EndWrite();
            }
            else throw new ArgumentException("unsupported message " + message.GetType());
        }

        public byte[] encode()
        {
            // Example: type 1, command 2 and an int body give 12 bytes: 01 00 00 00, 02 00 00 00,
            // then the body.
            byte[] b = new byte[8 + msg.Length];
            BinaryPrimitives.WriteInt32LittleEndian(b, type);
            BinaryPrimitives.WriteInt32LittleEndian(b.AsSpan(4), command);
            msg.CopyTo(b, 8);
            return b;
        }

        public void decode(byte[] data)
        {
            // A frame shorter than 8 bytes throws here, and in the receive loop that ends the
            // connection.
            type = BinaryPrimitives.ReadInt32LittleEndian(data);
            command = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(4));
            msg = data.AsSpan(8).ToArray();
        }

        public T getMessage<T>()
        {
            if (typeof(T) == typeof(int)) return (T)(object)BinaryPrimitives.ReadInt32LittleEndian(msg);
            if (typeof(T) == typeof(string))
            {
                string s = null;
                MiniEncode.BeginRead(msg).d(ref s);
                return (T)(object)s;
            }
            // T must implement ISerialize and have a parameterless constructor; otherwise the cast
            // or the creation throws.
            object o = Activator.CreateInstance<T>(); // boxed: struct decode sticks
            ((ISerialize)o).decode(msg);
            return (T)o;
        }
    }
}
