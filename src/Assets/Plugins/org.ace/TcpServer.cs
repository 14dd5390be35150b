/*
 * Accepts TCP connections and wraps each in a UserToken that is tracked in tokens. Start binds and
 * listens, then runs accept on a background thread. Each accepted socket gets OnConnect and then
 * its own receive thread. Close stops the listener and closes every tracked token; each token
 * removes itself from tokens through remove.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace org.ace
{
    // TCP server: an accept thread plus a receive thread per connection.
    public class TcpServer
    {
        public ITcpServerLogic center;
        int max;
        Socket listener;
        readonly List<UserToken> tokens = new List<UserToken>();

        public TcpServer(int maxConnections) { max = maxConnections; }

        public void init()
        {
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // ReuseAddress lets Start bind a port again soon after it was closed.
            listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        }

        public void Start(int port)
        {
            // Close sets listener to null, so a later Start builds a new socket.
            if (listener == null) init();
            Socket l = listener;
            l.Bind(new IPEndPoint(IPAddress.Any, port));
            // max is both the listen backlog and the limit on tracked connections.
            l.Listen(max);
            new Thread(() => accept(l)) { IsBackground = true }.Start();
        }

        void accept(Socket l)
        {
            while (true)
            {
                Socket s;
                try { s = l.Accept(); }
                catch { return; } // listener closed
                UserToken t = new UserToken(this, s);
                lock (tokens)
                {
                    // The check runs under the same lock Close takes, so a socket accepted during
                    // or after Close is dropped. Example: with max 2 and two tokens tracked, a
                    // third socket is closed without OnConnect.
                    if (l != listener || tokens.Count >= max) { s.Close(); continue; } // stopped or full
                    tokens.Add(t);
                }
                // OnConnect runs before the receive thread starts, so OnData never comes before
                // it. If either call throws, the token closes and OnClose gets the message.
                try { center.OnConnect(t); t.start(); }
                catch (System.Exception e) { t.close(e.Message); }
            }
        }

        internal void remove(UserToken t) { lock (tokens) tokens.Remove(t); }

        public void Close()
        {
            List<UserToken> all;
            lock (tokens)
            {
                listener?.Close();
                listener = null;
                // The copy is needed because each close calls remove, which changes tokens. The
                // closes run outside the lock.
                all = new List<UserToken>(tokens);
            }
            foreach (UserToken t in all) t.close("server closed");
        }
    }
}
