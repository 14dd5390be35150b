/*
 * Tests drive a loaded player scene through PlayerScene's static helpers and then assert on the
 * menu, the AVPro media player, the function panel and the subtitles. Do sends an input command
 * such as a click, toggle, slide, key or hold. Run advances the scene. Until reports whether a
 * condition came true. Each test builds its own scene with `using`, so the scene is disposed when
 * the test ends. The short properties at the top re-read live state on every access, so they can
 * be polled inside Wait and compared after each step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PlayerScene;

public class MenuAndPlaybackTests
{
    /// <summary>
    /// Path prefixes for the menu panel (M) and the instantiated function panel (F). B joins them,
    /// so B + "Play" names "Function(Clone)/FunctionPanel/Background/Play".
    /// </summary>
    const string M = "MainCanvas/MenuPanel/", F = "Function(Clone)/FunctionPanel/", B = F + "Background/";
    static VCR_AVP V => VCR_AVP.Instance;
    static MediaPlayer Avp => V.avp;
    /// <summary>
    /// Current playback position of the media player, in milliseconds.
    /// </summary>
    static float Ms => Avp.Control.GetCurrentTimeMs();
    static string Page => MenuManager.Instance.pageTipText.text;
    static string Tip => Function.Instance.curTipText.text;
    /// <summary>
    /// Null whenever no object tagged Subtitle exists, so the tests use null to mean that no
    /// subtitle line is on screen.
    /// </summary>
    static string Sub => GameObject.FindGameObjectWithTag("Subtitle")?.GetComponent<Text>().text;
    /// <summary>
    /// Joins the loaded list's video ids with single spaces, for example "201 202", so a whole list
    /// can be compared as one string.
    /// </summary>
    static string Ids => string.Join(" ", API.allVideoData.data.Select(v => v.videoId));
    /// <summary>
    /// Turns a zero-based slot into the one-based object name: ItemPath(0) ends in "VideoItem (1)".
    /// </summary>
    static string ItemPath(int i) => M + "VideoItemsRoot/CurVideoItemsRoot[1]/VideoItem (" + (i + 1) + ")";
    /// <summary>
    /// Fixture media shipped beside the test binaries under catalog/res.
    /// </summary>
    static string Res(string file) => Path.Combine(AppContext.BaseDirectory, "catalog", "res", file);

    /// <summary>
    /// Fails the test when Until returns false instead of letting it continue on stale state.
    /// </summary>
    static void Wait(Func<bool> condition) => Assert.True(Until(condition));
    /// <summary>
    /// True only when the selected index, the end of the opened path and the playing flag all match
    /// at once.
    /// </summary>
    static bool Plays(int index, string file) => V.selectedIndex == index && Avp.m_VideoPath.EndsWith(file) && Avp.Control.IsPlaying();

    /// <summary>
    /// The item is a slot on the current page, not a catalog index, so callers page first when they
    /// need a later video.
    /// </summary>
    static void Play(int item)
    {
        Do("click " + ItemPath(item));
        Wait(() => Avp.Control.IsPlaying());
    }

    /// <summary>
    /// Opens the function panel. The default trigger is key A, and callers pass "appbutton" or
    /// "click OpenFunctionButton" for the other ways in. It waits for Function.Instance to exist
    /// and then calls Run(0).
    /// </summary>
    static void Panel(string key = "key A")
    {
        Do(key);
        Wait(() => Function.Instance);
        Run(0);
    }

    [Fact]
    public void Page_buttons_move_the_menu_a_page_and_fetch_its_covers()
    {
        using var scene = new PlayerScene().Loaded();
        // Covers are stored as c<id>.png under UnityData. Cover 110 must be absent before paging
        // and must appear, with 111, only after page 2 is shown.
        string Cover(int id) => Path.Combine(scene.Data, "UnityData", "c" + id + ".png");
        Assert.False(File.Exists(Cover(110)));

        Do("click " + M + "NextPage");
        Wait(() => Page == "2/2");
        // A page has six slots and the list holds eleven videos, so page 2 shows IDs 6 to 10 and
        // leaves its sixth slot hidden.
        Assert.Equal(new[] { 6, 7, 8, 9, 10 }, Enumerable.Range(0, 5).Select(i => Item(i).ID));
        Assert.StartsWith("主教山", Item(0).title.text);
        Assert.False(Item(5).gameObject.activeSelf);
        Wait(() => File.Exists(Cover(110)) && File.Exists(Cover(111)));

        // Refreshing must keep the current page and its contents.
        Do("click " + M + "UpdatePage");
        Run(0.1f);
        Assert.Equal("2/2", Page);
        Assert.Equal(6, Item(0).ID);
        Assert.False(Item(5).gameObject.activeSelf);

        Do("click " + M + "BeforePage");
        Wait(() => Page == "1/2");
        // Back on page 1, the slots run from ID 0 to ID 5 and the sixth slot is active again.
        Assert.Equal(new[] { 0, 5 }, new[] { Item(0).ID, Item(5).ID });
        Assert.True(Item(5).gameObject.activeSelf);
    }

    [Fact]
    public void Type_toggles_and_class_buttons_reload_the_list()
    {
        using var scene = new PlayerScene().Loaded();
        var menu = MenuManager.Instance;
        var content = menu.classificationPanel.transform;
        Do("toggle " + M + "Types/Type2");
        Wait(() => Ids == "201 202");
        Run(0.3f); // the type change reloads once more after the class button
        // Type 2 fills the class list with three named buttons.
        Assert.Equal(new[] { "澳門半島", "氹仔", "路環" }, content.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));

        // The second class button ([1]) sets curVideoClassID to 2 and loads 203 and 204, which fit
        // on a single page.
        Do("toggle " + M + "Classification/Content/ClassificationButton(Clone)[1]");
        Wait(() => Ids == "203 204");
        Assert.Equal(2, menu.curVideoClassID);
        Assert.Equal("1/1", menu.pageTipText.text);
        Assert.StartsWith("龍環葡韻", Item(0).title.text);
        Assert.False(Item(2).gameObject.activeSelf);

        Do("click " + M + "Classification/ClassNext");
        Run(0.3f);
        // ClassNext moves the class content in whole steps of 100 along y, and ClassBefore brings
        // it back to 0.
        Assert.Equal(0, content.localPosition.y % 100);
        Do("click " + M + "Classification/ClassBefore");
        Wait(() => content.localPosition.y == 0);

        // Type 3 has no class list, so its scroll view is hidden. Type 1 brings back all eleven
        // videos, starting from 101.
        Do("toggle " + M + "Types/Type3");
        Wait(() => Ids == "301 302 303");
        Assert.False(menu.classificationScrollRect.gameObject.activeSelf);
        Assert.StartsWith("大賽車", Item(0).title.text);
        Do("toggle " + M + "Types/Type1");
        Wait(() => API.allVideoData.data.Count == 11 && Ids.StartsWith("101 "));
    }

    [Fact]
    public void A_video_item_plays_its_local_file_with_the_detail_subtitles()
    {
        using var scene = new PlayerScene().Loaded();
        // The copied 8-second clip is saved as 101.mp4 in the data folder. The asserted path and
        // the 8000 ms duration show that this local file is opened, while the detail still carries
        // the server's subtitle URL.
        File.Copy(Res("v8.mp4"), Path.Combine(scene.Data, "101.mp4"));
        Do("click " + ItemPath(0));
        Assert.False(MenuManager.Instance.mainCanvas.activeSelf);
        Assert.True(V.sphere.gameObject.activeSelf);
        Assert.True(API.Instance.OpenFunctionButton.activeSelf);
        Wait(() => Avp.Control.IsPlaying());
        Assert.Equal(scene.Data + "/101.mp4", Avp.m_VideoPath);
        Assert.Equal(8000, Avp.Info.GetDurationMs());
        Assert.Equal(scene.Url + "res/s101cn.ass", API.allVideoData.data[0].videoDetailList[0].subTitleUrl);
        // The state is 2 while a video plays. BackToMenu elsewhere sets it back to 0.
        Assert.Equal(2, API.Instance.curState);
    }

    [Fact]
    public void Cached_subtitle_lines_show_from_their_start_to_their_end()
    {
        using var scene = new PlayerScene().Loaded();
        // cached lines that differ from the server's file
        File.WriteAllText(Path.Combine(scene.Data, "UnityData", "s101cn.ass"), "[Events]\n" +
            "Dialogue: 0,0:00:00.20,0:00:01.00,Default,,0,0,0,,cached one\nDialogue: 0,0:00:02.00,0:00:02.80,Default,,0,0,0,,cached two\n");
        Do("click " + ItemPath(0));
        var seen = new List<(string text, float ms)>();
        // Records each change of subtitle text with the time it was seen, only while playing. The
        // first entry must be a non-null line. Sampling stops once playback passes 3900 ms.
        Until(() =>
        {
            if (Avp.Control.IsPlaying() && (seen.Count == 0 ? Sub != null : seen[^1].text != Sub))
            {
                seen.Add((Sub, Ms));
                // A visible subtitle must be parented under the player's subtitle field.
                if (Sub != null) Assert.Same(V.subtitleField.transform, GameObject.FindGameObjectWithTag("Subtitle").transform.parent);
            }
            return Ms > 3900;
        });
        Assert.Equal(new[] { "cached one", null, "cached two", null }, seen.Select(s => s.text));
        // Each seen entry must fall between its own boundary and the next. "cached one" falls
        // between 200 and 1000 ms, then the gap between 1000 and 2000, and so on, which matches
        // the cached file's timings.
        var bounds = new[] { 200, 1000, 2000, 2800, 3900 };
        for (int i = 0; i < 4; i++) Assert.InRange(seen[i].ms, bounds[i], bounds[i + 1]);
    }

    [Fact]
    public void A_finished_video_plays_the_next_and_the_last_the_first()
    {
        using var scene = new PlayerScene().Loaded();
        Do("click " + M + "NextPage");
        Wait(() => Page == "2/2");
        // Slot 4 of page 2 is index 10, the last video, so finishing it wraps to index 0 (v4.mp4),
        // and finishing that plays index 1 (v6.mp4).
        Play(4);
        Assert.Equal(10, V.selectedIndex);
        // skip to the end (the media clock runs in real time)
        Avp.Control.Seek(Avp.Info.GetDurationMs() - 200);
        Wait(() => Plays(0, scene.Url + "res/v4.mp4"));
        Avp.Control.Seek(Avp.Info.GetDurationMs() - 200);
        Wait(() => Plays(1, scene.Url + "res/v6.mp4"));
    }

    [Fact]
    public void The_panel_opens_on_key_A_and_controls_playback()
    {
        using var scene = new PlayerScene().Loaded();
        // With no video playing, key A must not create the panel.
        Do("key A");
        Run(0.1f);
        Assert.False(Function.Instance);
        Play(0);
        Panel();
        Assert.False(API.Instance.OpenFunctionButton.activeSelf);
        // The duration is shown as hh:mm:ss, so the 4-second clip reads "00:00:04".
        Assert.Equal("00:00:04", Get<Text>(B + "Duration").text);

        // Play toggles pause. The tip reads 已暫停 while paused and is cleared on resume.
        Do("click " + B + "Play");
        Assert.False(Avp.Control.IsPlaying());
        Assert.Equal("已暫停", Tip);
        Do("click " + B + "Play");
        Assert.True(Avp.Control.IsPlaying());
        Assert.Equal("", Tip);

        // The progress slider is a fraction of the duration: 0.5 of 4000 ms seeks to about 2000
        // ms, which the time label then shows as "00:00:02".
        Do("slide " + B + "Progress 0.5");
        Assert.InRange(Ms, 2000, 2100);
        Run(0.05f);
        Assert.Equal("00:00:02", Get<Text>(B + "Time").text);
        // Volume is set as a 0–1 value and shown as a percentage, so 0.4 reads "40".
        Do("slide " + B + "Volume 0.4");
        Assert.Equal(0.4f, Avp.Control.GetVolume(), 3);
        Assert.Equal("40", Get<Text>(B + "VolumeTip").text);

        // Replay closes the panel and restarts the video from near zero.
        Do("click " + B + "Replay");
        Wait(() => !Function.Instance && Avp.Control.IsPlaying() && Ms < 1000);
        Panel();
        // Log captures output while Next switches to index 1, so any exception raised after the
        // panel has closed would show up in it.
        string log = Log(() => { Do("click " + B + "Next"); Wait(() => Plays(1, "v6.mp4")); Run(0.1f); });
        Assert.DoesNotContain("Exception", log); // the closed panel no longer hears the media player
        Panel("click OpenFunctionButton");
        Do("click " + B + "Previous");
        Wait(() => Plays(0, "v4.mp4"));

        Panel();
        Do("click " + B + "Close");
        Wait(() => !Function.Instance && API.Instance.OpenFunctionButton.activeSelf);
        Panel();
        Wait(() => Sub != null);
        // BackToMenu must show the menu, hide the sphere, the open button and the panel, clear the
        // subtitle and reset the state to 0.
        Do("click " + B + "BackToMenu");
        Run(0.05f);
        Assert.True(MenuManager.Instance.mainCanvas.activeSelf);
        Assert.False(V.sphere.gameObject.activeSelf || API.Instance.OpenFunctionButton.activeSelf || Function.Instance);
        Assert.Null(Sub);
        Assert.Equal(0, API.Instance.curState);
    }

    [Fact]
    public void The_skyworth_app_button_and_escape_toggle_the_panel()
    {
        // With the skyworth option, the app button opens the panel and Escape closes it again.
        using var scene = new PlayerScene(options: o => o.skyworth = true).Loaded();
        Play(0);
        Panel("appbutton");
        Do("key Escape");
        Wait(() => !Function.Instance && API.Instance.OpenFunctionButton.activeSelf);
    }

    [Fact]
    public void The_panel_menu_previews_three_videos_around_the_current_one()
    {
        using var scene = new PlayerScene().Loaded();
        // Playing index 5 makes the preview strip show IDs 4, 5 and 6, with only the middle
        // preview marked as current.
        Play(5);
        Panel();
        Do("click " + B + "Menu");
        string P = F + "Menu/PreviewsRoot/Previews(Clone)/Preview (";
        var previews = Enumerable.Range(1, 3).Select(i => P + i + ")");
        // Each preview is reduced to its elementID followed by the part of its title before "——".
        string Shown() => string.Join(" ", previews.Select(Get<MyElementUI>).Select(e => e.elementID + e.title.text.Split("——")[0]));
        // Settled needs exactly one Preview-tagged object, so a page change must have finished
        // before the titles count.
        bool Settled(string shown) => GameObject.FindGameObjectsWithTag("Preview").Length == 1 && Shown() == shown;
        var slider = Function.Instance.menuPageSlider;
        Assert.Equal("4東望洋燈塔 5新口岸 6主教山", Shown());
        Assert.Equal(new[] { false, true, false }, previews.Select(p => Get<MyElementUI>(p).curPlayIdentifierTip.activeSelf));
        float opened = slider.value;

        // NextPage moves to IDs 7 to 9 and raises the page slider. PreviousPage returns to 4 to 6
        // and lowers it.
        Do("click " + F + "Menu/NextPage");
        Wait(() => Settled("7觀音蓮花苑 8科學館 9漁人碼頭"));
        float next = slider.value;
        Assert.True(next > opened);
        Do("click " + F + "Menu/PreviousPage");
        Wait(() => Settled("4東望洋燈塔 5新口岸 6主教山"));
        Assert.True(slider.value < next);

        // Hovering a preview shows its title, and clicking preview 1 plays its ID 4.
        Do("pointer enter " + P + "1)");
        Assert.Equal("東望洋燈塔", Function.Instance.curHoverPreviewTitle.text);
        Do("click " + P + "1)");
        Wait(() => Plays(4, "v6.mp4"));
    }

    [Fact]
    public void The_detail_button_shows_the_video_details()
    {
        using var scene = new PlayerScene("z").Loaded();
        Play(0);
        // Waits for the first thumbnail to load so the detail panel's thumbnail can be compared by
        // reference.
        Wait(() => API.Instance.videoTextures[0] != null);
        Panel();
        Do("click " + B + "Detail");
        var d = Function.Instance.videoDetailPanel;
        Assert.True(d.gameObject.activeSelf);
        Assert.Equal(new[] { "澳門塔——夜景", "澳門360樣本頻道", "從塔頂俯瞰澳門夜色", (1735689600000 + 101 * 3600000L).ToString(), "澳門360" },
            new[] { d.videoName, d.author, d.introduction, d.releaseTime, d.copyright }.Select(t => t.text));
        Assert.Same(API.Instance.videoTextures[0], d.thumbnail.texture);
    }

    [Fact]
    public void A_language_toggle_switches_the_video_and_subtitles()
    {
        using var scene = new PlayerScene("z").Loaded();
        Play(1);
        var events = new List<MediaPlayerEvent.EventType>();
        // Every media player event is recorded so the test can see the ReadyToPlay of the reopened
        // language file.
        Avp.Events.AddListener((p, e, c) => events.Add(e));
        Wait(() => Sub == "這是大三巴牌坊" && Ms > 1300); // late enough that the reopened video must seek
        Panel();
        Do("click " + B + "Language");
        // Lang2 selects English as language index 1 and shows a switch tip right away.
        Do("toggle " + F + "LangPanel/Lang2");
        var clock = Stopwatch.StartNew();
        float at = Ms;
        Assert.Equal(("en", 1), (DataManager.Instance.curLanguage, DataManager.Instance.curLanguageIndex));
        Assert.Equal("已經切換至 语言：English", Tip);
        Run(0.02f);
        Assert.NotEqual("這是大三巴牌坊", Sub);
        Wait(() => Avp.Control.IsPlaying() && events.Contains(MediaPlayerEvent.EventType.ReadyToPlay));
        // The player reopens on the detail entry at index 1 and keeps the position within one
        // second of where the switch happened.
        Assert.Equal(API.allVideoData.data[1].videoDetailList[1].videoUrl, Avp.m_VideoPath);
        Assert.InRange(Ms, at - 1000, at + 1000);
        Wait(() => Sub == "Built in the 17th century");
        Wait(() => Tip == "");
        // The switch tip is cleared about four to five seconds after the toggle.
        Assert.InRange(clock.Elapsed.TotalSeconds, 3.9, 5);
    }

    [Fact]
    public void View_adjust_settings_height_view_and_long_press()
    {
        using var scene = new PlayerScene(options: o => o.skyworth = true).Loaded();
        Play(0);
        var v = VCR_AVP.Instance;
        var cam = Find("SKY_Player/Main Camera").transform;
        var fov = cam.GetComponent<Camera>();
        var view = CameraController.Instance.VideoView.transform;
        cam.rotation = Quaternion.Euler(0, 90, 0); // the head turns right
        Panel("appbutton");
        Do("click " + B + "ViewAdjust");
        // With the head turned to yaw 90, ViewAdjust sets the sphere to 270, whereas ResetView
        // later sets 180, so the adjustment follows the head yaw. The subtitle field moves out to
        // the right, to x > 4.
        Assert.Equal(270, v.sphere.eulerAngles.y, 1);
        Assert.True(v.subtitleField.transform.position.x > 4);

        Do("click " + B + "Setting");
        var f = Function.Instance;
        Assert.Equal((0f, 0f), (f.HeightSlider.value, f.ViewSlider.value));
        void Click(string button, int times) { for (int i = 0; i < times; i++) Do("click " + F + "SettingPanel/" + button); }
        // Each height step moves the view by 0.2 (slider 1 gives 0.2). Five presses stop at 0.6,
        // so the top is reached after three steps.
        Click("HeightAdd", 5);
        Assert.Equal(0.6f, view.position.y, 4);
        Click("HeightSub", 7);
        float lowest = view.position.y; // -0.6, not -0.4 (float steps): reported
        Click("HeightSub", 1);
        Assert.Equal((lowest, lowest), (view.position.y, f.HeightSlider.value));
        // Field of view follows 95 − 20 × slider value. ViewAdd stops at 2, which gives 55, and
        // ViewSub stops at −3, which gives 155. Sliding to −2 gives 135.
        Click("ViewAdd", 3);
        Assert.Equal((55f, 2f), (fov.fieldOfView, f.ViewSlider.value));
        Click("ViewSub", 6);
        Assert.Equal((155f, -3f), (fov.fieldOfView, f.ViewSlider.value));
        Do("slide " + F + "SettingPanel/Height 1");
        Do("slide " + F + "SettingPanel/View -2");
        Assert.Equal(0.2f, view.position.y, 4);
        Assert.Equal(135f, fov.fieldOfView);

        Do("appbutton");
        Wait(() => !Function.Instance);
        // ResetView restores the sphere yaw and the subtitle position but leaves the height and
        // view sliders at their set values.
        Do("send API ResetView");
        Assert.Equal(180, v.sphere.eulerAngles.y, 1);
        Assert.Equal(new Vector3(0, -3, 5), v.subtitleField.transform.position);
        Panel("appbutton");
        Do("click " + B + "Setting");
        Assert.Equal(0.2f, Function.Instance.HeightSlider.value, 4);
        Assert.Equal(-2f, Function.Instance.ViewSlider.value, 4);

        var clock = Stopwatch.StartNew();
        // Holding the app button triggers the view adjustment only after about a second.
        Do("hold app 1.2");
        Wait(() => Math.Abs(v.sphere.eulerAngles.y - 270) < 1);
        Assert.True(clock.Elapsed.TotalSeconds > 0.95);
    }

    [Fact]
    public void A_stall_shows_the_loading_tip_and_clears_subtitles()
    {
        using var scene = new PlayerScene().Loaded();
        Play(0);
        Panel();
        Wait(() => Sub == "歡迎來到澳門塔");
        // A stall shows the loading tip and a spinning icon and removes the subtitle. Unstall
        // clears the tip and hides the icon.
        Do("stall");
        var icon = Function.Instance.loadingRotateIcon;
        Assert.Equal("視頻加載中...", Tip);
        Assert.True(icon.gameObject.activeSelf);
        float z = icon.localEulerAngles.z;
        Run(0.2f);
        Assert.NotEqual(z, icon.localEulerAngles.z);
        Assert.Null(Sub);
        Do("unstall");
        Assert.Equal("", Tip);
        Assert.False(icon.gameObject.activeSelf);
    }

    [Fact]
    public void InitApp_continues_the_video_the_Android_screen_left()
    {
        using var scene = new PlayerScene("z").Loaded();
        // With no interaction file, InitApp starts the first server video. With one, it reads
        // videoId, lang and currentTime, deletes the file and resumes video 102 in English at 2500
        // ms or later.
        Do("send VCR_AVP InitApp true");
        Wait(() => Avp.Control.IsPlaying());
        Assert.Equal(scene.Url + "res/v4.mp4", Avp.m_VideoPath);

        var file = Path.Combine(scene.Data, "unity_interaction.txt");
        File.WriteAllText(file, "{\"videoId\":\"102\",\"lang\":\"en\",\"currentTime\":\"2500\"}");
        Do("send VCR_AVP InitApp true");
        Assert.False(File.Exists(file));
        Assert.Equal((1, "en"), (V.selectedIndex, DataManager.Instance.curLanguage));
        Wait(() => Avp.Control.IsPlaying() && Ms >= 2500);
        Assert.Equal(scene.Url + "res/v6.mp4", Avp.m_VideoPath);
        Assert.InRange(Ms, 2500, 3000);
    }
}
