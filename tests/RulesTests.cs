using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static PlayerScene;

public class RulesTests
{
    static string UnityData(PlayerScene s, string file) => Path.Combine(s.Data, "UnityData", file);
    /// <summary>
    /// Lists the cached cover images named c*.png, sorted by plain string order; with three-digit
    /// numbers such as c101 to c111, that order matches numeric order.
    /// </summary>
    static string[] Covers(PlayerScene s) => Directory.GetFiles(UnityData(s, ""), "c*.png").Select(Path.GetFileName).OrderBy(n => n).ToArray();
    /// <summary>
    /// Builds the expected cover names for an inclusive range, for example 103..111 gives nine
    /// names, c103.png through c111.png.
    /// </summary>
    static string[] Covers(int from, int to) => Enumerable.Range(from, to - from + 1).Select(i => "c" + i + ".png").ToArray();
    static bool Playing() => Until(() => VCR_AVP.Instance.avp.Control.IsPlaying());
    static T Add<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

    // Objects without a scene: the host is reset before and after.
    sealed class Objects : IDisposable
    {
        public Objects() => Host.Reset();
        public void Dispose() => Host.Reset();
    }

    [Fact]
    public void Audio_clip_and_separate_track_mute_the_video_and_follow_its_time()
    {
        using var scene = new PlayerScene().Loaded();
        Item(2).button.onClick.Invoke();
        Assert.True(Playing());
        var avp = VCR_AVP.Instance.avp;
        var audio = AudioManager.Instance;
        var source = audio.audioSource;
        // Ten-second mono clip at 44100 Hz, long enough that a start time of 3 s lies inside it.
        var clip = AudioClip.Create("track", 44100 * 10, 1, 44100, false);
        source.time = 3;
        audio.Play(clip, false);
        Assert.True(Until(() => source.isPlaying && source.clip == clip));
        // Playing with false keeps the time set before the call (3 s), and the video is muted
        // while the clip plays.
        Assert.True(source.time >= 3 && avp.Control.IsMuted());
        audio.Play(clip, true);
        Run(0.1f);
        // Playing with true restarts the clip, so after 0.1 s its time lies between 0 and 1 rather
        // than continuing from 3.
        Assert.InRange(source.time, 0, 1);
        audio.PlayLocalSource();
        float stopped = source.time;
        Run(0.2f);
        Assert.False(avp.Control.IsMuted());
        // Switching back to the local source unmutes the video and freezes the clip's time at the
        // value read just before.
        Assert.Equal(stopped, source.time);

        Assert.True(Until(() => avp.Control.GetCurrentTimeMs() > 2000));
        var track = VCR_AVP.Instance.avpAudio;
        VCR_AVP.Instance.LoadAudio(scene.Url + "res/v8.mp4");
        Assert.True(Until(() => track.Control.IsPlaying() && avp.Control.IsPlaying()));
        Assert.Equal(scene.Url + "res/v8.mp4", track.m_VideoPath);
        Assert.True(avp.Control.IsMuted() && track.Control.GetCurrentTimeMs() > 1000);
        // The separate audio track must stay within one second of the video's playback time.
        Assert.InRange(avp.Control.GetCurrentTimeMs() - track.Control.GetCurrentTimeMs(), -1000, 1000);
        // An empty path drops the separate track: the video's own sound returns and the track is
        // muted.
        VCR_AVP.Instance.LoadAudio("");
        Assert.False(avp.Control.IsMuted());
        Assert.True(track.Control.IsMuted());
    }

    [Fact]
    public void Self_move_turn_scale_follow_and_became_invisible_over_frames()
    {
        using var objects = new Objects();
        Host.Frame();
        float start = Time.time;
        var move = Add<SelfMove>();
        move.isStart = move.positive = true;
        move.moveSpeed = 2;
        var turn = Add<SelfRotate>();
        turn.curRotateDirection = SelfRotate.RotateDirection.y;
        turn.rotateSpeed = 90;
        var scale = Add<SelfScale>();
        (scale.minScale, scale.maxScale, scale.speedMultiple) = (1, 3, 4);
        scale.enlarge = scale.autoPlay = scale.isLoop = true;
        var follow = Add<SelfSyncOther>();
        follow.target = new GameObject("target").transform;
        follow.target.position = new Vector3(1, 2, 3);
        follow.target.rotation = Quaternion.Euler(0, 30, 0);
        follow.syncType = SelfSyncOther.SyncType.posAndrot;
        var gone = Add<BecameInvisible>().gameObject;
        gone.SendMessage("OnBecameInvisible");

        Assert.True(Until(() => scale.transform.localScale.x == 3, 2));
        Assert.True(Until(() => scale.transform.localScale.x == 1, 2));
        // Time spent waiting for the scale to go 1 to 3 and back, used to predict how far the
        // other components moved.
        float elapsed = Time.time - start;
        // With moveSpeed 2, x should equal 2 times elapsed; for example 1.5 s gives 3, checked to
        // two decimals.
        Assert.Equal(2 * elapsed, move.transform.position.x, 2);
        // Rotation at 90 degrees per second runs toward lower angles, so it reads as 360 minus 90
        // times elapsed once Euler angles wrap into 0..360, compared after rounding to whole
        // degrees.
        Assert.Equal(360 - 90 * elapsed, turn.transform.eulerAngles.y, 0);
        Assert.True(follow.transform.position == follow.target.position);
        Assert.Equal(30, follow.transform.eulerAngles.y, 2);
        // Unity's overloaded bool on a destroyed object is false, so this checks OnBecameInvisible
        // destroyed it.
        Assert.False(gone);
    }

    [Fact]
    public void Status_text_progress_tip_and_preview_hover_follow_the_player()
    {
        using var scene = new PlayerScene().Loaded();
        Item(2).button.onClick.Invoke();
        var status = Get<Text>("AVProPlayer/Status");
        // Status text reports the player's IsPlaying and IsBuffering flags; "stall" must switch
        // the buffering part to True.
        Assert.True(Until(() => status.text == "isPlaying : True; IsBuffering: False", 3));
        Do("stall");
        Assert.True(Until(() => status.text == "isPlaying : True; IsBuffering: True", 2));
        Do("unstall");

        Do("key A");
        Run(0.1f);
        const string panel = "Function(Clone)/FunctionPanel/", progress = panel + "Background/Progress";
        var tip = Get<Image>(progress + "/ProgressTip");
        // The progress tip starts fully transparent and fades to alpha 1 on pointer enter and back
        // to 0 on exit.
        Assert.Equal(0, tip.color.a);
        Do("pointer enter " + progress);
        Assert.True(Until(() => tip.color.a == 1, 2));
        Do("pointer exit " + progress);
        Assert.True(Until(() => tip.color.a == 0, 2));

        Do("click " + panel + "Background/Menu");
        string preview = panel + "Menu/PreviewsRoot/Previews(Clone)/Preview (2)";
        var element = Find(preview).transform;
        Do("pointer enter " + preview);
        // Hovering a preview enlarges it to about 1.1. Leaving it shrinks it back to about 1 and
        // clears the hover title text.
        Assert.True(Until(() => element.localScale.x > 1.099f, 2));
        Do("pointer exit " + preview);
        Assert.True(Until(() => element.localScale.x < 1.001f, 2));
        Assert.Equal("", Function.Instance.curHoverPreviewTitle.text);
    }

    [Fact]
    public void Android_finish_calls_and_files_folders()
    {
        using var objects = new Objects();
        var data = Path.Combine(Path.GetTempPath(), "vr-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = data;
        Add<Unity2Android>();
        // Each Android-facing message is expected to log the matching activity's unityFinish call
        // without throwing.
        var log = Log(() => { Do("send Unity2Android ScreenActivity"); Do("send Unity2Android GlSurfaceActivity"); });
        Assert.Contains("ScreenActivity.unityFinish", log);
        Assert.Contains("GlSurfaceActivity.unityFinish", log);
        Assert.DoesNotContain("Exception", log);

        var go = new GameObject("VCR_AVP");
        // The object is inactive before VCR_AVP is added, so the component's Awake, Start and
        // other callbacks are not expected to run; only its plain methods are tested.
        go.SetActive(false);
        var vcr = go.AddComponent<VCR_AVP>();
        var external = Path.Combine(data, "external");
        Assert.Equal(external, CommonUtility.GetAndroidExternalFilesDir());
        Assert.Equal(external, vcr.GetAndroidExternalFilesDir());
        Assert.True(Directory.Exists(external));
        Assert.Equal(data, CommonUtility.GetAndroidContextInternalFilesDir());
        // The VCR_AVP variant returns the internal path with a trailing slash, unlike
        // CommonUtility's version.
        Assert.Equal(data + "/", vcr.GetAndroidContextInternalFilesDir());
        Directory.Delete(data, true);
    }

    [Fact]
    public void Binary_insert_sort_sorts_in_place()
    {
        var numbers = new[] { 5, 3, 9, 3, -1, 0, 9, 7 };
        // The sort returns the same array it was given, ordered ascending with duplicates kept; an
        // empty array comes back empty.
        Assert.Same(numbers, SortTool.binaryInsertSort(numbers));
        Assert.Equal(new[] { -1, 0, 3, 3, 5, 7, 9, 9 }, numbers);
        Assert.Empty(SortTool.binaryInsertSort(new int[0]));
    }

    [Fact]
    public void Request_api_gets_with_parameters_and_headers_and_flags_http_errors()
    {
        using var objects = new Objects();
        string url = ServerUrl("page") + "store-api/sys/classify/video";
        var runner = Add<WebRequestUtility>();
        var api = new RequestApi();
        (bool error, string body)? got = null;
        // GetRequest builds the request and GetResult runs it. The callback receives an error flag
        // and the response body.
        runner.StartCoroutine(api.GetResult(api.GetRequest(url, ApiAttributes.SetParams(), ApiAttributes.SetHeaders(), (e, b) => got = (e, b))));
        Assert.True(Until(() => got != null));
        Assert.False(got.Value.error);
        Assert.Contains("Taipa", got.Value.body);
        // Default params are appended as a query string in this fixed order: channelId, pgInd,
        // pgLen, timing.
        Assert.Equal(url + "?channelId=recom&pgInd=1&pgLen=1000&timing=0", ((UnityWebRequestAsyncOperation)api.result).webRequest.url);

        got = null;
        runner.StartCoroutine(new RequestApi().GetRequest(url + "/none", null, null, (e, b) => got = (e, b)));
        Assert.True(Until(() => got != null));
        Assert.True(got.Value.error);

        got = null; // no connection
        // Port 1 on localhost has nothing listening, so the connection fails and must be reported
        // as an error, not left hanging.
        runner.StartCoroutine(new RequestApi().GetRequest("http://127.0.0.1:1/", null, null, (e, b) => got = (e, b)));
        Assert.True(Until(() => got != null));
        Assert.True(got.Value.error);
    }

    [Fact]
    public void Controller_ignores_input_behind_the_membership_gate()
    {
        using var scene = new PlayerScene().Loaded();
        Item(2).button.onClick.Invoke();
        Assert.True(Playing());
        Do("key A");
        Run(0.2f);
        // The first A press opens exactly one Function panel; the second is expected to leave
        // input gated.
        Assert.Single(GameObject.FindGameObjectsWithTag("Function"));
        Do("key A");
        Run(0.2f);
        var sphere = VCR_AVP.Instance.sphere;
        sphere.rotation = Quaternion.Euler(0, 90, 0);
        Do("key UpArrow");
        Run(0.1f);
        Do("button TriggerClick");
        Run(0.1f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Function"));
        Assert.Equal(0, Find("360SphereVideo").transform.position.y);
        // Behind the gate, UpArrow and TriggerClick change nothing. No panel opens, the video
        // sphere stays at height 0, and the manually set 90-degree turn survives.
        Assert.Equal(90, sphere.eulerAngles.y, 2);
    }

    [Fact]
    public void All_assets_download_and_stop_all_downloads()
    {
        using var scene = new PlayerScene("z");
        VCR_AVP.Instance.screenProtetionConfig = new ScreenProtetionConfig { videoId = "111" };
        scene.Loaded();
        // With video 111 selected, its index is 10 in the list c101..c111. The nine-item window is
        // clamped at the end to indexes 2..10, which gives c103..c111.
        Assert.Equal(Covers(103, 111), Covers(scene));
        API.Instance.GetAllAssetsDown();
        FileManager.Instance.StopAllDownLoad();
        Run(1);
        // Stopping downloads right after starting them leaves the cache unchanged a second later,
        // with no subtitle files written.
        Assert.Equal(Covers(103, 111), Covers(scene));
        Assert.False(File.Exists(UnityData(scene, "s101cn.ass")));

        bool done = false;
        FileManager.Instance.DoDownLoadFile(() => done = true);
        Assert.True(Until(() => done));
        // A full download fills in the remaining covers c101 and c102 plus per-language .ass
        // subtitle files.
        Assert.Equal(Covers(101, 111), Covers(scene));
        foreach (var sub in new[] { "s101en", "s102cn", "s102en", "s103cn" })
            Assert.True(File.Exists(UnityData(scene, sub + ".ass")), sub);
    }

    [Fact]
    public void Server_video_data_loads_the_post_answer()
    {
        using var scene = new PlayerScene().Loaded();
        Assert.True(Until(() => MenuManager.Instance.curVideoClassID == 1));
        bool called = false;
        API.Instance.GetServerVideoData(() => called = true);
        Assert.True(Until(() => called));
        // The server's post answer holds 19 videos.
        Assert.Equal(19, API.allVideoData.data.Count);
        // its ClearTemp lists the cache afresh: the files the answer's videos use stay
        bool done = false;
        FileManager.Instance.DoDownLoadFile(() => done = true);
        Assert.True(Until(() => done));
        Assert.Equal(Covers(101, 109), Covers(scene));
        Assert.True(File.Exists(UnityData(scene, "data.txt")));
    }

    [Fact]
    public void API_reads_the_three_list_formats_and_falls_back_to_data_txt()
    {
        using var scene = new PlayerScene().Loaded();
        Assert.True(Until(() => MenuManager.Instance.curVideoClassID == 1));
        var res = API.Instance.resDoMainPath;
        // Second of the three list formats: image and groupId at the top, with the video URL and
        // id nested under VR.
        const string vr = "{'errCode':0,'data':[{'image':'i7.png','groupId':'g9','VR':{'videoUrl':'v7.mp4','videoUid':'7'}}]}";
        foreach (var (json, type, id, cover, url) in new[] {
            ("{'code':0,'data':{'list':[{'id':5,'coverImg':'c5.png','videoPath':'v5.mp4'}]}}", 2, 5, res + "c5.png", res + "v5.mp4"),
            (vr, 1, 7, "i7.png", "v7.mp4"),
            ("{'errCode':0,'data':[{'videoId':8,'image':'i8.png','videoDetailList':[{'videoUrl':'v8.mp4'}]}]}", 0, 8, "i8.png", "v8.mp4") })
        {
            // Literals use single quotes for readability and become valid JSON here.
            API.result = json.Replace('\'', '"');
            API.Instance.ServerDataDeserializeAndReadyToDown();
            Assert.Equal(type, API.Instance.dataType);
            var video = Assert.Single(API.allVideoData.data);
            Assert.Equal((id, cover, url), (video.videoId, video.image, video.videoDetailList[0].videoUrl));
        }
        File.WriteAllText(UnityData(scene, "data.txt"), vr.Replace('\'', '"'));
        // An answer with an empty data list makes the API read data.txt instead. This file was
        // just written with the VR-format answer, so dataType 1 and id 7 result.
        API.result = "{\"errCode\":0,\"data\":[]}";
        API.Instance.ServerDataDeserializeAndReadyToDown();
        Assert.Equal(1, API.Instance.dataType);
        Assert.Equal(7, Assert.Single(API.allVideoData.data).videoId);
    }

    [Fact]
    public void GetPartAssetsDown_downloads_a_window_of_nine_clamped_at_both_ends()
    {
        using var scene = new PlayerScene("z");
        // Video 106 is index 5 in c101..c111, so its window of nine is indexes 1..9, which gives
        // c102..c110.
        VCR_AVP.Instance.screenProtetionConfig = new ScreenProtetionConfig { videoId = "106" };
        scene.Loaded();
        Assert.Equal(Covers(102, 110), Covers(scene));
        bool done = false;
        var log = Log(() => API.Instance.GetPartAssetsDown(10));
        FileManager.Instance.DoDownLoadFile(() => done = true);
        Assert.True(Until(() => done));
        Assert.Equal(Covers(102, 111), Covers(scene));
        log += Log(() => API.Instance.GetPartAssetsDown(3));
        // GetPartAssetsDown(10) wants 6..14. Clamping the end to 10 shifts the start back to 2,
        // keeping nine items, and adds c111. GetPartAssetsDown(3) wants -1..7, which is clamped to
        // 0..8.
        Assert.Contains("startIndex :  2 endIndex : 10", log);
        Assert.Contains("startIndex :  0 endIndex : 8", log);
    }

    [Fact]
    public void FileManager_keeps_cached_files_deletes_unused_ones_and_clears_temp()
    {
        using var scene = new PlayerScene();
        Directory.CreateDirectory(UnityData(scene, ""));
        File.WriteAllText(UnityData(scene, "c101.png"), "cached");
        File.WriteAllText(UnityData(scene, "old.png"), "unused");
        File.WriteAllText(UnityData(scene, "data.txt"), "old list");
        var temp = Path.Combine(scene.Data, "Temp");
        Directory.CreateDirectory(Path.Combine(temp, "part"));
        File.WriteAllText(Path.Combine(temp, "part", "c102.png"), "partial");
        var log = Log(() => scene.Loaded());
        // A cover already in UnityData is not requested again, while a partial file left in Temp
        // is fetched anew.
        Assert.DoesNotContain("GET /res/c101.png", log);
        Assert.Contains("GET /res/c102.png", log);
        Assert.Equal("cached", File.ReadAllText(UnityData(scene, "c101.png")));
        Assert.Equal(Covers(101, 109), Covers(scene));
        Assert.False(File.Exists(UnityData(scene, "old.png")));
        // data.txt is replaced by the server's list, and files no video uses are deleted from the
        // cache.
        Assert.Contains("澳門塔", File.ReadAllText(UnityData(scene, "data.txt")));
        Assert.Empty(Directory.GetFiles(temp, "*", SearchOption.AllDirectories));
    }

    [Fact]
    public void VCR_AVP_shows_subtitle_lines_at_their_shifted_times_and_falls_back_to_the_first_language()
    {
        using var scene = new PlayerScene("z").Loaded();
        Item(0).button.onClick.Invoke();
        Assert.True(Playing());
        var avp = VCR_AVP.Instance.avp;
        avp.Control.Pause();
        // Seeks the paused video to ms, lets a frame run, and joins the texts of all
        // Subtitle-tagged objects with "|".
        string Shown(float ms)
        {
            avp.Control.Seek(ms);
            Run(0.1f);
            return string.Join("|", GameObject.FindGameObjectsWithTag("Subtitle").Select(g => g.GetComponent<Text>().text));
        }
        // Each subtitle line appears only inside its timed span: nothing at 0.8 s or 2.4 s, and a
        // line at 1.1 s and at 2.6 s.
        Assert.Equal("", Shown(800));
        Assert.Equal("歡迎來到澳門塔", Shown(1100));
        Assert.Equal("", Shown(2400));
        Assert.Equal("夜色中的城市燈火", Shown(2600));

        var languages = API.allVideoData.data[0].videoDetailList;
        languages[1].videoUrl = "";
        // A language whose URL is empty falls back to the first language's URL. An index past the
        // list (5 here) does the same.
        VCR_AVP.Instance.SetVideoPath(0, 1);
        Assert.Equal(languages[0].videoUrl, avp.m_VideoPath);
        VCR_AVP.Instance.SetVideoPath(0, 5);
        VCR_AVP.Instance.Play();
        Assert.Equal(languages[0].videoUrl, avp.m_VideoPath);
    }

    [Fact]
    public void DataManager_sets_the_language_by_name_and_by_index_of_the_selected_video()
    {
        using var scene = new PlayerScene("z").Loaded();
        var data = DataManager.Instance;
        data.SetCurLanguage("en");
        // Language names are looked up in the selected video's detail list, where "en" is at index
        // 1 in this data.
        Assert.Equal(1, data.curLanguageIndex);
        API.allVideoData.data[2].videoDetailList[0].lang = "pt";
        VCR_AVP.Instance.selectedIndex = 2;
        data.SetCurLanguage("pt");
        // After renaming video 2's first entry to "pt" and selecting video 2, "pt" resolves to
        // index 0. Setting index 0 reads "pt" back.
        Assert.Equal(0, data.curLanguageIndex);
        data.SetCurLanguage(0);
        Assert.Equal("pt", data.curLanguage);
    }

    [Fact]
    public void Video_indexes_wrap_around_the_list()
    {
        using var objects = new Objects();
        API.allVideoData = new VideoListZ { data = Enumerable.Range(0, 11).Select(i => new VideoDataZ()).ToList() };
        var go = new GameObject("VCR_AVP");
        go.SetActive(false);
        var vcr = go.AddComponent<VCR_AVP>();
        vcr.selectedIndex = 10;
        // With 11 videos, valid indexes are 0..10. 11 wraps to 0, and Function.SelectedId -1 wraps
        // to 10.
        Assert.Equal(10, vcr.selectedIndex);
        vcr.selectedIndex = 11;
        Assert.Equal(0, vcr.selectedIndex);
        Function.SelectedId = -1;
        Assert.Equal(10, Function.SelectedId);
        Function.SelectedId = 11;
        Assert.Equal(0, Function.SelectedId);
    }

    [Fact]
    public void Menu_page_tip_counts_a_last_partial_page()
    {
        using var objects = new Objects();
        var api = Add<API>();
        var menu = Add<MenuManager>();
        menu.pageTipText = menu.gameObject.AddComponent<Text>();
        menu.displayVideoItemsNum = 6;
        menu.curVideoItemsCenterIndex = 6;
        foreach (var count in new[] { 12, 11 })
        {
            api.videoTextures = new Texture[count];
            // Six items per page: 12 items give exactly two pages, and 11 items round up to two as
            // well (ceil 11/6 = 2).
            menu.UpdatePageTip();
            Assert.Equal("2/2", menu.pageTipText.text);
        }
    }

    [Fact]
    public void CameraController_keeps_height_and_field_of_view_within_bounds()
    {
        using var objects = new Objects();
        var camera = Add<CameraController>();
        camera.VideoView = new GameObject("360SphereVideo");
        camera.cams = new[] { Add<Camera>(), Add<Camera>() };
        foreach (var c in camera.cams) c.fieldOfView = 95;
        float height = 0, view = 0;
        // Eight steps per direction exceed the limits, so the results show the clamps. Height is
        // bounded to -0.4..0.6.
        for (int i = 0; i < 8; i++) height = camera.HeightControl(false);
        Assert.Equal(-0.4f, height, 4);
        for (int i = 0; i < 8; i++) height = camera.HeightControl(true);
        Assert.Equal(0.6f, height, 4);
        for (int i = 0; i < 8; i++) view = camera.ViewControl(false);
        // The asserts fit a field of view of 95 minus 20 per level. Level -3 is the widest at 155,
        // and level 2 the narrowest at 55.
        Assert.Equal((155f, -3f), (camera.cams[1].fieldOfView, view));
        for (int i = 0; i < 8; i++) view = camera.ViewControl(true);
        Assert.Equal((55f, 2f), (camera.cams[1].fieldOfView, view));
        // Setting level 1 directly gives 95 - 20 = 75 on the cameras. A height change of -1 gives
        // -0.2, one 0.2 step below zero.
        Assert.Equal(1, camera.ViewControlChanged(1), 4);
        Assert.Equal(75, camera.cams[0].fieldOfView, 4);
        Assert.Equal(-0.2f, camera.HeightControlChanged(-1), 4);
    }
}
