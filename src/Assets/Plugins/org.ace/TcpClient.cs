/*
 * Connects one socket to a server at a time. Connect closes any old socket, opens a new one, calls
 * OnOpen, and starts a thread that passes each decoded frame to OnData. write frames a message and
 * sends it. Every path that ends a connection goes through close, whose compare-and-swap on socket
 * lets only the first close of the current socket call OnClose.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace org.ace
{
    // TCP client: synchronous Connect, background receive thread.
    public class TcpClient
    {
        ITcpClientLogic logic;
        Socket socket;
        readonly object sendLock = new object();

        public TcpClient(ITcpClientLogic logic) { this.logic = logic; }

        // false on failure (5 s timeout)
        public bool Connect(string ip, int port)
        {
            // An earlier live connection is closed first, so its OnClose runs before the new
            // attempt.
            Close();
            Socket s = null;
            try
            {
                IPAddress addr = IPAddress.Parse(ip);
                s = new Socket(addr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                s.NoDelay = true;
                s.SendTimeout = 5000;
                // On a failed parse, a refusal or the 5 s wait running out, the method returns
                // false and calls neither OnOpen nor OnClose.
                if (!s.ConnectAsync(addr, port).Wait(5000)) throw new TimeoutException();
            }
            catch
            {
                s?.Close();
                return false;
            }
            // socket is set before OnOpen, so writes made inside OnOpen are sent.
            socket = s;
            logic.OnOpen();
            // The thread closes only its own s. If a newer Connect has replaced socket, the
            // compare-and-swap fails and the new connection is left alone.
            new Thread(() => { UserToken.receive(s, logic.OnData); close(s); }) { IsBackground = true }.Start();
            return true;
        }

        // ignored when not connected
        public void write(int type, int command, object message)
        {
            Socket s = socket;
            if (s == null) return;
            byte[] frame = LengthCoding.encode(new SocketModel(type, command, message).encode());
            // The lock keeps frames from different threads from interleaving on the stream.
            try { lock (sendLock) s.Send(frame); }
            catch { close(s); }
        }

        public void Close() { close(socket); }

        // OnClose only for the first close of the current socket
        void close(Socket s)
        {
            // Only the caller that swaps s out of socket goes on. Later calls for the same or an
            // older socket return at once.
            if (s == null || Interlocked.CompareExchange(ref socket, null, s) != s) return;
            try { s.Shutdown(SocketShutdown.Both); } catch { } // FIN, not RST
            s.Close();
            logic.OnClose();
        }
    }
}
