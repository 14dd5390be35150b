// Stand-in for the pad (the tablet app that controls the headset) and for the multiplayer game server: PadLink, GameServer.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using org.ace;
using static System.FormattableString;

namespace Pad;

// Printed lines; payloads decoded as the headset's code reads them.
public class Printer
{
    readonly List<string> lines = new();
    readonly Dictionary<string, (long at, int n)> fold = new();
    Action<string> line;

    // subscribing replays the lines so far
    public event Action<string> Line { add { lock (lines) { lines.ForEach(value); line += value; } } remove { lock (lines) line -= value; } }
    protected void Say(string s) { lock (lines) { lines.Add(s); line?.Invoke(s); } }

    // (4,4) head rotation, (3,4) transform: a line a second per sender
    protected void Recv(string from, SocketModel m)
    {
        string s = "recv " + from + Describe(m), k = from + m.type;
        if (m.command == 4 && m.type is 3 or 4)
            lock (fold)
            {
                var f = fold.GetValueOrDefault(k);
                if (Environment.TickCount64 - f.at < 1000) { fold[k] = (f.at, f.n + 1); return; }
                fold[k] = (Environment.TickCount64, 0);
                if (f.n > 0) s += $" (+{f.n} folded)";
            }
        Say(s);
    }

    public static string Describe(SocketModel m)
    {
        try
        {
            return $"({m.type},{m.command}) " + ((m.type, m.command) switch
            {
                (1, 1) => "head on",
                (2, 2) => "head off",
                (3, 3) => m.getMessage<DoubleIntDoubleLongData>() is var d ? $"play type={d.oneInt} class={d.twoInt} id={d.oneLong} seek={d.twoLong}" : "",
                (4, 4) => m.getMessage<SimpleVector4Data>() is var v ? Invariant($"head rotation {v.x} {v.y} {v.z} {v.w}") : "",
                (5, 5) => "back to menu",
                (6, 6) => m.getMessage<int>() switch { 1 => "1 play", 2 => "2 pause", int i => i + " ?" },
                (1, 0) => "offline id=" + m.getMessage<int>(),
                (3, 4) => m.getMessage<TransformData>() is var t ? $"transform id={t.id}{V(t.pos)}{V(t.rot)}" : "",
                (3, 9) => m.getMessage<TwoIntStringData>() is var s ? $"state net id={s.oneInt} value={s.twoInt} name={s.oneString}" : "",
                (3, 10) => "destroy net id=" + m.getMessage<int>(),
                (2, -1) => "id=" + m.getMessage<int>(),
                (3, 2) => m.getMessage<PlayerInfoData>() is var p ? $"player id={p.id} name={p.playerName}" : "",
                _ => "raw " + Convert.ToHexString(m.encode()[8..])
            });
        }
        catch { return $"({m.type},{m.command}) undecodable"; }
    }

    static string V(SimpleVector3Data v) => Invariant($" ({v.x} {v.y} {v.z})");
}

// The pad: TCP client of the headset, or far end of the Bluetooth stand-in.
public class PadLink : Printer, ITcpClientLogic
{
    org.ace.TcpClient client;
    TcpListener listener;
    Socket bt;
    bool up;

    public static PadLink ConnectTcp(string host, int port)
    {
        PadLink p = new();
        p.client = new(p);
        return p.client.Connect(host, port) ? p : throw new Exception($"cannot connect to {host}:{port}");
    }

    public static PadLink ListenBluetooth(int port = 10110)
    {
        PadLink p = new() { listener = new(IPAddress.Loopback, port) };
        p.listener.Start();
        p.Say("bluetooth: waiting on 127.0.0.1:" + port);
        new Thread(p.Serve) { IsBackground = true }.Start();
        return p;
    }

    void ITcpClientLogic.OnOpen() { up = true; Say("connected to headset"); }
    void ITcpClientLogic.OnData(SocketModel m) => Recv("", m);
    void ITcpClientLogic.OnClose() { up = false; Say("disconnected from headset"); }

    // one headset at a time
    void Serve()
    {
        for (Socket s; ; )
        {
            try { bt = s = listener.AcceptSocket(); } catch { return; }
            Say("bluetooth: headset connected");
            try
            {
                ByteArray cache = new(null);
                byte[] buf = new byte[8192];
                while (s.Receive(buf) is int n and > 0)
                    for (cache.write(buf, 0, n); LengthCoding.decode(cache) is byte[] f; )
                    { SocketModel m = new(); m.decode(f); Recv("", m); }
            }
            catch { }
            lock (this) { bt = null; s.Close(); }
            Say("bluetooth: headset disconnected");
        }
    }

    // (3,3) as TCPServerNetMessageUtil reads it; false if no headset
    public bool Play(int type, int cls, int id, long seekMs)
    {
        var d = new DoubleIntDoubleLongData(type, cls, id, seekMs);
        SocketModel m = new(3, 3, d);
        bool ok = up;
        if (client != null) client.write(3, 3, d);
        else lock (this) try { bt.Send(LengthCoding.encode(m.encode())); ok = true; } catch { }
        Say((ok ? "sent " : "not sent (no headset) ") + Describe(m));
        return ok;
    }

    public bool Desktop(int type, int cls = -1) => Play(type, cls, -1, 0);

    public void Close() { client?.Close(); listener?.Stop(); bt?.Close(); }
}

// Game server for the headset in CLIENT mode; ids 1,2,3... per connection.
public class GameServer : Printer, ITcpServerLogic
{
    TcpServer server;
    int last;
    readonly Dictionary<UserToken, int> ids = new();

    public static GameServer Start(int port)
    {
        GameServer g = new();
        g.server = new(55) { center = g };
        g.server.Start(port);
        g.Say("game server on port " + port);
        return g;
    }

    public void Stop() { lock (ids) ids.Clear(); server.Close(); Say("game server: stopped"); }

    List<UserToken> All() { lock (ids) return new(ids.Keys); }
    int Id(UserToken t) { lock (ids) return ids.GetValueOrDefault(t); }
    void Send(UserToken t, SocketModel m) { Say($"sent to {Id(t)} {Describe(m)}"); t.write(m); }

    void ITcpServerLogic.OnConnect(UserToken t) { lock (ids) ids[t] = ++last; Say($"client {Id(t)} connected"); }

    // (2,-1) gets (2,-1,id); (3,2) PlayerInfoData goes to all, sender too
    void ITcpServerLogic.OnData(UserToken t, SocketModel m)
    {
        Recv($"from {Id(t)} ", m);
        if (m.type == 2 && m.command == -1) Send(t, new(2, -1, Id(t)));
        if (m.type == 3 && m.command == 2) All().ForEach(u => Send(u, m));
    }

    // the others get (1,0,id), TCPClientNetMessageUtil's OFFLINE
    void ITcpServerLogic.OnClose(UserToken t, string why)
    {
        int id = Id(t);
        lock (ids) if (!ids.Remove(t)) return;
        Say($"client {id} disconnected ({why})");
        All().ForEach(u => Send(u, new(1, 0, id)));
    }
}
