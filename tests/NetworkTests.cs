/*
 * Network tests run the player against scripted peers: PadLink acts as a pad over TCP or
 * Bluetooth, GameServer serves the player in client mode, and the org.ace TcpServer and TcpClient
 * are tested directly. Peers report traffic through a Line event as text such as "recv
 * (type,command) …". Lines collects those into a queue, and Saw matches them by prefix. Assertions
 * on player state use Until polling the running scene. Pads and servers are closed in finally
 * blocks.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using org.ace;
using Pad;
using UnityEngine;
using Xunit;
using static PlayerScene;

public class NetworkTests
{
    const string Bg = "Function(Clone)/FunctionPanel/Background/";

    /// <summary>
    /// Only lines raised after subscription reach the queue, so callers subscribe before triggering
    /// the traffic they expect.
    /// </summary>
    static ConcurrentQueue<string> Lines(Printer p)
    {
        var q = new ConcurrentQueue<string>();
        p.Line += q.Enqueue;
        return q;
    }

    /// <summary>
    /// On failure, the message lists every line received so far.
    /// </summary>
    static void Saw(ConcurrentQueue<string> q, string line) =>
        Assert.True(Until(() => q.Any(l => l.StartsWith(line))), "never got: " + line + " in: " + string.Join(" | ", q));

    static PadLink TcpPad()
    {
        Assert.True(Until(() => TCPServerNetManager.self != null));
        return PadLink.ConnectTcp("127.0.0.1", 10102);
    }

    /// <summary>
    /// Opening counts as done only after the panel's loading icon is hidden.
    /// </summary>
    static void OpenPanel()
    {
        Do("key A");
        Assert.True(Until(() => Function.Instance && !Function.Instance.loadingRotateIcon.gameObject.activeSelf));
    }

    static NetWorkManager Net => NetWorkManager.Instance;
    static MenuManager Menu => MenuManager.Instance;

    [Fact]
    public void A_pad_over_tcp_gets_an_id_drives_the_player_and_hears_the_headset()
    {
        using var scene = new PlayerScene();
        scene.Loaded();
        // The wait-for-pad panel stays up until the first pad is given id 1.
        Assert.True(Menu.waitForPadConnectPanel.activeSelf);
        var pad = TcpPad();
        try
        {
            var lines = Lines(pad);
            Assert.True(Until(() => Net.tokenToId.Count == 1));
            Assert.Equal(1, Net.tokenToId.Values.Single());
            Assert.False(Menu.waitForPadConnectPanel.activeSelf);

            // Pausing sends (2,2) head off and resuming sends (1,1) head on. No (4,4) head
            // rotation is sent before a video plays.
            Do("pause true");
            Saw(lines, "recv (2,2) head off");
            Do("pause false");
            Saw(lines, "recv (1,1) head on");
            Assert.DoesNotContain(lines, l => l.Contains("(4,4)"));

            // The arguments are type 2, class 1, video 201 and seek 5000 ms. The headset must
            // switch its menu type and class to match and play from about 4.5 s.
            pad.Play(2, 1, 201, 5000);
            var avp = VCR_AVP.Instance.avp.Control;
            Assert.True(Until(() => VCR_AVP.Instance.CurrentVideoInfo?.videoId == 201));
            Assert.True(Until(() => avp.IsPlaying() && avp.GetCurrentTimeMs() >= 4500, 3));
            Assert.Equal(2, API.Instance.curState);
            Assert.Equal(2, Menu.curVideoTypeID);
            Assert.Equal(1, Menu.curVideoClassID);
            Saw(lines, "recv (4,4) head rotation");

            OpenPanel();
            Do("click " + Bg + "Play");
            // Pausing from the panel reports (6,6) with value 2.
            Saw(lines, "recv (6,6) 2 pause");

            // A desktop command for type 3 toggles the third type, loads the 301 list and leaves
            // the sphere hidden.
            pad.Desktop(3);
            Assert.True(Until(() => Menu.tyipeToggles[2].isOn && !Menu.inputMask.activeSelf && API.allVideoData.data[0].videoId == 301));
            Assert.True(Menu.menuPanel.activeInHierarchy);
            Assert.False(VCR_AVP.Instance.sphere.gameObject.activeSelf);

            Do("click MainCanvas/MenuPanel/VideoItemsRoot/CurVideoItemsRoot[1]/VideoItem (1)");
            // Type 3 has no classes, so the play report carries class -1.
            Saw(lines, "recv (3,3) play type=3 class=-1 id=301 seek=0");
            Assert.True(Until(() => API.Instance.curState == 2));
            OpenPanel();
            Do("click " + Bg + "BackToMenu");
            Saw(lines, "recv (5,5) back to menu");
        }
        finally { pad.Close(); }
    }

    [Fact]
    public void Pad_ids_go_up_to_the_maximum_and_reach_one_all_but_one_and_the_others_on_leaving()
    {
        // With players limited to two, the third pad connects but gets no id, so the count stays
        // at two.
        using var scene = new PlayerScene(options: o => o.players = 2);
        var pads = new PadLink[3];
        try
        {
            for (int i = 0; i < 3; i++)
            {
                pads[i] = TcpPad();
                Assert.True(Until(() => Net.tokenToId.Count == System.Math.Min(i + 1, 2)));
            }
            Run(0.3f);
            Assert.Equal(new[] { 1, 2 }, Net.tokenToId.Values.OrderBy(v => v));
            var lines = pads.Select(Lines).ToArray();

            // SendTo reaches only id 1. BrocastAndSendSingle with id 1 reaches every id except 1.
            // The pad without an id hears neither.
            TCPServerNetManager.self.SendTo(1, new SocketModel(6, 6, 1));
            TCPServerNetManager.self.BrocastAndSendSingle(1, new SocketModel(6, 6, 2));
            Saw(lines[0], "recv (6,6) 1 play");
            Saw(lines[1], "recv (6,6) 2 pause");
            pads[0].Close();
            // When pad 1 leaves, the remaining pad is told (1,0) offline id=1.
            Saw(lines[1], "recv (1,0) offline id=1");
            Run(0.3f);
            Assert.DoesNotContain(lines[0], l => l.Contains("pause"));
            Assert.DoesNotContain(lines[1], l => l.Contains("play"));
            Assert.DoesNotContain(lines[2], l => l.StartsWith("recv"));
        }
        finally { foreach (var p in pads) p?.Close(); }
    }

    [Fact]
    public void A_pad_over_bluetooth_shows_its_state_drives_the_player_and_hears_the_headset()
    {
        // The Bluetooth pad listens before the scene exists, because the headset connects to it
        // while starting.
        var pad = PadLink.ListenBluetooth(BluetoothPort);
        try
        {
            var lines = Lines(pad);
            using var scene = new PlayerScene(options: o => o.bluetooth = true);
            var bt = BlueToothManager.Instance;
            Assert.True(Until(() => bt.blueToothStateText.text == "连接成功"));
            Assert.Equal("Pad (127.0.0.1:" + BluetoothPort + ")", bt.blueToothDeviceText.text);
            Assert.True(bt.successImage.activeSelf);
            Assert.False(bt.failImage.activeSelf || bt.retryButton.gameObject.activeSelf || bt.reSetButton.gameObject.activeSelf);
            Assert.False(Menu.overAndEnterMainPanelButton.interactable);
            // The enter button becomes usable only after the Wi-Fi state report of 1.
            Do("send WIFIStateManage ReadState 1");
            Assert.True(Menu.overAndEnterMainPanelButton.interactable);

            scene.Loaded();
            pad.Play(1, 1, 104, 3000);
            Assert.True(Until(() => VCR_AVP.Instance.CurrentVideoInfo?.videoId == 104 && API.Instance.curState == 2));
            Saw(lines, "recv (4,4) head rotation");
            // After playing 104 from 3000 ms, the pad must also hear a (3,3) play report for id
            // 105 with seek 0.
            Saw(lines, "recv (3,3) play type=1 class=1 id=105 seek=0");
            Do("pause true");
            Saw(lines, "recv (2,2) head off");
            Do("pause false");
            Saw(lines, "recv (1,1) head on");
            Assert.True(Until(() => VCR_AVP.Instance.avp.Control.IsPlaying()));
            OpenPanel();
            Do("click " + Bg + "Play");
            Saw(lines, "recv (6,6) 2 pause");
            Do("click " + Bg + "BackToMenu");
            Saw(lines, "recv (5,5) back to menu");

            pad.Close();
            // Losing the pad resets the state text, clears the device name, shows the fail, retry
            // and reset controls and disables the enter button again.
            Assert.True(Until(() => bt.blueToothStateText.text == "尚未配对"));
            Assert.Equal("", bt.blueToothDeviceText.text);
            Assert.True(bt.failImage.activeSelf && bt.retryButton.gameObject.activeSelf && bt.reSetButton.gameObject.activeSelf);
            Assert.False(bt.successImage.activeSelf);
            Assert.False(Menu.overAndEnterMainPanelButton.interactable);
        }
        finally { pad.Close(); }
    }

    [Fact]
    public void The_client_connects_retrying_and_records_the_players_the_server_relays()
    {
        using var scene = new PlayerScene(options: o => { o.client = true; o.server = "127.0.0.1"; });
        // The server starts only after three seconds, so the client must keep retrying. It then
        // registers with (2,-1) and announces player 1 "zz".
        Run(3);
        var server = GameServer.Start(10102);
        var other = new org.ace.TcpClient(new Peer());
        try
        {
            var lines = Lines(server);
            Saw(lines, "recv from 1 (2,-1) id=0");
            Saw(lines, "recv from 1 (3,2) player id=1 name=zz");
            Assert.True(Until(() => Net.playersInfo.ContainsKey(1)));
            Assert.True(other.Connect("127.0.0.1", 10102));
            // A second peer's player info is relayed to the client, and its disconnect removes
            // that entry, leaving only player 1.
            other.write(3, 2, new PlayerInfoData(2, "pad"));
            Assert.True(Until(() => Net.playersInfo.ContainsKey(2)));
            Assert.Equal("pad", Net.playersInfo[2].playerName);
            other.Close();
            Assert.True(Until(() => !Net.playersInfo.ContainsKey(2)));
            Assert.Equal(new[] { 1 }, Net.playersInfo.Keys);
        }
        finally { other.Close(); server.Stop(); }
    }

    [Fact]
    public void The_group_id_goes_out_every_two_seconds_until_the_players_are_all_in()
    {
        // The UDP socket is bound before the scene starts so it catches the first group-id
        // datagram, "4242", and the second one about two seconds later.
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 10101));
        using var scene = new PlayerScene();
        var at = new System.Collections.Generic.List<double>();
        var clock = Stopwatch.StartNew();
        for (int i = 0; i < 2; i++)
        {
            Assert.True(Until(() => udp.Available > 0, 5));
            var from = new IPEndPoint(IPAddress.Any, 0);
            Assert.Equal("4242", Encoding.UTF8.GetString(udp.Receive(ref from)));
            at.Add(clock.Elapsed.TotalSeconds);
        }
        Assert.InRange(at[1] - at[0], 1.5, 2.5);
        var pad = TcpPad();
        try
        {
            Assert.True(Until(() => Net.tokenToId.Count == 1));
            Run(0.2f);
            var any = new IPEndPoint(IPAddress.Any, 0);
            while (udp.Available > 0) udp.Receive(ref any);
            Run(2.5f);
            Assert.Equal(0, udp.Available);
        }
        finally { pad.Close(); }
    }

    [Fact]
    public void Networked_objects_sync_change_state_and_die_on_the_server_and_apply_data_on_a_client()
    {
        using (var scene = new PlayerScene())
        {
            // -2 is a networked effect already in the scene. A joining pad receives its transform,
            // and the number after "(+" must be between 15 and 45.
            var fx = Net.dynamicBase[-2];
            fx.transform.position = new Vector3(1, 2, 3);
            var pad = TcpPad();
            try
            {
                var lines = Lines(pad);
                Saw(lines, "recv (3,4) transform id=-2 (1 2 3) (0 0 0) (+");
                var folded = lines.First(l => l.Contains("(+"));
                Assert.InRange(int.Parse(folded.Split("(+")[1].Split(' ')[0]), 15, 45);

                // Changing state sets the animator's "State" integer and broadcasts (3,9) to the
                // pad.
                fx.ChangeState((State)2);
                Assert.Equal(2, fx.animator.integers["State"]);
                Saw(lines, "recv (3,9) state net id=-2 value=2 name=State");

                var go = new GameObject("Fx");
                go.SetActive(false);
                var fresh = go.AddComponent<EffectObj>();
                fresh.aliveTime = 0.5f;
                // The next dynamic id after -2 is -3. The 0.5 s lifetime ends with a (3,10)
                // destroy, deactivation and removal from dynamicBase, while the other effect
                // stays.
                fresh.netId = Net.GetDynamicID();
                Assert.Equal(-3, fresh.netId);
                Net.dynamicBase.Add(fresh.netId, fresh);
                go.SetActive(true);
                Saw(lines, "recv (3,10) destroy net id=-3");
                Assert.False(go.activeSelf);
                Assert.False(Net.dynamicBase.ContainsKey(-3));
                Assert.True(fx.gameObject.activeSelf);
            }
            finally { pad.Close(); }
        }

        // In client mode, enabling clientSync sends the transform to the server, and
        // clientRequestDestroySelf asks the server to destroy the object.
        var server = GameServer.Start(10102);
        try
        {
            var lines = Lines(server);
            using var scene = new PlayerScene(options: o => { o.client = true; o.server = "127.0.0.1"; });
            var fx = Net.dynamicBase[-2];
            Saw(lines, "recv from 1 (2,-1)");
            fx.transform.position = new Vector3(4, 5, 6);
            fx.clientSync = true;
            Saw(lines, "recv from 1 (3,4) transform id=-2 (4 5 6)");

            var td = new TransformData { id = -2, pos = new SimpleVector3Data(7, 8, 9), rot = new SimpleVector3Data(0, 90, 0) };
            // Received transform and state data are applied only when their id matches: -2 updates
            // the object, -9 is ignored.
            fx.ClientRec(td);
            Assert.Equal(new Vector3(7, 8, 9), fx.transform.position);
            Assert.Equal(90, fx.transform.eulerAngles.y, 3);
            fx.StateRec(new TwoIntStringData(-2, 3, "State"));
            Assert.Equal(3, (int)fx.state);
            Assert.Equal(3, fx.animator.integers["State"]);
            fx.StateRec(new TwoIntStringData(-9, 4, "State"));
            Assert.Equal(3, (int)fx.state);
            fx.clientRequestDestroySelf();
            Saw(lines, "recv from 1 (3,10) destroy net id=-2");
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void OrgAce_models_round_trip_in_frames_split_and_joined_and_over_tcp()
    {
        // Covers an int, a string, a null message and each data type used on the wire.
        var sent = new[]
        {
            new SocketModel(1, 2, 42), new SocketModel(3, 4, "澳門 hi"), new SocketModel(5, 6, null),
            new SocketModel(3, 3, new DoubleIntDoubleLongData(2, 1, 201, 1L << 40)),
            new SocketModel(4, 4, new SimpleVector4Data(0.5f, -1, 2, 3)),
            new SocketModel(3, 4, new TransformData { id = -2, pos = new SimpleVector3Data(1, 2, 3), rot = new SimpleVector3Data(4, 5, 6) }),
            new SocketModel(3, 9, new TwoIntStringData(-2, 7, "State")),
            new SocketModel(3, 2, new PlayerInfoData(9, null)),
        };
        // Frames every model and concatenates them, then feeds the stream five bytes at a time.
        // Decode returns null until a whole frame is buffered, so nothing decodes from the first
        // five bytes and the cache ends empty.
        var stream = sent.SelectMany(m => LengthCoding.encode(m.encode())).ToArray();
        var cache = new ByteArray(null);
        var got = new System.Collections.Generic.List<SocketModel>();
        for (int i = 0; i < stream.Length; i += 5)
        {
            cache.write(stream, i, System.Math.Min(5, stream.Length - i));
            // Drains every complete frame now in the cache before more bytes arrive.
            for (byte[] f; (f = LengthCoding.decode(cache)) != null;)
            {
                var m = new SocketModel();
                m.decode(f);
                got.Add(m);
            }
            if (i == 0) Assert.Empty(got);
        }
        Assert.Equal(0, cache.Length);
        Assert.Equal(sent.Select(m => (m.type, m.command)), got.Select(m => (m.type, m.command)));
        Assert.Equal(42, got[0].getMessage<int>());
        Assert.Equal("澳門 hi", got[1].getMessage<string>());
        Assert.Null(got[2].getMessage<string>());
        var d = got[3].getMessage<DoubleIntDoubleLongData>();
        Assert.Equal((2, 1, 201, 1L << 40), (d.oneInt, d.twoInt, d.oneLong, d.twoLong));
        var v = got[4].getMessage<SimpleVector4Data>();
        Assert.Equal((0.5f, -1f, 2f, 3f), (v.x, v.y, v.z, v.w));
        var t = got[5].getMessage<TransformData>();
        Assert.Equal((-2, 1f, 3f, 4f, 6f), (t.id, t.pos.x, t.pos.z, t.rot.x, t.rot.z));
        var s = got[6].getMessage<TwoIntStringData>();
        Assert.Equal((-2, 7, "State"), (s.oneInt, s.twoInt, s.oneString));
        var p = got[7].getMessage<PlayerInfoData>();
        Assert.Equal((9, (string)null), (p.id, p.playerName));

        var server = new TcpServer(4) { center = new Peer() };
        var sp = (Peer)server.center;
        var cp = new Peer();
        var client = new org.ace.TcpClient(cp);
        server.Start(10102);
        try
        {
            Assert.True(client.Connect("127.0.0.1", 10102));
            client.write(3, 2, new PlayerInfoData(1, "zz"));
            Assert.True(SpinWait.SpinUntil(() => sp.Data.Count == 1, 5000));
            Assert.Equal("zz", sp.Data.Single().getMessage<PlayerInfoData>().playerName);
            sp.Token.write(new SocketModel(2, -1, 7));
            Assert.True(SpinWait.SpinUntil(() => cp.Data.Count == 1, 5000));
            Assert.Equal(7, cp.Data.Single().getMessage<int>());
            client.Close();
            // A second Close must not produce a second close callback on either side, so each
            // counts exactly one.
            client.Close();
            Assert.True(SpinWait.SpinUntil(() => sp.Closed == 1, 5000));
            Thread.Sleep(200);
            Assert.Equal((1, 1), (cp.Closed, sp.Closed));
        }
        finally { client.Close(); server.Close(); }
    }

    /// <summary>
    /// Serves as both server and client logic. It queues every received model and counts closes
    /// with Interlocked, so the count stays exact if callbacks come from different threads.
    /// </summary>
    class Peer : ITcpServerLogic, ITcpClientLogic
    {
        public readonly ConcurrentQueue<SocketModel> Data = new ConcurrentQueue<SocketModel>();
        public UserToken Token;
        public int Closed;
        public void OnConnect(UserToken token) => Token = token;
        public void OnData(UserToken token, SocketModel data) => Data.Enqueue(data);
        public void OnClose(UserToken token, string error) => Interlocked.Increment(ref Closed);
        public void OnOpen() { }
        public void OnData(SocketModel data) => Data.Enqueue(data);
        public void OnClose() => Interlocked.Increment(ref Closed);
    }
}
