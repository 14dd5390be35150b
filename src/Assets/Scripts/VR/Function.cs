/*
 * Runs the in-video control panel of a 360 video player: play and pause, the language, episode
 * menu, detail and settings panels, camera height and view sliders, and the progress and volume
 * controls. The four panels are opened one at a time; opening one closes any other that is open
 * and resets its button tint. The episode menu shows a page of three previews around the static
 * SelectedId; paging creates a new "Previews" root at the side, slides it to the centre while the
 * old root slides out, and destroys the old root after menuPreviewMoveDuration. Most state is read
 * from or passed to the singletons VCR_AVP, API, CameraController, DataManager, MenuManager and
 * PadNetWork, and Update refreshes the time labels every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Awake overwrites the static Instance, so with more than one live panel the last one to wake is
/// the one the Instance-based calls reach.
/// </summary>
public class Function : MonoBehaviour
{
    /// <summary>
    /// 菜单栏
    /// </summary>

    [SerializeField] private GameObject Menu;
    /// <summary>
    /// While the menu is open its RectTransform offsetMax is (0, -220); every close path sets it
    /// back to (0, -540).
    /// </summary>
    [SerializeField] private GameObject Background;
    /// <summary>
    /// playButton's click handler is replaced at runtime by PlayButtonControl, so it switches
    /// between onPlayClick and onPauseClick.
    /// </summary>
    [SerializeField] private Button playButton, menuButton, settingButton;
    [SerializeField] private GameObject settingPanel;
    /// <summary>
    /// 菜单栏按钮
    /// </summary>

    public Button langButton;
    public Button viewAdjustButton;
    public Button videoDetailButton;
    /// <summary>
    /// 语言菜单
    /// </summary>
    [SerializeField] public GameObject langPanel;
    [SerializeField] public ToggleGroup langs;
    [SerializeField] public List<Toggle> langSelect;
    /// <summary>
    /// 其他控制
    /// </summary>
    public Button nextButton;
    public Button previousButton;
    public Button nextPageButton;
    public Button previousPageButton;

    /// <summary>
    /// Tints the button of the panel that is open; buttonColor puts back the tint when that panel
    /// closes.
    /// </summary>
    public Color32 buttonSelectedColor;
    public Color32 buttonColor;
    /// <summary>
    /// 视频选择索引
    /// </summary>
    public static int SelectedId
    {
        // Wraps the stored index by one video count and writes the result back. With 10 videos, -1
        // becomes 9 and 10 becomes 0; only one wrap is applied, so -11 becomes -1 and stays out of
        // range.
        get
        {
            if (selectedid < 0)
            {
                selectedid += API.allVideoData.data.Count;
            }
            else if (selectedid >= API.allVideoData.data.Count)
            {
                selectedid -= API.allVideoData.data.Count;
            }
            return selectedid;
        }
        set
        {
            selectedid = value;
        }
    }
    /// <summary>
    /// Public backing field; reading it directly skips the wrap done by the SelectedId getter.
    /// </summary>
    public static int selectedid;

    /// <summary>
    /// 菜单栏数据
    /// </summary>

    public Slider menuPageSlider;

    public Text curHoverPreviewTitle;
    public Text curTipText;

    public Transform previewsRoot;
    public Transform loadingRotateIcon;

    /// <summary>
    /// Elements of the root being slid out; kept until the slide ends, then destroyed and the list
    /// cleared.
    /// </summary>
    private List<MyElementUI> beforePreviews = new List<MyElementUI>();
    /// <summary>
    /// Elements of the root currently shown; SetMenuPreviewsImage fills them with data in the same
    /// order.
    /// </summary>
    private List<MyElementUI> previews = new List<MyElementUI>();

    /// <summary>
    /// Root of the outgoing page; MoveMenuPreview destroys it after the slide.
    /// </summary>
    private GameObject beforPreviewsRoot;
    private GameObject curPreviewsRoot;

    /// <summary>
    /// Local x at which an incoming page starts and an outgoing page ends; positive is the right
    /// side, negative the left.
    /// </summary>
    float menuPreviewPos = 1683;//右1683；左-1683
    public float menuPreviewMoveDuration = .5f;//预览图移动速率

    /* 分集详情 */
    public VideoDetailPanel videoDetailPanel;
    /* 播放进度控制 */
    public Text curVideoTime;
    public Text curVideoDuration;
    public Slider videoProgressSlider;
    /* 音量控制 */
    public Slider audioVolumeSlider;
    public Text audioVolumeTip;
    /* 相机高度、视角控制 */
    public Slider HeightSlider;
    public Slider ViewSlider;

    public GameObject FunctionPanel;


    public static Function Instance;
    #region Start
    /// <summary>
    /// Sets Instance first, hides the settings panel, and fades sphereBlack from clear to black at
    /// alpha 0.6 over sphereBlackDuration; OnDestroy starts the reverse fade.
    /// </summary>
    void Awake()
    {
        Instance = this;
        /* 默认设置面板不启用 */
        if (settingPanel != null)
        {
            settingPanel.SetActive(false);
        }

        VCR_AVP.Instance.sphereBlack.gameObject.SetActive(true);
        VCR_AVP.Instance.sphereBlack.GetComponent<MeshRenderer>().material.color = Color.clear;
        VCR_AVP.Instance.sphereBlack.GetComponent<MeshRenderer>().material.DOColor(new Color(0, 0, 0, .6f), VCR_AVP.Instance.sphereBlackDuration);
    }

    void Update()
    {
        // Runs every frame, so the time labels follow the player without any events.
        GetVideoProgress();
    }

    private void OnDestroy()
    {
        // Removes the listener added in Start, so media events are no longer sent to this
        // destroyed panel.
        VCR_AVP.Instance.avp.Events.RemoveListener(OnMediaPlayerEvent);
        VCR_AVP.Instance.sphereBlack.GetComponent<MeshRenderer>().material.DOColor(Color.clear, VCR_AVP.Instance.sphereBlackDuration);
        VCR_AVP.Instance.sphereBlack.gameObject.SetActive(false);
    }

    void Start()
    {
        VCR_AVP.Instance.avp.Events.AddListener(OnMediaPlayerEvent);
        // Sets the icon and click handler of playButton from the player's current play state.
        PlayButtonControl(VCR_AVP.Instance.avp.Control.IsPlaying());
        // A SelectedId of 0 is treated as unset and replaced by the player's selectedIndex, so the
        // first video can't be chosen this way.
        if (SelectedId == 0)
            SelectedId = VCR_AVP.Instance.selectedIndex;
        if (API.Instance.videoTextures != null)
        {
            // Same edge rules as UpdateMenu: with 10 videos, previous is disabled for ids up to 1
            // and next for ids from 8.
            if (SelectedId <= 1)
            {
                previousPageButton.interactable = false;
            }
            if (SelectedId >= API.allVideoData.data.Count -2)
            {
                nextPageButton.interactable = false;
            }
        }

        loadingRotateIcon.gameObject.SetActive(false);

        // The language button only works when API reports subtitles for the video now playing.
        if (!API.Instance.CheckHaveSubtilt(VCR_AVP.Instance.curPlayIndex))
            langButton.interactable = false;
        else
            langButton.interactable = true;

        // Paused wins over stalled; only the stalled case also shows the spinning loading icon.
        if (VCR_AVP.Instance.avp.Control.IsPaused() == true)
        {
            if (Instance && Instance.curTipText) Instance.SetCurTip("已暂停");
        }
        else if (VCR_AVP.Instance.stalled == true)
        {
            if (Instance && Instance.curTipText)
            {
                Instance.SetCurTip("視頻加載中...");
                loadingRotateIcon.gameObject.SetActive(true);
            }
        }
    }
    #endregion

    #region 点击事件


    #region 播放/暂停
    /// <summary>
    /// Handler used while the video plays: sends the pause to PadNetWork (false) first, then pauses
    /// here and switches the button to its play state.
    /// </summary>
    public void onPlayClick()
    {
        if (PadNetWork.Instance)
            PadNetWork.Instance.PlayOrPauseSync(false);
        VCR_AVP.Instance.Pause();
        PlayButtonControl(false);
    }

    /// <summary>
    /// Handler used while paused: sends the resume (true), resumes playback and switches the button
    /// back.
    /// </summary>
    public void onPauseClick()
    {
        if (PadNetWork.Instance)
            PadNetWork.Instance.PlayOrPauseSync(true);
        VCR_AVP.Instance.ContinuePlay();
        PlayButtonControl(true);
    }
    #endregion
    /// <summary>
    /// 语言菜单
    /// </summary>
    public void onLangPanelClick()
    {
        // Closes the settings, menu and detail panels before toggling the language panel, so they
        // never show together.
        if(settingPanel.activeInHierarchy)
        {
            settingPanel.SetActive(false);
            settingButton.GetComponent<Image>().color = buttonColor;
        }
        if(Menu.activeInHierarchy)
        {
            // Previews are destroyed before the menu is hidden, so a reopen builds a fresh page.
            DestroyMenuPreview();
            Menu.SetActive(false);
            Background.GetComponent<RectTransform>().offsetMax = new Vector2(0, -540);//540
            menuButton.GetComponent<Image>().color = buttonColor;
        }
        if(videoDetailPanel.gameObject.activeInHierarchy)
        {
            videoDetailPanel.gameObject.SetActive(false);
            videoDetailButton.GetComponent<Image>().color = buttonColor;
        }
        if (langPanel.activeSelf == true)
        {
            langPanel.SetActive(false);
            langButton.GetComponent<Image>().color = buttonColor;
        }
        else
        {
            langPanel.SetActive(true);
            langButton.GetComponent<Image>().color = buttonSelectedColor;
        }
    }

    /// <summary>
    /// 菜单栏
    /// </summary>

    #region 菜单栏
    public void onMenuClick()
    {
        if (settingPanel.activeInHierarchy)
        {
            settingPanel.SetActive(false);
            settingButton.GetComponent<Image>().color = buttonColor;
        }
        if (langPanel.activeInHierarchy)
        {
            langPanel.SetActive(false);
            langButton.GetComponent<Image>().color = buttonColor;
        }
        if (videoDetailPanel.gameObject.activeInHierarchy)
        {
            videoDetailPanel.gameObject.SetActive(false);
            videoDetailButton.GetComponent<Image>().color = buttonColor;
        }

        // Toggles the menu. Opening builds a centred page (previousOrNext 0, so there is no
        // slide), asks API for assets near SelectedId and sets the page buttons.
        if (Menu.activeSelf == true)
        {
            DestroyMenuPreview();
            Menu.SetActive(false);
            Background.GetComponent<RectTransform>().offsetMax = new Vector2(0, -540);
            menuButton.GetComponent<Image>().color = buttonColor;
        }
        else
        {
            Menu.SetActive(true);
            Background.GetComponent<RectTransform>().offsetMax = new Vector2(0, -220);
        
            SetMenuPreviewsImage(0, SelectedId);
            API.Instance.DownPartAssets(SelectedId);

            UpdateMenu(0);

            menuButton.GetComponent<Image>().color = buttonSelectedColor;
        }
        // Slider position is (SelectedId - 1) / (count - 3); with 10 videos and SelectedId 4 that
        // is 3/7 ≈ 0.43. It runs on close as well as open.
        menuPageSlider.value = 1 / ((API.allVideoData.data.Count - 3) * 1.0f) * (SelectedId - 1);
    }

    public void onVideoDetailClick()
    {
        if (settingPanel.activeInHierarchy)
        {
            settingPanel.SetActive(false);
            settingButton.GetComponent<Image>().color = buttonColor;
        }
        if (langPanel.activeInHierarchy)
        {
            langPanel.SetActive(false);
            langButton.GetComponent<Image>().color = buttonColor;
        }
        if(Menu.activeInHierarchy)
        {
            DestroyMenuPreview();
            Menu.SetActive(false);
            Background.GetComponent<RectTransform>().offsetMax = new Vector2(0, -540);
            menuButton.GetComponent<Image>().color = buttonColor;
        }

        // Opening passes the title, descriptions, publish time, publisher name and preview texture
        // of SelectedId, so videoTextures must have an entry at that index.
        if (videoDetailPanel.gameObject.activeSelf == true)
        {
            videoDetailButton.GetComponent<Image>().color = buttonColor;
            videoDetailPanel.gameObject.SetActive(false);   
        }
        else
        {
            videoDetailPanel.gameObject.SetActive(true);
            videoDetailButton.GetComponent<Image>().color = buttonSelectedColor;
            videoDetailPanel.Open(API.allVideoData.data[SelectedId].title, API.allVideoData.data[SelectedId].pubDesc, API.allVideoData.data[SelectedId].description, API.allVideoData.data[SelectedId].pubTime.ToString()
                , API.allVideoData.data[SelectedId].pubName, API.Instance.videoTextures[SelectedId]);
        }
    }

    public void onViewAdjustClick()
    {
        // Fetches the camera from VCR_AVP if it is not yet cached.
        if (VCR_AVP.Instance.cam == null)
        {
            VCR_AVP.Instance.GetCam();
        }
        // Turns the video sphere to the camera's facing plus a 180° yaw, so the sphere follows
        // where the viewer is looking.
        VCR_AVP.Instance.sphere.rotation = VCR_AVP.Instance.cam.rotation * Quaternion.Euler(0, 180, 0);
        // Parents the subtitles to the camera to place them at subtitlePos one unit down in camera
        // space, saves that world position, unparents, then moves them one more unit down in world
        // space.
        VCR_AVP.Instance.subtitleField.transform.SetParent(VCR_AVP.Instance.cam);
        VCR_AVP.Instance.subtitleField.transform.localPosition = VCR_AVP.Instance.subtitlePos + Vector3.down;
        VCR_AVP.Instance.subtitleField.transform.localRotation = VCR_AVP.Instance.subtitleRot;
        Vector3 temp = VCR_AVP.Instance.subtitleField.transform.position;
        VCR_AVP.Instance.subtitleField.transform.SetParent(null);
        VCR_AVP.Instance.subtitleField.transform.position = temp + Vector3.down;
    }

    public void onNextPageClick()
    {
        // Moves forward by one page of three. With 10 videos, id 4 becomes 7; id 6 fails the check
        // (9 < 9) and is clamped to 8, which is count - 2; the new page slides in from the right.
        if (SelectedId + 3 < API.allVideoData.data.Count - 1)
        {
            int previousOrNext = 1;
            int newId = SelectedId + 3;
            SelectedId = newId;
            SetMenuPreviewsImage(previousOrNext, newId);
        }
        else
        {
            SelectedId = API.allVideoData.data.Count - 2;
            SetMenuPreviewsImage(1, SelectedId);
        }
        API.Instance.DownPartAssets(SelectedId);
        // Sets the page buttons after the slide; MoveMenuPreview also calls UpdateMenu at the end
        // of the same delay.
        StartCoroutine(Extensions.DelayInvoke(menuPreviewMoveDuration, () => {
            UpdateMenu(1);
        }));
    }
    public void onPreviousPageClick()
    {
        // Moves back by three: id 4 becomes 1 and id 3 becomes 0 (the 0-to-2 window), while id 2
        // is clamped to 1; the new page slides in from the left.
        if (SelectedId - 3 >= 0)
        {
            int previousOrNext = -1;
            int newId = SelectedId - 3;
            SelectedId = newId;
            SetMenuPreviewsImage(previousOrNext, newId);
        }
        else
        {
            SelectedId = 1;
            SetMenuPreviewsImage(-1, SelectedId);
        }
        API.Instance.DownPartAssets(SelectedId);
        StartCoroutine(Extensions.DelayInvoke(menuPreviewMoveDuration, () => {
            UpdateMenu(-1);
        }));
    }
    #endregion

    /// <summary>
    /// 其他功能
    /// </summary>
    #region 其他功能
    /// <summary>
    /// 重播
    /// </summary>
    public void onReplayClick()
    {
        // Destroys the object tagged "Function", then hands the replay to VCR_AVP; onNextClick and
        // onPreviousClick follow the same order.
        Destroy(GameObject.FindGameObjectWithTag("Function"));
        VCR_AVP.Instance.Replay();
    }
    public void onNextClick()
    {
        Destroy(GameObject.FindGameObjectWithTag("Function"));
        VCR_AVP.Instance.Next();

    }
    public void onPreviousClick()
    {
        Destroy(GameObject.FindGameObjectWithTag("Function"));
        VCR_AVP.Instance.Previous();
    }
    #endregion
    #region 高度控制

    public void onHeightSub()
    {
        // CameraController applies the step and returns the new height, which the slider then
        // shows when it is assigned.
        float heightNumber = CameraController.Instance.HeightControl(false);
        if (HeightSlider != null)
        {
            HeightSlider.value = heightNumber;
        }
    }
    public void onHeightAdd()
    {
        float heightNumber = CameraController.Instance.HeightControl(true);
        if (HeightSlider != null)
        {
            HeightSlider.value = heightNumber;
        }
    }
    public void OnHeightDrag(string parm)
    {
        // float.Parse uses the current culture and throws on text that is not a number.
        float heightNumber = CameraController.Instance.HeightControlChanged(float.Parse(parm));
        if (HeightSlider != null)
        {
            HeightSlider.value = heightNumber;
        }
    }
    #endregion

    #region 视角控制
    public void onViewSub()
    {
        float viewNumber = CameraController.Instance.ViewControl(false);
        if (ViewSlider != null)
        {
            ViewSlider.value = viewNumber;
        }
    }
    public void onViewAdd()
    {
        float viewNumber = CameraController.Instance.ViewControl(true);
        if (ViewSlider != null)
        {
            ViewSlider.value = viewNumber;
        }
    }
    public void OnViewDrag(string parm)
    {
        float viewNumber = CameraController.Instance.ViewControlChanged(float.Parse(parm));
        if (ViewSlider != null)
        {
            ViewSlider.value = viewNumber;
        }
    }
    #endregion

    public void OnLanguageSelect()
    {
        // First() throws when no toggle in the group is active. Nothing happens if the active
        // toggle is already the current language.
        Toggle toggle = langs.ActiveToggles().First();
        if (langSelect[DataManager.Instance.curLanguageIndex] == toggle)
            return;

        int i = -1;
        // A toggle's position in langSelect is used as the index into the current video's
        // videoDetailList, so the two lists must line up by position.
        for (int j = 0; j < langSelect.Count; j++)
        {
            if (toggle == langSelect[j])
            {
                i = j;
                langSelect[i].GetComponentInChildren<LangeOptionButton>().Select();
                DataManager.Instance.SetCurLanguage(VCR_AVP.Instance.CurrentVideoInfo.videoDetailList[i].lang);

                print("当前语言Index为： " + DataManager.Instance.curLanguageIndex + ";语言类型为  ：  " + VCR_AVP.Instance.CurrentVideoInfo.videoDetailList[DataManager.Instance.curLanguageIndex].lang);
                if (Instance && Instance.curTipText)
                {
                    string tipValue = "已經切換至 语言：" + VCR_AVP.Instance.CurrentVideoInfo.videoDetailList[DataManager.Instance.curLanguageIndex].langName;
                    Instance.SetCurTip(tipValue);
                    // Clears the tip after 4 seconds, unless another tip has replaced it by then.
                    StartCoroutine(Extensions.DelayInvoke(4, () => {
                        if (Instance && Instance.curTipText)
                            if (curTipText.text == tipValue)
                                Instance.SetCurTip("");
                    }));
                }
                // Subtitles are cleared, the URL change coroutine is started, and GetSubtitle runs
                // as soon as that coroutine first yields, before it has finished.
                VCR_AVP.Instance.ClearSubtitle();

                StartCoroutine(VCR_AVP.Instance.ChangeToOtherLangVideoURL(VCR_AVP.Instance.CurrentVideoInfo.videoDetailList[DataManager.Instance.curLanguageIndex].videoUrl));

                VCR_AVP.Instance.GetSubtitle();

                break;
            }
        }
    }

    public void onSetting()
    {
        if(langPanel.activeInHierarchy)
        {
            langPanel.SetActive(false);
            langButton.GetComponent<Image>().color = buttonColor;
        }
        // Uses activeSelf here, while the other handlers use activeInHierarchy.
        if(Menu.activeSelf)
        {
            DestroyMenuPreview();
            Menu.SetActive(false);
            Background.GetComponent<RectTransform>().offsetMax = new Vector2(0, -540);//540
            menuButton.GetComponent<Image>().color = buttonColor;
        }
        if(videoDetailPanel.gameObject.activeInHierarchy)
        {
            videoDetailPanel.gameObject.SetActive(false);
            videoDetailButton.GetComponent<Image>().color = buttonColor;
        }

        if (settingPanel != null)
        {
            if (settingPanel.activeInHierarchy == true)
            {
                settingPanel.SetActive(false);
                settingButton.GetComponent<Image>().color = buttonColor;
            }
            else
            {
                // Loads the sliders from the camera: height from VideoView's world y, and view as
                // -(fieldOfView - 95) × 0.05, so a fov of 75 gives 1, 95 gives 0 and 115 gives -1.
                HeightSlider.value = CameraController.Instance.VideoView.transform.position.y;
                ViewSlider.value = -(CameraController.Instance.cams[0].fieldOfView - 95) * 0.05f;
                settingPanel.SetActive(true);
                settingButton.GetComponent<Image>().color = buttonSelectedColor;
            }
        }
        else
        {
            Debug.Log("SettingPanel is NUll");
        }
    }
    
    /// <summary>
    /// True means playing: show the Pause icon and make a click pause. Runtime listeners are
    /// cleared first so only one handler is attached; listeners set in the Inspector are not
    /// removed by RemoveAllListeners.
    /// </summary>
    public void PlayButtonControl(bool playOrPause)
    {
        if (playOrPause)
        {
            playButton.image.sprite = Resources.Load<Sprite>("Icons/Pause");
            playButton.onClick.RemoveAllListeners();
            playButton.onClick.AddListener(delegate ()
            {
                onPlayClick();
            });
        }
        else
        {
            playButton.image.sprite = Resources.Load<Sprite>("Icons/Play");
            playButton.onClick.RemoveAllListeners();
            playButton.onClick.AddListener(delegate ()
            {
                onPauseClick();
            });
        }
    }
    public void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        // Only Started is handled; it switches the button to the playing state even when playback
        // starts elsewhere.
        switch (et)
        {
            case MediaPlayerEvent.EventType.Started:
                PlayButtonControl(true);
                break;
        }
    }

    #endregion

    public void SetCurTip(string value)
    {
        curTipText.text = value;
    }

    #region 菜单栏方法
    /// <summary>
    /// 设置菜单预览图
    /// </summary>
    public void SetMenuPreviewsImage(int previousOrNext, int dataIndex)
    {
        // Destroys what is left of the previous outgoing page, then turns the current elements and
        // root into the outgoing ones before the new root is built.
        DestroySelectMenuPreview(beforePreviews);

        for (int i = 0; i < previews.Count; i++)
        {
            beforePreviews.Add(previews[i]);
        }

        beforPreviewsRoot = curPreviewsRoot;

        previews.Clear();

        // The slots cover offsets pStart to pEnd - 1 around dataIndex: normally -1 to 1, 0 to 2 at
        // or below index 0, and -2 to 0 at the last index. With 10 videos, index 5 shows 4, 5, 6
        // and index 9 shows 7, 8, 9.
        int dIndex = -1;
        int pStart = -1;
        int pEnd = 2;
        if (dataIndex <= 0)//0-2
        {
            pStart = 0;
            pEnd = 3;
        }
        if (dataIndex >= API.allVideoData.data.Count - 1)//count - 2 - count
        {
            pStart = -2;
            pEnd = 1;
        }

        // The new root starts at the left for -1, at the centre for 0, and at the right for any
        // other value.
        GameObject obj = Instantiate(Resources.Load("Previews"), Instance.previewsRoot) as GameObject;
        curPreviewsRoot = obj;

        if (previousOrNext == -1)//左-1683
            obj.transform.localPosition = new Vector3(-menuPreviewPos, 0, 0);
        else if (previousOrNext == 0)//center
            obj.transform.localPosition = new Vector3(0, 0, 0);
        else
            obj.transform.localPosition = new Vector3(menuPreviewPos, 0, 0);

        var thisPreviews = obj.GetComponentsInChildren<MyElementUI>();
        for (int j = 0; j < thisPreviews.Length; j++)
        {
            previews.Add(thisPreviews[j]);
        }

        for (int i = pStart; i < pEnd; i++)
        {
            try
            {
                int VideoIndex = i + dataIndex;
                print("视频预览图VideoIndex : " + VideoIndex);
                // Indices out of range are skipped without using a slot, because dIndex only goes
                // up for valid ones.
                if (VideoIndex < 0 || VideoIndex >= API.allVideoData.data.Count)
                { continue; }
                dIndex++;
                thisPreviews[dIndex].SetData(VideoIndex, API.allVideoData.data[VideoIndex]);
                // When the texture is not loaded yet the slot stays empty, and UpdatePreviewsImage
                // fills it later.
                if (API.Instance.videoTextures.Length > VideoIndex && API.Instance.videoTextures[VideoIndex] && API.Instance.videoTextures[VideoIndex] != null)
                    thisPreviews[dIndex].texture.texture = API.Instance.videoTextures[VideoIndex];
                else
                    print("视频预览图缺失 ： " + VideoIndex);

                Text[] ts = thisPreviews[dIndex].GetComponentsInChildren<Text>();
                // Titles are split at "——": "A——B" puts A in the first Text and B in the second;
                // parts after the second are dropped.
                if (API.allVideoData.data[VideoIndex].title != null && !string.IsNullOrEmpty(API.allVideoData.data[VideoIndex].title))
                {
                    string titleTemp = API.allVideoData.data[VideoIndex].title.Replace("——", "|");
                    string[] b = titleTemp.Split('|');
                    ts[0].text = b[0];
                    if (b.Length > 1)
                    {
                        ts[1].text = b[1];
                    }
                }

                // previews holds the same elements as thisPreviews in the same order, so dIndex
                // refers to the same slot in both.
                if (VideoIndex == VCR_AVP.Instance.selectedIndex)
                {
                    previews[dIndex].curPlayIdentifierTip.gameObject.SetActive(true);
                }
                else
                {
                    previews[dIndex].curPlayIdentifierTip.gameObject.SetActive(false);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("设置ICON错误：" + ex);
            }
        }

        // Starts polling for missing textures before the slide begins.
        UpdatePreviewsImage();
        MoveMenuPreview(previousOrNext);
    }

    /// <summary>
    /// 摆动菜单栏
    /// </summary>
    /// <param name="previousOrNext"></param>
    private void MoveMenuPreview(int previousOrNext)
    {
        // A centred page has no slide, so the buttons and colliders stay as they are.
        if (previousOrNext == 0) return;

        // Both page buttons are off during the slide; UpdateMenu turns them back on once the delay
        // ends.
        nextPageButton.interactable = false;
        previousPageButton.interactable = false;

        if (previousOrNext == -1)
        {
            curPreviewsRoot.transform.DOLocalMove(Vector3.zero, menuPreviewMoveDuration);
            beforPreviewsRoot.transform.DOLocalMove(new Vector3(menuPreviewPos, 0, 0), menuPreviewMoveDuration);
        }
        else if (previousOrNext == 1)
        {
            curPreviewsRoot.transform.DOLocalMove(Vector3.zero, menuPreviewMoveDuration);
            beforPreviewsRoot.transform.DOLocalMove(new Vector3(-menuPreviewPos, 0, 0), menuPreviewMoveDuration);
        }

        // Animates the slider to the same (SelectedId - 1) / (count - 3) value used by
        // onMenuClick.
        menuPageSlider.DOValue(1 / ((API.allVideoData.data.Count - 3) *1.0f) * (SelectedId - 1), menuPreviewMoveDuration);
        // Colliders on both pages are off during the slide, so moving previews can't be hovered or
        // clicked.
        for (int i = 0; i < previews.Count; i++)
        {
            previews[i].GetComponent<BoxCollider>().enabled = false;
        }
        for (int i = 0; i < beforePreviews.Count; i++)
        {
            if (beforePreviews[i] != null)
                beforePreviews[i].GetComponent<BoxCollider>().enabled = false;
        }

        // After the slide, colliders are turned back on, the page buttons are set, and the
        // outgoing elements and their root are destroyed.
        StartCoroutine(Extensions.DelayInvoke(menuPreviewMoveDuration, () => {
            for (int i = 0; i < previews.Count; i++)
            {
                previews[i].GetComponent<BoxCollider>().enabled = true;
                if (beforePreviews != null && beforePreviews.Count == previews.Count)
                {
                    if (beforePreviews[i] != null)
                        beforePreviews[i].GetComponent<BoxCollider>().enabled = true;
                }
            }
            UpdateMenu(previousOrNext);
            DestroySelectMenuPreview(beforePreviews);
            Destroy(beforPreviewsRoot);
        }));
    }
    /// <summary>
    /// 销毁执行的MenuPreview图片
    /// </summary>
    /// <param name="previews"></param>
    public void DestroySelectMenuPreview(List<MyElementUI> previews)
    {
        // Empty and null lists are ignored; entries that Unity already destroyed compare equal to
        // null and are skipped.
        if (previews == null || previews.Count == 0) return;

        foreach (var item in previews)
        {
            if (item != null)
                Destroy(item.gameObject);
        }

        // The caller's list is cleared in place, so the same list object can be used again.
        previews.Clear();
    }
    /// <summary>
    /// 销毁该对象标记内的所有菜单预览图
    /// </summary>
    public void DestroyMenuPreview()
    {
        // Searches the whole scene for active objects tagged "Preview", not only this panel. The
        // lists are left as they are, and their destroyed entries are later skipped as null.
        GameObject[] previews = GameObject.FindGameObjectsWithTag("Preview");

        if (previews == null) return;

        for (int j = 0; j < previews.Length; j++)
        {
            Destroy(previews[j]);
        }
    }

    /// <summary>
    /// UpdateMenu
    /// </summary>
    /// <param name="UpdateModel"></param>
    public void UpdateMenu(int UpdateModel)
    {
        // Turns both buttons on, then off at the edges; with 10 videos next is off from id 8 and
        // previous up to id 1.
        nextPageButton.interactable = true;
        previousPageButton.interactable = true;
        if (SelectedId >= API.allVideoData.data.Count - 2)
        {
            nextPageButton.interactable = false;
        }
        if (SelectedId <= 1)
        {
            previousPageButton.interactable = false;
        }
    }

    /// <summary>
    /// updatePreviewsImage
    /// </summary>
    public void UpdatePreviewsImage()
    {
        // Fills any preview whose texture is still empty once API has loaded it, and checks again
        // every 0.1 s as long as any is missing.
        bool mayNull = false;
        foreach (var item in previews)
        {
            if (item.texture.texture == null)
            {
                if (API.Instance.videoTextures[item.elementID] && API.Instance.videoTextures[item.elementID] != null)
                {
                    item.SetData(item.elementID, API.allVideoData.data[item.elementID]);
                    item.texture.texture = API.Instance.videoTextures[item.elementID];
                }
                else
                {
                    mayNull = true;
                }
            }
        }
        if (mayNull == true)
            StartCoroutine(Extensions.DelayInvoke(.1f, () =>
            {
                UpdatePreviewsImage();
            }));
    }
    #endregion

    
    /// <summary>
    /// 回到菜单
    /// </summary>
    public void BackToMenu(bool sync = false)
    {
        // Shows the main menu with the menu panel and hides the config panel, stops and closes the
        // video, clears subtitles, hides the sphere and sets the state to CONFIG.
        MenuManager.Instance.mainCanvas.SetActive(true);
        MenuManager.Instance.menuPanel.SetActive(true);
        MenuManager.Instance.configPanel.SetActive(false);
        VCR_AVP.Instance.avp.Stop();
        VCR_AVP.Instance.avp.CloseVideo();
        VCR_AVP.Instance.ClearSubtitle();
        VCR_AVP.Instance.sphere.gameObject.SetActive(false);
        API.Instance.curState = (int)CurState.CONFIG;
        if (API.Instance.OpenFunctionButton)
            API.Instance.OpenFunctionButton.gameObject.SetActive(false);
        // Sends the back action to PadNetWork only when sync is true.
        if (sync && PadNetWork.Instance)
            PadNetWork.Instance.BackToMenu();

        MenuManager.Instance.SetInputMaskActive(0f, true);

        // Runs on MenuManager rather than here, because coroutines on this component would stop if
        // its GameObject is the one destroyed below.
        MenuManager.Instance.StartCoroutine(Extensions.DelayInvoke(.5f, () =>
        {
            MenuManager.Instance.TypeAndUISync(MenuManager.Instance.curVideoTypeID, null);
        }));

        MenuManager.Instance.SetInputMaskActive(2f, false);

        Destroy(GameObject.FindGameObjectWithTag("Function"));
    }

    public void CloseFunction()
    {
        // Removes the panel and shows the button that opens it again.
        Destroy(GameObject.FindGameObjectWithTag("Function"));

        if (API.Instance.OpenFunctionButton)
            API.Instance.OpenFunctionButton.gameObject.SetActive(true);
    }

    public void GetVideoProgress()
    {
        // Splits the playback time in milliseconds into h:m:s. 3,725,400 ms gives 3725.4 s, so
        // hour 1, minute floor(62.09 - 60) = 2, second floor(3725.4 - 3600 - 120) = 5, shown as
        // "01:02:05". The duration below is split the same way.
        int curHour = (int)Math.Floor(VCR_AVP.Instance.avp.Control.GetCurrentTimeMs() / 1000f / 3600f);
        int curMinute = (int)Math.Floor(VCR_AVP.Instance.avp.Control.GetCurrentTimeMs() / 1000f / 60 - curHour * 60);
        int curSecond = (int)Math.Floor(VCR_AVP.Instance.avp.Control.GetCurrentTimeMs() / 1000f - curHour * 60 * 60 - curMinute * 60);
        curVideoTime.text = TimeTrasFormString(curHour, curMinute, curSecond);

        int durationHour = (int)Math.Floor(VCR_AVP.Instance.avp.Info.GetDurationMs() / 1000f / 3600f);
        int durationMinute = (int)Math.Floor(VCR_AVP.Instance.avp.Info.GetDurationMs() / 1000f / 60 - durationHour * 60);
        int durationSecond = (int)Math.Floor(VCR_AVP.Instance.avp.Info.GetDurationMs() / 1000f - durationHour * 60 * 60 - durationMinute * 60);
        curVideoDuration.text = TimeTrasFormString(durationHour, durationMinute, durationSecond);
    }
    /// <summary>
    /// Pads each part to two digits; values of 100 or more keep all their digits.
    /// </summary>
    private string TimeTrasFormString(int hour, int minute, int second)
    {
        string hourTip = hour.ToString();
        if(hour < 10 )
        {
            hourTip = "0" + hourTip;
        }
        string minuteTip = minute.ToString();
        if(minute < 10)
        {
            minuteTip = "0" + minuteTip;
        }
        string secondTip = second.ToString();
        if(second < 10)
        {
            secondTip = "0" + secondTip;
        }

        return hourTip + ":" + minuteTip + ":" + secondTip;
    }
    public void VideoProgressSliderControl()
    {
        // Seeks to the duration times the slider value, so 600,000 ms at 0.25 goes to 150,000 ms.
        VCR_AVP.Instance.avp.Control.Seek(VCR_AVP.Instance.avp.Info.GetDurationMs() * videoProgressSlider.value);
    }
    public void VideoAudioVolumeSliderControl()
    {
        // The label shows the slider times 100 cut to an integer, so 0.456 shows "45"; the player
        // is given the raw slider value.
        audioVolumeTip.text = ((int)(audioVolumeSlider.value * 100)).ToString();
        VCR_AVP.Instance.avp.Control.SetVolume(audioVolumeSlider.value);
    }
}
