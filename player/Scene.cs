// The start (the host's part of Unity): builds the objects the Unity scene and its prefabs hold, with their components,
// serialized fields and UI wiring, as the scene's inspector would set them.
using System;
using System.IO;
using System.Reflection;
using HVRCORE;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// These are the command-line options and their defaults, read only by Scene.Build.
/// </summary>
public class PlayerOptions
{
    public string data = ".";
    public bool skyworth, client, bluetooth;
    public string server = "127.0.0.1", broadcast = "127.0.0.1", res = "http://127.0.0.1:18080/res/";
    public int btPort = 10110, players = 1;

    public static PlayerOptions Parse(string[] args)
    {
        var o = new PlayerOptions();
        for (int i = 0; i < args.Length; i++)
        {
            // Next advances the loop index, so a flag's value is consumed and not read again as a
            // flag. A flag given last with no value makes args[++i] throw before the scene is
            // built.
            string Next() => args[++i];
            switch (args[i])
            {
                case "--data": o.data = Next(); break;
                // Only the value "skyworth" selects the Skyworth input; any other value leaves the
                // default input selected.
                case "--input": o.skyworth = Next() == "skyworth"; break;
                // Only "client" selects client mode; any other value leaves server mode.
                case "--net": o.client = Next() == "client"; break;
                case "--bluetooth": o.bluetooth = true; break;
                case "--server": o.server = Next(); break;
                case "--broadcast": o.broadcast = Next(); break;
                case "--res": o.res = Next(); break;
                case "--bt-port": o.btPort = int.Parse(Next()); break;
                case "--players": o.players = int.Parse(Next()); break;
                // An unknown option throws here, so Main stops before the scene is built.
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return o;
    }
}

public static class Scene
{
    /// <summary>
    /// This count is shared by the menu's page size and the number of slots in the VideoItemsRoot
    /// prefab, so one page of videos fills exactly one group.
    /// </summary>
    public const int ItemsPerPage = 6;

    /// <summary>
    /// Every root is created inactive and wired first. A loop at the end of Build then activates
    /// the roots in a fixed order, so a new root added here must also join that list or it stays
    /// inactive.
    /// </summary>
    public static void Build(PlayerOptions o)
    {
        // A relative --data value such as the default "." is resolved against the working
        // directory at start.
        Application.persistentDataPath = Path.GetFullPath(o.data);
        // The Bluetooth port and the prefab builders are set before any root is activated, so
        // scripts see them from their first callback.
        com.talrilor.skyworthvr.BluetoothEngineHelper.Port = o.btPort;
        RegisterPrefabs();

        var sphereRoot = Root("360SphereVideo");
        var sphere = Child(sphereRoot.transform, "Sphere");
        sphere.AddComponent<MeshRenderer>();
        sphere.transform.localEulerAngles = new Vector3(0, 180, 0);
        var sphereBlack = Child(sphereRoot.transform, "SphereBlack", false);
        sphereBlack.AddComponent<MeshRenderer>();

        var avpObject = Root("AVProPlayer");
        // Commands.Player finds this object by this tag.
        avpObject.tag = "AVProPlayer";
        var avp = avpObject.AddComponent<MediaPlayer>();
        var listen = avpObject.AddComponent<AVproListen>();
        listen.mediaPlayer = avp;
        listen.text = Label(avpObject.transform, "Status");
        // The second MediaPlayer sits on its own root and is handed to VCR_AVP as avpAudio.
        // AudioManager below is given the main player instead.
        var avpAudio = Root("AVProAudio").AddComponent<MediaPlayer>();
        var tipCanvas = Root("Canvas");

        var hvrCamera = Root("HVRCamera");
        // These HVRLayoutCore camera references are static fields, set directly and not through a
        // component.
        HVRLayoutCore.m_LeftCamObj = Add<Camera>(hvrCamera.transform, "Left Camera").transform;
        HVRLayoutCore.m_SingleCtrObj = Add<Camera>(hvrCamera.transform, "Single Camera").transform;
        var camCenter = Child(hvrCamera.transform, "Camera Center");
        var skyPlayer = Root("SKY_Player");
        Add<Camera>(skyPlayer.transform, "Main Camera").gameObject.AddComponent<GvrHead>();
        // The true argument includes inactive cameras, so every camera under both rigs gets a
        // field of view of 95.
        foreach (var cam in new[] { hvrCamera, skyPlayer }) foreach (var c in cam.GetComponentsInChildren<Camera>(true)) c.fieldOfView = 95;

        var hvrInput = Manager<HVRInput>("HVRInput");
        hvrInput.deviceContro = hvrInput.gameObject.AddComponent<DeviceContro>();
        hvrInput.player = hvrCamera;
        var skyInput = Manager<SkyworthVRinput>("SkyworthInput");
        skyInput.deviceContro = skyInput.gameObject.AddComponent<DeviceContro>();
        skyInput.player = skyPlayer;
        var inputManager = Manager<InputManager>("InputManager");
        inputManager.inputs.Add(hvrInput);
        inputManager.inputs.Add(skyInput);
        // The index follows the Add order above: 0 selects HVRInput and 1 selects SkyworthVRinput,
        // so reordering those Adds swaps the inputs.
        inputManager.curInputIndex = o.skyworth ? 1 : 0;

        // One NetType value goes to both NetWorkManager and TcpNetManager, so the two always agree
        // on client or server.
        var netType = o.client ? NetType.CLIENT : NetType.SERVER;
        var netWorkManager = Manager<NetWorkManager>("NetWorkManager");
        // The --players value, 1 by default, becomes the maximum number of connected players.
        netWorkManager.connectedPlayerMaxNum = o.players;
        netWorkManager.curNetType = netType;
        netWorkManager.serverIP = o.server;
        var padNetWork = Manager<PadNetWork>("PadNetWork");
        // blueToothOrSocket is true only when --bluetooth is given.
        padNetWork.blueToothOrSocket = o.bluetooth;
        var dataManager = Manager<DataManager>("DataManager");
        var webRequest = Manager<WebRequestUtility>("WebRequestUtility");
        var fileManager = Manager<FileManager>("FileManager");
        var uiManager = Manager<UIManager>("UIManager");
        uiManager.Canvas = tipCanvas;
        var audioManager = Manager<AudioManager>("AudioManager");
        audioManager.mediaPlayer = avp;
        audioManager.audioSource = audioManager.gameObject.AddComponent<AudioSource>();
        var wifi = Manager<WIFIStateManage>("WIFIStateManage");

        var openFunctionButton = Root("OpenFunctionButton");
        openFunctionButton.AddComponent<Image>();
        var openButton = openFunctionButton.AddComponent<Button>();
        // Both input components receive the press, whichever one InputManager has selected.
        openButton.onClick.AddListener(hvrInput.circlePerssDown);
        openButton.onClick.AddListener(skyInput.circlePerssDown);

        var menu = Manager<MenuManager>("MenuManager");
        var blueTooth = Manager<BlueToothManager>("BlueToothManager");
        var mainCanvas = Root("MainCanvas");
        // The --bluetooth flag also decides which menu panel is visible when the scene starts.
        BuildMenu(menu, blueTooth, mainCanvas, o.bluetooth);

        var vcr = Manager<VCR_AVP>("VCR_AVP");
        vcr.sphere = sphere.transform;
        vcr.sphereBlack = sphereBlack.transform;
        vcr.avp = avp;
        vcr.avpAudio = avpAudio;
        // a [Serializable] field: Unity loads it as an instance with empty strings
        vcr.screenProtetionConfig = new ScreenProtetionConfig { currentTime = "", totalTime = "", videoId = "", channelId = "", videoRatio = "", lang = "" };
        var api = Manager<API>("API");
        api.OpenFunctionButton = openFunctionButton;
        api.resDoMainPath = o.res;
        var tcp = Manager<TcpNetManager>("TcpNetManager");
        tcp.curNetType = netType;
        var udp = Manager<UDPNetManager>("UDPNetManager");
        udp.broadcastIP = o.broadcast;
        var register = Manager<InputEventRegister>("InputEventRegister");
        var cameraController = Manager<CameraController>("CameraController");
        var controller = Manager<Controller>("Controller");
        controller.cam = camCenter.transform;
        controller.sphere = sphere.transform;
        var unity2Android = Manager<Unity2Android>("Unity2Android");

        var effect = Manager<EffectObj>("EffectObj");
        effect.aliveTime = 10;
        effect.animator = effect.gameObject.AddComponent<Animator>();
        // The effect takes a dynamic ID from NetWorkManager and is registered under that same ID,
        // so the manager can look it up by the ID the effect carries.
        effect.netId = netWorkManager.GetDynamicID();
        netWorkManager.dynamicBase.Add(effect.netId, effect);

        // Awake order, as the scene needs it: NetWorkManager before TcpNetManager, API and InputManager before InputEventRegister.
        foreach (Component c in new Component[] { sphere.transform, avp, avpAudio, tipCanvas.transform, hvrCamera.transform, skyPlayer.transform,
            hvrInput, skyInput, inputManager, netWorkManager, padNetWork, dataManager, webRequest, fileManager, uiManager, audioManager,
            wifi, openFunctionButton.transform, menu, blueTooth, mainCanvas.transform, vcr, api, tcp, udp, register, cameraController,
            controller, unity2Android, effect })
            c.transform.root.gameObject.SetActive(true);
    }

    static void BuildMenu(MenuManager menu, BlueToothManager blueTooth, GameObject mainCanvas, bool bluetooth)
    {
        var canvas = mainCanvas.transform;
        // The menu gets the canvas root, so MenuPanel, ConfigPanel and InputMask all share the
        // MainCanvas root that Commands.Masked compares against.
        menu.mainCanvas = mainCanvas;
        // The page size matches the slot count of the VideoItemsRoot prefab.
        menu.displayVideoItemsNum = ItemsPerPage;
        menu.moveDistance = new Vector3(1600, 0, 0);
        menu.groupMoveDistance = new Vector3(1600, 0, 0);
        menu.moveDuration = 0.3f;

        // Without --bluetooth the menu panel starts visible; with it the config panel below is
        // shown instead.
        menu.menuPanel = Child(canvas, "MenuPanel", !bluetooth);
        var panel = menu.menuPanel.transform;
        menu.videoItemsRoot = Child(panel, "VideoItemsRoot");
        menu.pageTipText = Label(panel, "PageTip");
        Btn(panel, "NextPage", menu.NextPage);
        Btn(panel, "BeforePage", menu.BeforePage);
        Btn(panel, "UpdatePage", menu.UpdatePage);
        var types = Add<ToggleGroup>(panel, "Types");
        // Three type toggles share one ToggleGroup and the first starts on. isOn is set after the
        // group is assigned, so the group records it as the selected toggle.
        menu.tyipeToggles = new Toggle[3];
        for (int i = 0; i < 3; i++)
        {
            menu.tyipeToggles[i] = Add<Toggle>(types.transform, "Type" + (i + 1));
            menu.tyipeToggles[i].group = types;
        }
        menu.tyipeToggles[0].isOn = true;
        menu.classificationScrollRect = Add<ScrollRect>(panel, "Classification");
        // The classification list starts hidden. Its Content object carries the ToggleGroup and is
        // also the ScrollRect content, so toggles added to the group scroll with it.
        menu.classificationScrollRect.gameObject.SetActive(false);
        ((RectTransform)menu.classificationScrollRect.transform).sizeDelta = new Vector2(200, 600);
        menu.classificationPanel = Add<ToggleGroup>(menu.classificationScrollRect.transform, "Content");
        menu.classificationScrollRect.content = (RectTransform)menu.classificationPanel.transform;
        // The true argument means next and false means previous; both buttons sit under the hidden
        // scroll rect, so Find only reaches them once it is shown.
        Btn(menu.classificationScrollRect.transform, "ClassNext", () => menu.NextOrAfterClassification(true));
        Btn(menu.classificationScrollRect.transform, "ClassBefore", () => menu.NextOrAfterClassification(false));
        menu.waitForPadConnectPanel = Child(panel, "WaitForPad", !bluetooth);
        Label(menu.waitForPadConnectPanel.transform, "Tip", "等待Pad連接...");

        menu.configPanel = Child(canvas, "ConfigPanel", bluetooth);
        var config = menu.configPanel.transform;
        blueTooth.blueToothStateText = Label(config, "State");
        blueTooth.blueToothDeviceText = Label(config, "Device");
        blueTooth.loadingImage = Child(config, "Loading");
        blueTooth.successImage = Child(config, "Success", false);
        blueTooth.failImage = Child(config, "Fail", false);
        blueTooth.retryButton = Btn(config, "Retry", blueTooth.RetryConnect);
        // Reset unbinds the device before restarting the Bluetooth engine; this order is kept in
        // the listener.
        blueTooth.reSetButton = Btn(config, "Reset", () => { blueTooth.UnBondDevice(); blueTooth.StartBluetoothEngine(); });
        // Enter swaps the config panel for the menu panel. It starts not interactable, so Commands
        // refuses clicks on it until a script enables it.
        menu.overAndEnterMainPanelButton = Btn(config, "Enter", () => { menu.configPanel.SetActive(false); menu.menuPanel.SetActive(true); });
        menu.overAndEnterMainPanelButton.interactable = false;
        // The input mask starts active under MainCanvas, so Commands.Masked refuses click and
        // toggle on anything under MainCanvas until some script hides it.
        menu.inputMask = Child(canvas, "InputMask");
    }

    // ---- prefabs (Resources) ----
    static void RegisterPrefabs()
    {
        // Each registration pairs a Resources path with a builder, which UIManager.OpenPanel and
        // Resources.Load resolve by name. Builders made with Root return inactive objects.
        Host.RegisterPrefab("Function", BuildFunction);
        Host.RegisterPrefab("Previews", BuildPreviews);
        Host.RegisterPrefab("Subtitle", () => Root("Subtitle"));
        Host.RegisterPrefab("Text", () =>
        {
            var go = Root("Text");
            // Each instance of the "Text" prefab carries the "Subtitle" tag.
            go.tag = "Subtitle";
            go.AddComponent<Text>();
            return go;
        });
        Host.RegisterPrefab("TipPanel", () =>
        {
            var go = Root("TipPanel");
            var tip = go.AddComponent<TipPanel>();
            tip.title = Label(go.transform, "Title");
            tip.value = Label(go.transform, "Value");
            return go;
        });
        Host.RegisterPrefab("PausePanel", () => Root("PausePanel"));
        // A null parent makes BuildVideoItem create its own root, so the single item prefab is a
        // standalone object.
        Host.RegisterPrefab("Prefabs/UI/VideoItem", () => BuildVideoItem(null, "VideoItem"));
        Host.RegisterPrefab("Prefabs/UI/VideoItemsRoot", () =>
        {
            var go = Root("VideoItemsRoot");
            var group = go.AddComponent<VideoItemsGroup>();
            // The slots are named "VideoItem (1)" to "VideoItem (6)" and stored in order, so
            // VideoItemsGroup.Init shows video startIndex+i in array slot i.
            group.videoItems = new VideoItem[ItemsPerPage];
            for (int i = 0; i < ItemsPerPage; i++) group.videoItems[i] = BuildVideoItem(go.transform, "VideoItem (" + (i + 1) + ")").GetComponent<VideoItem>();
            return go;
        });
        Host.RegisterPrefab("Prefabs/UI/ClassificationButton", () =>
        {
            var go = Root("ClassificationButton");
            go.AddComponent<Toggle>();
            // The label is a TextMeshProUGUI, and Show prints its text.
            Add<TextMeshProUGUI>(go.transform, "Label");
            return go;
        });
    }

    static GameObject BuildVideoItem(Transform parent, string name)
    {
        // As a child the item is active; as a root it is inactive, like every other root.
        var go = parent == null ? Root(name) : Child(parent, name);
        var item = go.AddComponent<VideoItem>();
        go.AddComponent<Image>();
        item.button = go.AddComponent<Button>();
        // The Button's onClick is wired to the component's OnClick method. This is separate from
        // the onClick field that VideoItemsGroup.Init assigns.
        item.button.onClick.AddListener(item.OnClick);
        go.AddComponent<UIOperatorEvent>();
        item.thumbnail = Add<RawImage>(go.transform, "Cover");
        item.title = Label(go.transform, "Title");
        // The "Current" marker starts hidden.
        item.curPlayIdentifierTip = Child(go.transform, "Current", false);
        return go;
    }

    static GameObject BuildPreviews()
    {
        var go = Root("Previews");
        go.tag = "Preview";
        // Three previews are built, named "Preview (1)" to "Preview (3)". Each gets a collider and
        // a Button bound to onPreviewClick, plus enter and exit listeners that call onHoverPreview
        // with true and false.
        for (int i = 1; i <= 3; i++)
        {
            var element = Add<MyElementUI>(go.transform, "Preview (" + i + ")");
            var e = element.gameObject;
            e.AddComponent<BoxCollider>();
            e.AddComponent<Button>().onClick.AddListener(element.onPreviewClick);
            var pointer = EventTriggerListener.Get(e);
            pointer.onEnter.AddListener((g, d) => element.onHoverPreview(true));
            pointer.onExit.AddListener((g, d) => element.onHoverPreview(false));
            element.texture = Add<RawImage>(e.transform, "Cover");
            element.title = Label(e.transform, "Title");
            // This subtitle label is stored in no field, so it can only be reached by path.
            Label(e.transform, "Subtitle");
            element.curPlayIdentifierTip = Child(e.transform, "Current", false);
        }
        return go;
    }

    static GameObject BuildFunction()
    {
        var go = Root("Function");
        go.tag = "Function";
        var f = go.AddComponent<Function>();
        var t = go.transform;
        f.FunctionPanel = Child(t, "FunctionPanel");
        var background = Child(f.FunctionPanel.transform, "Background").transform;
        // Set writes fields by name through reflection, including non-public ones. A misspelled
        // name makes GetField return null, and SetValue then throws.
        Set(f, "Background", background.gameObject);
        // The Play button gets no listener in this builder.
        Set(f, "playButton", Btn(background, "Play", null));
        Set(f, "menuButton", Btn(background, "Menu", f.onMenuClick));
        Set(f, "settingButton", Btn(background, "Setting", f.onSetting));
        f.langButton = Btn(background, "Language", f.onLangPanelClick);
        f.viewAdjustButton = Btn(background, "ViewAdjust", f.onViewAdjustClick);
        f.videoDetailButton = Btn(background, "Detail", f.onVideoDetailClick);
        f.nextButton = Btn(background, "Next", f.onNextClick);
        f.previousButton = Btn(background, "Previous", f.onPreviousClick);
        Btn(background, "Replay", f.onReplayClick);
        Btn(background, "BackToMenu", () => f.BackToMenu(true));
        Btn(background, "Close", f.CloseFunction);
        f.curVideoTime = Label(background, "Time");
        f.curVideoDuration = Label(background, "Duration");
        f.curTipText = Label(background, "Tip");
        // The loading icon spins at a speed of 180 around the z axis.
        f.loadingRotateIcon = Add<SelfRotate>(background, "Loading").transform;
        f.loadingRotateIcon.GetComponent<SelfRotate>().rotateSpeed = 180;
        f.loadingRotateIcon.GetComponent<SelfRotate>().curRotateDirection = SelfRotate.RotateDirection.z;
        f.videoProgressSlider = Add<Slider>(background, "Progress");
        var progressTip = Add<Image>(f.videoProgressSlider.transform, "ProgressTip");
        var zSlider = f.videoProgressSlider.gameObject.AddComponent<ZSlider>();
        zSlider.selectProgressTip = progressTip;
        // The progress slider's ZSlider gets the ProgressTip image and a clamp of (500, 0).
        zSlider.maxClamp = new Vector2(500, 0);
        // Seeking is wired to end of drag, not to value change, so setting the progress value
        // alone does not seek. This is why Commands' slide also calls end-drag handlers.
        EventTriggerListener.Get(f.videoProgressSlider.gameObject).onEndDrag.AddListener((g, d) => f.VideoProgressSliderControl());
        f.audioVolumeSlider = Add<Slider>(background, "Volume");
        // The value is set before the listener is added, so no volume change runs during building,
        // and the tip text "100" matches the starting value of 1. Unlike progress, volume reacts
        // on every value change.
        f.audioVolumeSlider.value = 1;
        f.audioVolumeSlider.onValueChanged.AddListener(v => f.VideoAudioVolumeSliderControl());
        f.audioVolumeTip = Label(background, "VolumeTip", "100");

        // The video menu starts hidden, while the setting panel below starts active.
        var menu = Child(f.FunctionPanel.transform, "Menu", false);
        Set(f, "Menu", menu);
        f.previewsRoot = Child(menu.transform, "PreviewsRoot").transform;
        f.menuPageSlider = Add<Slider>(menu.transform, "PageSlider");
        f.nextPageButton = Btn(menu.transform, "NextPage", f.onNextPageClick);
        f.previousPageButton = Btn(menu.transform, "PreviousPage", f.onPreviousPageClick);
        f.curHoverPreviewTitle = Label(menu.transform, "HoverTitle");

        var setting = Child(f.FunctionPanel.transform, "SettingPanel");
        Set(f, "settingPanel", setting);
        f.HeightSlider = Add<Slider>(setting.transform, "Height");
        // Only minValue changes, so the height slider keeps Unity's default maximum of 1 and runs
        // from -1 to 1. The view slider runs from -3 to 2.
        f.HeightSlider.minValue = -1;
        // The slider value reaches the handler as a string built by ToString under the invariant
        // culture set in Main.
        EventTriggerListener.Get(f.HeightSlider.gameObject).onEndDrag.AddListener((g, d) => f.OnHeightDrag(f.HeightSlider.value.ToString()));
        Btn(setting.transform, "HeightAdd", f.onHeightAdd);
        Btn(setting.transform, "HeightSub", f.onHeightSub);
        f.ViewSlider = Add<Slider>(setting.transform, "View");
        f.ViewSlider.minValue = -3;
        f.ViewSlider.maxValue = 2;
        EventTriggerListener.Get(f.ViewSlider.gameObject).onEndDrag.AddListener((g, d) => f.OnViewDrag(f.ViewSlider.value.ToString()));
        Btn(setting.transform, "ViewAdd", f.onViewAdd);
        Btn(setting.transform, "ViewSub", f.onViewSub);

        f.langPanel = Child(f.FunctionPanel.transform, "LangPanel", false);
        f.langs = f.langPanel.AddComponent<ToggleGroup>();
        foreach (var name in new[] { "中文", "English" })
        {
            // The names and the starting state come from langSelect.Count, so the list must be
            // empty when building begins. The first toggle is "Lang1" and on, the second "Lang2"
            // and off.
            var toggle = Add<Toggle>(f.langPanel.transform, "Lang" + (f.langSelect.Count + 1));
            toggle.group = f.langs;
            toggle.isOn = f.langSelect.Count == 0;
            // The listener is added after isOn is set, so OnLanguageSelect does not fire during
            // building. Later it fires only when a toggle turns on, not when it turns off.
            toggle.onValueChanged.AddListener(on => { if (on) f.OnLanguageSelect(); });
            var option = toggle.gameObject.AddComponent<LangeOptionButton>();
            // The "Selected" marker starts visible only under the toggle that starts on.
            option.selectedTip = Child(toggle.transform, "Selected", toggle.isOn);
            Label(toggle.transform, "Label", name);
            f.langSelect.Add(toggle);
        }

        f.videoDetailPanel = Add<VideoDetailPanel>(f.FunctionPanel.transform, "VideoDetailPanel");
        // The detail panel starts hidden; its fields are wired below all the same.
        f.videoDetailPanel.gameObject.SetActive(false);
        var detail = f.videoDetailPanel.transform;
        f.videoDetailPanel.thumbnail = Add<RawImage>(detail, "Cover");
        f.videoDetailPanel.videoName = Label(detail, "Name");
        f.videoDetailPanel.author = Label(detail, "Author");
        f.videoDetailPanel.introduction = Label(detail, "Introduction");
        f.videoDetailPanel.releaseTime = Label(detail, "ReleaseTime");
        f.videoDetailPanel.copyright = Label(detail, "Copyright");
        return go;
    }

    // ---- building helpers: roots are built inactive, so Awake runs once the scene or instance is complete ----
    static GameObject Root(string name)
    {
        // Every object is given a RectTransform, which the casts to RectTransform in BuildMenu
        // rely on. Roots are deactivated at once, so components added later don't start early.
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }
    /// <summary>
    /// Each manager gets its own inactive root, so its turn in Build's activation order is set by
    /// that root alone.
    /// </summary>
    static T Manager<T>(string name) where T : Component => Root(name).AddComponent<T>();
    static GameObject Child(Transform parent, string name, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // Passing false to SetParent keeps the default local position, rotation and scale, not the
        // world ones.
        go.transform.SetParent(parent, false);
        // A child stays active by default, so it shows as soon as its root is activated. Passing
        // false hides it from the start and from Find.
        if (!active) go.SetActive(false);
        return go;
    }
    static T Add<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();
    static Text Label(Transform parent, string name, string text = "")
    {
        var label = Add<Text>(parent, name);
        label.text = text;
        return label;
    }
    /// <summary>
    /// Every button gets an Image beside it. A null onClick leaves the button with no listener, as
    /// with Play.
    /// </summary>
    static Button Btn(Transform parent, string name, UnityAction onClick)
    {
        var go = Child(parent, name);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
