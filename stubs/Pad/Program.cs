// Stand-in for the pad (the tablet app that controls the headset) and for the multiplayer game server: the command line.
using System;
using Pad;

const string usage = "usage: pad tcp HOST PORT | bluetooth [PORT] | server PORT\nstdin: play TYPE CLASS ID SEEKMS | desktop TYPE | quit";
Printer p;
try
{
    int port = args.Length > 1 ? int.Parse(args[^1]) : 10110;
    p = args switch
    {
        ["tcp", var host, _] => PadLink.ConnectTcp(host, port),
        ["bluetooth"] or ["bluetooth", _] => PadLink.ListenBluetooth(port),
        ["server", _] => GameServer.Start(port),
        _ => throw new FormatException()
    };
}
catch (Exception e) { Console.Error.WriteLine(e is FormatException ? usage : "pad: " + e.Message); return 2; }
p.Line += Console.WriteLine;
var link = p as PadLink;

for (string cmd; (cmd = Console.ReadLine()?.Trim()) != "quit"; )
{
    if (cmd == null) System.Threading.Thread.Sleep(-1); // stdin closed: run until killed
    string[] w = cmd.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        long[] n = Array.ConvertAll(w[1..], long.Parse);
        if (w[0] == "play" && n.Length == 4) link.Play((int)n[0], (int)n[1], (int)n[2], n[3]);
        else if (w[0] == "desktop" && n.Length == 1) link.Desktop((int)n[0]);
        else throw new FormatException();
    }
    catch { if (w.Length > 0) Console.WriteLine(usage); }
}
link?.Close();
(p as GameServer)?.Stop();
return 0;
