/*
 * Wraps one accepted socket. write frames and sends messages under a lock, and start runs a thread
 * that reads frames and passes each to the server's OnData. close runs once no matter which path
 * calls it first: a failed send, the end of receiving, a failed OnConnect or server Close. It
 * removes the token, shuts the socket down, calls OnClose, and then closes the socket. receive is
 * the read loop shared with TcpClient.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace org.ace
{
    // One connection accepted by TcpServer.
    public class UserToken
    {
        public Socket connectSocket;
        TcpServer server;
        readonly object sendLock = new object();
        int closed;

        internal UserToken(TcpServer server, Socket s)
        {
            this.server = server;
            connectSocket = s;
            s.NoDelay = true;
            s.SendTimeout = 5000; // don't hang on a stuck peer
        }

        public void write(SocketModel model) { write(model.encode()); }

        // a failed send closes the connection
        public void write(byte[] encodedModel)
        {
            byte[] frame = LengthCoding.encode(encodedModel);
            // The lock keeps frames from threads writing at the same time whole.
            try { lock (sendLock) connectSocket.Send(frame); }
            catch (Exception e) { close(why(e)); }
        }

        internal void start()
        {
            // When receiving ends for any reason, its reason string becomes the close reason.
            new Thread(() => close(receive(connectSocket, m => server.center.OnData(this, m)))) { IsBackground = true }.Start();
        }

        // once; OnClose still sees an open connectSocket
        internal void close(string reason)
        {
            // Exchange lets the first caller through and makes every later call return.
            if (Interlocked.Exchange(ref closed, 1) == 1) return;
            server.remove(this);
            try { connectSocket.Shutdown(SocketShutdown.Both); } catch { } // FIN, not RST
            // The finally closes the socket even when OnClose throws.
            try { server.center.OnClose(this, reason); }
            finally { connectSocket.Close(); }
        }

        // shared with TcpClient; returns why it ended
        internal static string receive(Socket s, Action<SocketModel> onData)
        {
            // The cache starts empty and grows on the first write.
            ByteArray cache = new ByteArray(null);
            byte[] buf = new byte[8192];
            try
            {
                int n;
                // Receive returns 0 when the peer has shut down its side, which ends the loop with
                // "remote closed".
                while ((n = s.Receive(buf)) > 0)
                {
                    cache.write(buf, 0, n);
                    // One Receive can hold several frames or part of one. This loop hands on every
                    // complete frame, and the rest waits in cache for more bytes.
                    for (byte[] f; (f = LengthCoding.decode(cache)) != null; )
                    {
                        SocketModel m = new SocketModel();
                        m.decode(f);
                        onData(m);
                    }
                }
                return "remote closed";
            }
            catch (Exception e) { return why(e); }
        }

        /// <summary>
        /// Socket errors give their error code name, for example ConnectionReset, and other
        /// exceptions give their message.
        /// </summary>
        static string why(Exception e) { return e is SocketException se ? se.SocketErrorCode.ToString() : e.Message; }
    }
}
