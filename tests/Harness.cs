// Test helpers: the player's scene (player/Scene.cs) on the content server stand-in, run frame by frame in real time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using ContentServer;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One scene per test: settings files in a fresh data folder pointing at the content server stand-in.</summary>
public sealed class PlayerScene : IDisposable
{
    /// <summary>
    /// One server per format, kept for the whole run; tests never run in parallel, so the
    /// dictionary is not locked.
    /// </summary>
    static readonly Dictionary<string, int> ports = new Dictionary<string, int>();
    public const int BluetoothPort = 10113;
    /// <summary>
    /// A fresh folder per scene, so no test sees another's cache or settings.
    /// </summary>
    public readonly string Data = Path.Combine(Path.GetTempPath(), "vr-test-" + Guid.NewGuid().ToString("N"));
    public readonly string Url;

    /// <summary>The content server of that format (page, z or vr), started once for the whole run.</summary>
    public static string ServerUrl(string format)
    {
        if (!ports.TryGetValue(format, out int port))
        {
            // Ports go in order of first use: the first format asked gets 18190, the next 18191.
            port = 18190 + ports.Count;
            CatalogServer.Start(port, format);
            ports[format] = port;
        }
        return "http://127.0.0.1:" + port + "/";
    }

    public PlayerScene(string format = "page", Action<PlayerOptions> options = null, string pageParameter = "1")
    {
        // Statics outlive scenes, so they are cleared before building as well as in Dispose.
        ResetStatics();
        Url = ServerUrl(format);
        Directory.CreateDirectory(Data);
        // pageParameter goes in unchecked, so a test can ask for a page past the end or one that
        // is not a number.
        File.WriteAllText(Path.Combine(Data, "domain.txt"), Url + "\npageNum=" + pageParameter + "\npageSize=100\n");
        File.WriteAllText(Path.Combine(Data, "ClassificationDomain.txt"), Url + "\n");
        File.WriteAllText(Path.Combine(Data, "resDomain.txt"), Url + "store-api/sys/cloud/default\n");
        File.WriteAllText(Path.Combine(Data, "GroupID.txt"), "4242\n");
        var o = new PlayerOptions { data = Data, res = Url + "res/", btPort = BluetoothPort };
        // Options run after the defaults, so a test can replace res, btPort or set skyworth.
        options?.Invoke(o);
        Scene.Build(o);
    }

    /// <summary>Runs frames until the menu shows its first page.</summary>
    public PlayerScene Loaded()
    {
        // The page tip stays empty until the first page is shown.
        Assert.True(Until(() => MenuManager.Instance.pageTipText.text != ""), "the menu never loaded");
        return this;
    }

    /// <summary>
    /// Gives false on timeout rather than throwing; callers that need the condition assert it.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 10) => Host.RunUntil(condition, seconds);
    public static void Run(float seconds) => Host.RunFor(seconds);
    public static GameObject Find(string path) => Commands.Find(path);
    /// <summary>A typed player command, as a user gives it.</summary>
    public static void Do(string command) => Commands.Run(command);
    public static T Get<T>(string path) => Find(path).GetComponent<T>();
    /// <summary>What the action writes to standard output (Debug.Log and logged exceptions).</summary>
    public static string Log(Action action)
    {
        var log = new StringWriter();
        var stdout = Console.Out;
        // Swapping Console.Out works only because tests never run in parallel; finally restores it
        // even when the action throws.
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(stdout); }
        return log.ToString();
    }
    /// <summary>The visible menu page's item i (0-based).</summary>
    public static VideoItem Item(int i) => MenuManager.Instance.curVideoItemsGroups[1].videoItems[i];

    static void ResetStatics()
    {
        API.allVideoData = null;
        API.result = null;
        TCPServerNetManager.self = null;
        TCPClientNetManager.self = null;
        Function.selectedid = 0;
        // Each list is swapped and then popped until empty, so no message queued by an earlier
        // scene is handled in this one.
        TCPServerNetLogic.messageList.Swap();
        while (!TCPServerNetLogic.messageList.Empty()) TCPServerNetLogic.messageList.Pop();
        TCPClientNetLogic.messageList.Swap();
        while (!TCPClientNetLogic.messageList.Empty()) TCPClientNetLogic.messageList.Pop();
    }

    public void Dispose()
    {
        // Quit comes before Reset so components get their quit handling while the scene still
        // exists.
        Host.ApplicationQuit();
        var udp = UDPNetManager.Instance;
        // The client sits in a private field, hence reflection; a destroyed manager tests false
        // and a missing client is skipped.
        if (udp) (typeof(UDPNetManager).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(udp) as UdpClient)?.Close();
        Host.Reset();
        ResetStatics();
        // A folder still in use is left behind rather than failing the test.
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
