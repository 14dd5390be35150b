/*
 * Shows a paged menu of video previews. It builds three groups of items side by side (previous,
 * current and next page) around a center data index. It slides the groups with DOTween when the
 * page changes and fills their thumbnails from the shared texture array on API.Instance as images
 * arrive. Init needs API.allVideoData loaded first. Changing type or class reloads the server
 * data, drops every cached texture and rebuilds from index 0. The moving flag refuses a new slide
 * until the delayed callback of the previous one clears it, and ChangeToPlay passes a chosen video
 * to VCR_AVP and hides the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : Singleton<MenuManager>
{
    /// <summary>
    /// Items per page. It is also the page step and the data offset between neighbouring groups.
    /// </summary>
    [Header("          ———视频预览Item配置       ")] public int displayVideoItemsNum;

    /// <summary>
    /// Items of the outgoing page in ModifyVideoItems; they go back to the pool once the slide
    /// finishes.
    /// </summary>
    public List<VideoItem> beforeVideoItems;

    public List<VideoItem> curVideoItems;


    /// <summary>
    /// After CreateInitVideoItemsGroups this holds three groups in order: previous page at
    /// -groupMoveDistance, current at zero, next at +groupMoveDistance.
    /// </summary>
    public List<VideoItemsGroup> curVideoItemsGroups;

    public GameObject videoItemsRoot;

    /// <summary>
    /// Offset used by ModifyVideoItems for the slide in and out; groupMoveDistance below is the
    /// local spacing between groups.
    /// </summary>
    public Vector3 moveDistance;

    public Vector3 groupMoveDistance;

    public float moveDuration;
    /// <summary>
    /// True from the start of a slide until its delayed callback runs; both Modify methods return
    /// at once while it is set.
    /// </summary>
    private bool moving = false;

    /// <summary>
    /// Data index of the first item on the current page; it also sets the texture load window and
    /// the page tip.
    /// </summary>
    public int curVideoItemsCenterIndex;

    [Header("               ———UI配置       ")] public GameObject mainCanvas;
    public GameObject menuPanel;
    public GameObject configPanel;
    public GameObject inputMask;
    public Text pageTipText;

    [Header("               ———视频类型配置       ")] public Toggle[] tyipeToggles;

    [Header("               ———视频分类配置       ")]
    public ToggleGroup classificationPanel;
    public ScrollRect classificationScrollRect;
    public GameObject waitForPadConnectPanel;
    public Button overAndEnterMainPanelButton;
    public List<Toggle> videoClassificationToggles;


    /// <summary>
    /// One-based type, matching toggle index + 1; type 2 also shows the classification bar.
    /// </summary>
    public int curVideoTypeID = 1;

    /// <summary>
    /// -1 means no class is chosen yet; ChangeToOtherType then picks the first usable one.
    /// </summary>
    public int curVideoClassID = -1;

    /// <summary>
    /// Count of classification buttons scrolled past plus the visible ones, kept between
    /// singleShowItemMaxNum and the content child count.
    /// </summary>
    private int curItemIndex = 6;

    private int singleShowItemMaxNum = 6;


    protected override void Awake()
    {
        base.Awake();
    }


    // Start is called before the first frame update
    void Start()
    {
        VCR_AVP.Instance.sphere.gameObject.SetActive(false);

        Instance.SetInputMaskActive(0, false);
    }

    // Update is called once per frame
    private void Update()
    {
    }


    /// <summary>
    /// Makes the enter button interactive only when Bluetooth and Wi‑Fi both report ConnectSuccess;
    /// any other pair disables it.
    /// </summary>
    public void CanEnterMainPanelCheck()
    {
        print("---------------BlueToothManager.Instance.curBlueToothState : " +
              BlueToothManager.Instance.curBlueToothState + "   ////WIFIStateManage.Instance.curWIFIState: " +
              WIFIStateManage.Instance.curWIFIState);

        if (BlueToothManager.Instance.curBlueToothState == (int)BlueToothManager.BlueToothState.ConnectSuccess &&
            WIFIStateManage.Instance.curWIFIState == WIFIStateManage.WIFIState.ConnectSuccess)
        {
            overAndEnterMainPanelButton.interactable = true;
        }
        else
        {
            overAndEnterMainPanelButton.interactable = false;
        }
    }


    /// <summary>
    /// Order matters: textures are requested first, then groups are built at index 0, then existing
    /// textures are copied onto them before the canvas is shown and the type toggles are wired.
    /// </summary>
    public void Init()
    {
        GetPreviewImage();

        CreateInitVideoItemsGroups(0);


        UpdatePreviewsImage();
        UpdateGroupPreviewsImage();


        mainCanvas.SetActive(true);

        for (int i = 0; i < tyipeToggles.Length; i++)
        {
            // Copied into a local so each lambda keeps its own value; capturing i would give every
            // listener the loop's final value. Toggle 0 maps to type 1.
            int typeIndex = i + 1;

            tyipeToggles[i].onValueChanged.AddListener((bool boo) =>
            {
                // onValueChanged also fires when a toggle turns off; only the one turning on
                // switches the type.
                if (boo)
                {
                    ChangeToOtherType(typeIndex);
                }
            });
        }
    }

    /// <summary>
    /// Keeps preview textures only near the current page. Indices below center - N or above center
    /// + 2N are destroyed, and after 0.5 s those from center - N up to center + 2N - 1 are
    /// requested. With N = 6 and center 12 that requests 6 to 23.
    /// </summary>
    public void GetPreviewImage()
    {
        // The array is reallocated to the data count when missing or out of size; old textures are
        // destroyed first so they are not left behind.
        if (API.Instance.videoTextures == null ||
            API.Instance.videoTextures.Length != API.allVideoData.data.Count)
        {
            if (API.Instance.videoTextures != null)
            {
                for (int i = 0; i < API.Instance.videoTextures.Length; i++)
                {
                    GameObject.Destroy(API.Instance.videoTextures[i]);
                }
            }

            API.Instance.videoTextures = new Texture[API.allVideoData.data.Count];
        }


        // 先清除不需要的预览图
        for (int i = 0; i < API.allVideoData.data.Count; i++)
        {
            if ((i < curVideoItemsCenterIndex - displayVideoItemsNum ||
                 i > curVideoItemsCenterIndex + displayVideoItemsNum * 2) &&
                i >= 0 && i < API.allVideoData.data.Count)
            {
                if (API.Instance.videoTextures != null && i < API.Instance.videoTextures.Length &&
                    API.Instance.videoTextures[i] != null)
                    GameObject.Destroy(API.Instance.videoTextures[i]);
            }
        }


        API.Instance.StartCoroutine(Extensions.DelayInvoke(0.5f, () =>
        {
            // Runs after the delay so the textures destroyed above can be released.
            Resources.UnloadUnusedAssets();

            for (int i = curVideoItemsCenterIndex - displayVideoItemsNum;
                 i < curVideoItemsCenterIndex + displayVideoItemsNum * 2;
                 i++)
            {
                if (i >= 0 && i < API.allVideoData.data.Count)
                {
                    int index = i;


                    // Requests are staggered by distance from the center, 0.33 s per step, so the
                    // nearest pages load first. Index 15 with center 12 waits 0.99 s.
                    API.Instance.StartCoroutine(Extensions.DelayInvoke(Mathf.Abs(index - curVideoItemsCenterIndex) * 0.33f, () =>
                    {
                        // Checked again because the data list may have changed during the delay.
                        if (index < API.allVideoData.data.Count)
                        {
                            API.Instance.StartCoroutine(API.Instance.GetImage(API.allVideoData.data[index].image, index,
                                () =>
                                {
                                    UpdatePreviewsImage();
                                    UpdateGroupPreviewsImage();
                                }));
                        }
                    }));
                }
            }
        }));
    }

    /// <summary>
    /// Copies loaded textures onto the flat item list and refreshes each item's data when its
    /// texture changes. If any item still lacks its texture, it schedules itself again one frame
    /// later and repeats until all are filled.
    /// </summary>
    public void UpdatePreviewsImage()
    {
        bool alreadyGetImage = true;
        foreach (var curVideoItem in curVideoItems)
        {
            // Unity's implicit bool on Object is false for destroyed objects, so a texture
            // destroyed by GetPreviewImage counts as missing.
            if (API.Instance.videoTextures[curVideoItem.ID] &&
                API.Instance.videoTextures[curVideoItem.ID] != null)
            {
                if (curVideoItem.thumbnail.texture != API.Instance.videoTextures[curVideoItem.ID])
                {
                    curVideoItem.thumbnail.texture = API.Instance.videoTextures[curVideoItem.ID];

                    curVideoItem.SetData(curVideoItem.ID, API.allVideoData.data[curVideoItem.ID]);
                }

                if (curVideoItem.thumbnail.texture != API.Instance.videoTextures[curVideoItem.ID])
                    alreadyGetImage = false;
            }
            else
            {
                alreadyGetImage = false;
            }
        }

        if (!alreadyGetImage)
        {
            StartCoroutine(Extensions.DelayInvoke(Time.deltaTime, () => { UpdatePreviewsImage(); }));
        }
    }

    /// <summary>
    /// Same polling as UpdatePreviewsImage but over the items of every group. Inactive items are
    /// ignored, and an item ID past the array end counts as missing, so the check never indexes out
    /// of range.
    /// </summary>
    public void UpdateGroupPreviewsImage()
    {
        bool alreadyGetImage = true;
        foreach (var curVideoItemsGroup in curVideoItemsGroups)
        {
            if (curVideoItemsGroup != null)
            {
                for (int i = 0; i < curVideoItemsGroup.videoItems.Length; i++)
                {
                    if (curVideoItemsGroup.videoItems[i].gameObject.activeSelf)
                    {
                        if (API.Instance.videoTextures.Length > curVideoItemsGroup.videoItems[i].ID &&
                            API.Instance.videoTextures[curVideoItemsGroup.videoItems[i].ID] &&
                            API.Instance.videoTextures[curVideoItemsGroup.videoItems[i].ID] != null)
                        {
                            if (curVideoItemsGroup.videoItems[i].thumbnail.texture !=
                                API.Instance.videoTextures[curVideoItemsGroup.videoItems[i].ID])
                            {
                                curVideoItemsGroup.videoItems[i].thumbnail.texture =
                                    API.Instance.videoTextures[curVideoItemsGroup.videoItems[i].ID];
                                curVideoItemsGroup.videoItems[i].SetData(curVideoItemsGroup.videoItems[i].ID,
                                    API.allVideoData.data[curVideoItemsGroup.videoItems[i].ID]);
                            }

                            if (curVideoItemsGroup.videoItems[i].thumbnail.texture !=
                                API.Instance.videoTextures[curVideoItemsGroup.videoItems[i].ID])
                                alreadyGetImage = false;
                        }
                        else
                        {
                            alreadyGetImage = false;
                        }
                    }
                }
            }
        }

        if (!alreadyGetImage)
        {
            API.Instance.StartCoroutine(Extensions.DelayInvoke(Time.deltaTime, () => { UpdateGroupPreviewsImage(); }));
        }
    }

    /// <summary>
    /// 更新显示的视频预览item
    /// </summary>
    public void ModifyVideoItems(int BeforeOrNext, int dataIndex)
    {
        // A slide in progress rejects the call outright, so the request is not queued.
        if (moving) return;

        if (dataIndex < 0 || dataIndex > API.Instance.videoTextures.Length - 1)
            return;


        int baseIndex = 0;
        int endIndex = baseIndex + displayVideoItemsNum;

        if (dataIndex < displayVideoItemsNum)
        {
            baseIndex = 0;
            endIndex = baseIndex + displayVideoItemsNum;
        }
        else if (dataIndex >= API.Instance.videoTextures.Length - displayVideoItemsNum)
        {
            baseIndex = -displayVideoItemsNum;
            endIndex = baseIndex + displayVideoItemsNum;
        }

        if ((baseIndex + dataIndex < 0 &&
             endIndex + dataIndex <= 0) ||
            baseIndex + dataIndex > API.allVideoData.data.Count)
            return;


        // The current items become the outgoing set; their shared parent is the root that slides
        // out below.
        if (curVideoItems != null && curVideoItems.Count > 0)
        {
            for (int j = 0; j < curVideoItems.Count; j++)
            {
                beforeVideoItems.Add(curVideoItems[j]);
            }

            curVideoItems.Clear();
        }

        curVideoItemsCenterIndex = dataIndex;

        var tempRoot = Factory.poolManager.Create("VideoItemsRoot", "Prefabs/UI/VideoItemsRoot", videoItemsRoot.transform);
        tempRoot.transform.SetParent(videoItemsRoot.transform);
        tempRoot.transform.localScale = Vector3.one;
        tempRoot.name = "CurVideoItemsRoot";

        for (int j = baseIndex; j < endIndex; j++)
        {
            try
            {
                int index = j + dataIndex;

                // Indices pulled below zero by a negative baseIndex are skipped rather than built.
                if (index < 0 || index > API.Instance.videoTextures.Length - 1)
                    continue;

                if (API.Instance.videoTextures[index] == null)
                {
                    print("视频预览图缺失 ： " + index);
                }

                VideoItem videoItem = Factory.poolManager.Create("VideoItems", "Prefabs/UI/VideoItem", tempRoot.transform).GetComponent<VideoItem>();

                curVideoItems.Add(videoItem);

                // The lambda captures this iteration's index and plays by videoId with sync on, so
                // the paired device is told too.
                videoItem.onClick = () => { ChangeToPlay((int)API.allVideoData.data[index].videoId, null, true, 0); };

                videoItem.transform.SetParent(tempRoot.transform);
                videoItem.gameObject.transform.localScale = Vector3.one;
                videoItem.gameObject.transform.localPosition = Vector3.zero;

                videoItem.SetData(index, API.allVideoData.data[index]);

                if (API.Instance.videoTextures.Length > index &&
                    API.Instance.videoTextures[index] &&
                    API.Instance.videoTextures[index] != null)
                {
                    videoItem.thumbnail.texture = API.Instance.videoTextures[index];
                }

                // Only the text before the first "——" is shown; "A——B" becomes "A".
                if (API.allVideoData.data[index].title != null && !string.IsNullOrEmpty(API.allVideoData.data[index].title))
                {
                    string allTitle = API.allVideoData.data[index].title.Replace("——", "|");
                    string[] titles = allTitle.Split('|');
                    videoItem.title.text = titles[0];
                }
            }
            catch (Exception e)
            {
                Debug.LogError("设置ICON错误：" + e);
            }
        }

        moving = true;
        // Cases -1 and 0 move the old root out toward -moveDistance and bring the new one in from
        // +moveDistance; case 1 mirrors both. Any other value leaves both roots where they are.
        switch (BeforeOrNext)
        {
            case -1:
                if (beforeVideoItems != null && beforeVideoItems.Count > 0)
                    beforeVideoItems[0].transform.parent.DOMove(
                        videoItemsRoot.transform.position - moveDistance,
                        moveDuration);
                tempRoot.transform.position = (videoItemsRoot.transform.position + moveDistance);
                tempRoot.transform.DOMove(videoItemsRoot.transform.position, moveDuration);
                break;
            case 0:
                if (beforeVideoItems != null && beforeVideoItems.Count > 0)
                    beforeVideoItems[0].transform.parent.DOMove(
                        videoItemsRoot.transform.position - moveDistance,
                        moveDuration);
                tempRoot.transform.position = (videoItemsRoot.transform.position + moveDistance);
                tempRoot.transform.DOMove(videoItemsRoot.transform.position, moveDuration);
                break;
            case 1:
                if (beforeVideoItems != null && beforeVideoItems.Count > 0)
                    beforeVideoItems[0].transform.parent.DOMove(
                        videoItemsRoot.transform.position + moveDistance,
                        moveDuration);
                tempRoot.transform.position = (videoItemsRoot.transform.position - moveDistance);
                tempRoot.transform.DOMove(videoItemsRoot.transform.position, moveDuration);
                break;
        }

        // After the tween time the outgoing items go back to the pool and their root is destroyed.
        // Only then is moving cleared, which allows the next slide.
        StartCoroutine(Extensions.DelayInvoke(moveDuration, () =>
        {
            if (beforeVideoItems != null && beforeVideoItems.Count > 0)
            {
                var destroyItemRoot = beforeVideoItems[0].transform.parent.gameObject;

                for (int i = 0; i < beforeVideoItems.Count; i++)
                {
                    if (i < beforeVideoItems.Count &&
                        beforeVideoItems[i].gameObject != null)
                    {
                        Factory.poolManager.Destory("VideoItems", beforeVideoItems[i].gameObject);
                    }
                }

                Destroy(destroyItemRoot);
                beforeVideoItems.Clear();
            }

            moving = false;

            UpdatePageTip();
        }));
    }


    /// <summary>
    /// Returns every current group to the pool and builds three fresh ones for pages dataIndex - N,
    /// dataIndex and dataIndex + N. Math.Max lets index 0 pass even when the texture array is
    /// empty.
    /// </summary>
    public void CreateInitVideoItemsGroups(int dataIndex)
    {
        if (dataIndex < 0 || dataIndex > Math.Max(0, API.Instance.videoTextures.Length - 1))
            return;


        for (int i = 0; i < curVideoItemsGroups.Count; i++)
        {
            Factory.poolManager.Destory("VideoItemsRoot", curVideoItemsGroups[i].gameObject);
        }

        curVideoItemsGroups.Clear();

        // Filled with three nulls first so the loop below can assign by index.
        curVideoItemsGroups = new List<VideoItemsGroup>();
        for (int i = 0; i < 3; i++)
        {
            curVideoItemsGroups.Add(null);
        }

        for (int i = 0; i < 3; i++)
        {
            GameObject tempRoot = Factory.poolManager.Create("VideoItemsRoot", "Prefabs/UI/VideoItemsRoot", videoItemsRoot.transform);
            tempRoot.transform.SetParent(videoItemsRoot.transform);
            tempRoot.name = "CurVideoItemsRoot";
            curVideoItemsGroups[i] = tempRoot.GetComponent<VideoItemsGroup>();
        }


        curVideoItemsGroups[0].Init(dataIndex - displayVideoItemsNum);
        curVideoItemsGroups[1].Init(dataIndex);
        curVideoItemsCenterIndex = dataIndex;
        curVideoItemsGroups[2].Init(dataIndex + displayVideoItemsNum);

        if (curVideoItemsGroups[0] != null)
        {
            curVideoItemsGroups[0].transform.localPosition = Vector3.zero - groupMoveDistance;
        }

        if (curVideoItemsGroups[1] != null)
        {
            curVideoItemsGroups[1].transform.localPosition = Vector3.zero;
        }

        if (curVideoItemsGroups[2] != null)
        {
            curVideoItemsGroups[2].transform.localPosition = Vector3.zero + groupMoveDistance;
        }

        UpdatePageTip();
    }

    /// <summary>
    /// Pages through the three groups. For -1 or 1 a new group is created past the outer group on
    /// the incoming side, and all groups slide one spacing toward the other side. When the tween
    /// ends, the group pushed out is pooled and the list is rotated, so index 0, 1 and 2 stay
    /// previous, current and next. Case 0 rebuilds at once with no animation and returns before
    /// moving is set.
    /// </summary>
    public void ModifyVideoItemsGroup(int BeforeOrNext, int dataIndex)
    {
        if (moving) return;

        if (dataIndex < 0 || dataIndex > API.Instance.videoTextures.Length - 1)
            return;


        int baseIndex = 0;
        int endIndex = baseIndex + displayVideoItemsNum;
        if ((baseIndex + dataIndex < 0 &&
             endIndex + dataIndex <= 0) ||
            baseIndex + dataIndex > API.allVideoData.data.Count)
            return;


        curVideoItemsCenterIndex = dataIndex;


        GameObject tempRoot = Factory.poolManager.Create("VideoItemsRoot", "Prefabs/UI/VideoItemsRoot", videoItemsRoot.transform);
        tempRoot.transform.SetParent(videoItemsRoot.transform);
        tempRoot.name = "CurVideoItemsRoot";

        switch (BeforeOrNext)
        {
            case -1:
                // With groupMoveDistance (1000,0,0) and group 0 at -1000, the new group starts at
                // -2000 and slides to -1000 while the others shift +1000.
                tempRoot.transform.localPosition = curVideoItemsGroups[0].transform.localPosition - groupMoveDistance;
                tempRoot.transform.DOLocalMove(curVideoItemsGroups[0].transform.localPosition, moveDuration);
                tempRoot.GetComponent<VideoItemsGroup>().Init(dataIndex - displayVideoItemsNum);
                for (int i = 0; i < curVideoItemsGroups.Count; i++)
                {
                    curVideoItemsGroups[i].transform.DOLocalMove(
                        curVideoItemsGroups[i].transform.localPosition + groupMoveDistance,
                        moveDuration);
                }

                break;
            case 0:
                Factory.poolManager.Destory("VideoItemsRoot", tempRoot);

                CreateInitVideoItemsGroups(dataIndex);
                return;
            case 1:
                tempRoot.transform.localPosition = curVideoItemsGroups[2].transform.localPosition + groupMoveDistance;
                tempRoot.transform.DOLocalMove(curVideoItemsGroups[2].transform.localPosition, moveDuration);
                tempRoot.GetComponent<VideoItemsGroup>().Init(dataIndex + displayVideoItemsNum);
                for (int i = 0; i < curVideoItemsGroups.Count; i++)
                {
                    curVideoItemsGroups[i].transform.DOLocalMove(
                        curVideoItemsGroups[i].transform.localPosition - groupMoveDistance,
                        moveDuration);
                }

                break;
        }


        moving = true;

        StartCoroutine(Extensions.DelayInvoke(moveDuration, () =>
        {
            // Cleared before the list is rotated, as one step of the same callback, so no other
            // page change can run in between.
            moving = false;

            switch (BeforeOrNext)
            {
                case -1:
                    Factory.poolManager.Destory("VideoItemsRoot", curVideoItemsGroups[2].gameObject);
                    curVideoItemsGroups.RemoveAt(2);
                    curVideoItemsGroups.Insert(0, tempRoot.GetComponent<VideoItemsGroup>());
                    break;
                case 1:
                    Factory.poolManager.Destory("VideoItemsRoot", curVideoItemsGroups[0].gameObject);
                    curVideoItemsGroups.RemoveAt(0);
                    curVideoItemsGroups.Insert(2, tempRoot.GetComponent<VideoItemsGroup>());
                    break;
            }


            UpdatePageTip();
        }));
    }

    #region UI控制

    public void UpdatePage()
    {
        // Rebuilds the three groups at the current center without sliding.
        ModifyVideoItemsGroup(0, curVideoItemsCenterIndex);
    }

    public void NextPage()
    {
        // The center is set synchronously when the move is accepted, so DownPartAssets gets the
        // new center, or the old one if the move was rejected.
        ModifyVideoItemsGroup(1, curVideoItemsCenterIndex + displayVideoItemsNum);

        API.Instance.DownPartAssets(curVideoItemsCenterIndex);
    }

    public void BeforePage()
    {
        ModifyVideoItemsGroup(-1, curVideoItemsCenterIndex - displayVideoItemsNum);

        API.Instance.DownPartAssets(curVideoItemsCenterIndex);
    }

    /// <summary>
    /// Shows the one-based current page over the number of pages, rounded up. With 20 textures, N =
    /// 6 and center 12 the text is "3/4".
    /// </summary>
    public void UpdatePageTip()
    {
        if (API.Instance.videoTextures.Length % displayVideoItemsNum ==
            0)
            pageTipText.text =
                (curVideoItemsCenterIndex / displayVideoItemsNum) + 1 + "/" +
                (API.Instance.videoTextures.Length / displayVideoItemsNum);
        else
            pageTipText.text =
                (curVideoItemsCenterIndex / displayVideoItemsNum) + 1 + "/" +
                (API.Instance.videoTextures.Length / displayVideoItemsNum + 1);
    }

    /// <summary>
    /// Shows the sphere and, if sync is set and PadNetWork exists, sends type, class, video and
    /// seek time. It then finds the data index for videoID, switches video after 0.5 s and hides
    /// the menu, moving OpenFunctionButton to the subtitle pose.
    /// </summary>
    public void ChangeToPlay(int videoID, System.Action endcall, bool sync = false, long seektime = 0)
    {
        print("----------------ChangeToPlay");

        VCR_AVP.Instance.sphere.gameObject.SetActive(true);

        if (sync)
        {
            //告诉VR端播放视频
            if (PadNetWork.Instance)
                PadNetWork.Instance.PlayVideo(curVideoTypeID,
                    curVideoClassID, videoID, seektime);
        }

        // The loop does not stop at a match, so the last matching entry wins; -1 stays if none
        // matches.
        int index = -1;
        for (int i = 0; i < API.allVideoData.data.Count; i++)
        {
            if (API.allVideoData.data[i].videoId == videoID)
                index = i;
        }

        VCR_AVP.Instance.StartCoroutine(Extensions.DelayInvoke(0.5f, () => { VCR_AVP.Instance.ChangeToOtherVideo(index, endcall); }));

        mainCanvas.SetActive(false);
        API.Instance.OpenFunctionButton.gameObject.SetActive(true);


        API.Instance.OpenFunctionButton.transform.position = VCR_AVP.Instance.subtitlePos;
        API.Instance.OpenFunctionButton.transform.rotation = VCR_AVP.Instance.subtitleRot;
    }

    /// <summary>
    /// Runs the coroutine on API.Instance rather than on this component.
    /// </summary>
    public void ChangeToOtherType(int typeIndex)
    {
        API.Instance.StartCoroutine(ChangeToOtherType(typeIndex, null));
    }


    /// <summary>
    /// Sets the type, then waits until getResult is true before reloading data through RestImage.
    /// For type 2 it fetches the classes, rebuilds the buttons and selects the current class. Any
    /// other type hides the classification bar and proceeds at once.
    /// </summary>
    public IEnumerator ChangeToOtherType(int typeIndex, System.Action callback = null)
    {
        print("------ChangeToOtherType 0：curVideoClassID  :  " + curVideoTypeID + "     ...     curVideoClassID:  " +
              curVideoClassID);


        bool getResult = false;

        curVideoTypeID = typeIndex;

        if (curVideoTypeID == 2)
        {
            print("------切换的分类为 全景视频分类，全景视频有子分类");
            //全景视频类型下，额外在顶部显示一个视频分类的切换UI
            classificationScrollRect.gameObject.SetActive(true);
            //获取当前视频类型下的视频分类信息；
            API.Instance.GetServerVideoClassificationData(() =>
            {
                print("------动态获取全景视频下的子分类成功，准备开始清除旧分类按钮");
                //动态生成分类按钮
                if (videoClassificationToggles != null)
                {
                    for (int i = 0; i < videoClassificationToggles.Count; i++)
                    {
                        Destroy(videoClassificationToggles[i].gameObject);
                    }

                    videoClassificationToggles.Clear();
                }

                print("------清除掉了旧的分类按钮，准备新建子分类按钮");

                videoClassificationToggles = new List<Toggle>();
                for (int i = 0; i < API.Instance.allViewVideoClassificationDataMessage.data.Length; i++)
                {
                    // Entries with cid 11 get no button; the selection loop below skips them the
                    // same way.
                    if (API.Instance.allViewVideoClassificationDataMessage.data[i].cid != 11)
                        DynamicCreateVideoClassificationButton(
                            API.Instance.allViewVideoClassificationDataMessage.data[i]);
                }

                print("------新建子分类按钮完成");

                if (curVideoClassID == -1)
                    curVideoClassID = Array.Find(API.Instance.allViewVideoClassificationDataMessage.data, d => d.cid != 11).cid;

                print("------ChangeToOtherType");

                // toggleIndex advances only for entries that got a button, so it stays aligned
                // with videoClassificationToggles, which were created in this order with the same
                // filter.
                for (int i = 0, toggleIndex = 0; i < API.Instance.allViewVideoClassificationDataMessage.data.Length; i++)
                {
                    if (API.Instance.allViewVideoClassificationDataMessage.data[i].cid == 11) continue;
                    if (curVideoClassID == API.Instance.allViewVideoClassificationDataMessage.data[i].cid)
                    {
                        print("----------有对应的小分类ID");
                        if (videoClassificationToggles[toggleIndex].gameObject.activeInHierarchy)
                        {
                            // Turning the toggle on fires its listener, which calls
                            // ChangeToOtherClass and so RestImage. An inactive toggle would not
                            // react to the UI, so the class is changed directly instead.
                            videoClassificationToggles[toggleIndex].isOn = true;
                        }
                        else
                            ChangeToOtherClass(curVideoClassID);
                    }
                    toggleIndex++;
                }

                getResult = true;
            });
        }
        else
        {
            classificationScrollRect.gameObject.SetActive(false);
            getResult = true;
        }


        // The callback above may come later, so this polls every 0.1 s until it has run.
        while (!getResult)
        {
            yield return new WaitForSeconds(0.1f);
        }

        print("------ChangeToOtherType 成功，刷新对应资源：curVideoClassID  :  " + curVideoTypeID +
              "     ...     curVideoClassID:  " +
              curVideoClassID);

        RestImage(() =>
        {
            print("------ChangeToOtherType 成功，刷新对应资源成功，curVideoClassID  :  " + curVideoTypeID +
                  "     ...     curVideoClassID:  " +
                  curVideoClassID);


            if (callback != null)
            {
                print("----------ChangeToOtherType callback不等于空，执行");
                callback.Invoke();
            }
        });
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fetches video data for the current type and class, then destroys every cached texture. It
    /// nulls the array so GetPreviewImage reallocates it to the new data count, rebuilds the groups
    /// at index 0 and starts the file download. The callback runs when that download reports back.
    /// </summary>
    private void RestImage(System.Action callback = null)
    {
        API.Instance.GetServerMultipleTypeVideoData(() =>
        {
            if (API.Instance.videoTextures != null)
            {
                for (int i = 0; i < API.Instance.videoTextures.Length; i++)
                {
                    GameObject.Destroy(API.Instance.videoTextures[i]);
                }
            }
            API.Instance.videoTextures = null;
            GetPreviewImage();
            CreateInitVideoItemsGroups(0);
            UpdatePreviewsImage();
            UpdateGroupPreviewsImage();
            FileManager.Instance.DoDownLoadFile(() =>
            {
                Resources.UnloadUnusedAssets();
                callback?.Invoke();
            });
            Resources.UnloadUnusedAssets();
        });
    }

    /// <summary>
    /// Adds one toggle under classificationPanel that switches to its cid when turned on and shows
    /// nameCn. Toggles are appended, so list order follows creation order.
    /// </summary>
    void DynamicCreateVideoClassificationButton(AllViewVideoClassificationData allViewVideoClassificationData)
    {
        GameObject button = Instantiate(Resources.Load<GameObject>("Prefabs/UI/ClassificationButton"));
        button.transform.SetParent(classificationPanel.transform);
        button.transform.localPosition = Vector3.zero;
        button.transform.localScale = Vector3.one;

        Toggle toggle = button.GetComponentInChildren<Toggle>();
        toggle.group = classificationPanel;
        toggle.onValueChanged.AddListener((bool boo) =>
        {
            if (boo)
                ChangeToOtherClass(allViewVideoClassificationData.cid);
        });
        button.GetComponentInChildren<TextMeshProUGUI>().text = allViewVideoClassificationData.nameCn;

        videoClassificationToggles.Add(toggle);
    }

    public void ChangeToOtherClass(int classID)
    {
        // The new class takes effect through RestImage, which reloads the data for the current
        // type with it.
        curVideoClassID = classID;
        
        print("-----------curVideoClassID: "+ curVideoClassID);
        
        RestImage();
    }

    /// <summary>
    /// Scrolls the classification list by one screen. If the rect is 600 high with 6 visible, each
    /// item is 100. Stepping from 6 gives 12, clamped to a child count of 10, so content moves to
    /// (10 - 6) * 100 = 400.
    /// </summary>
    public void NextOrAfterClassification(bool next)
    {
        float scrollRectHeight = classificationScrollRect.GetComponent<RectTransform>().rect.height;

        //总高度/该区域能显示的最大的item数量= 单个item的高度
        float singleItemHeight = scrollRectHeight / singleShowItemMaxNum;

        int newItemIndex;
        if (next)
        {
            newItemIndex = curItemIndex + singleShowItemMaxNum;
        }
        else
            newItemIndex = curItemIndex - singleShowItemMaxNum;

        curItemIndex = Mathf.Clamp(newItemIndex, singleShowItemMaxNum,
            classificationScrollRect.content.childCount);

        classificationScrollRect.content.DOLocalMoveY((curItemIndex - singleShowItemMaxNum) * singleItemHeight, 0.2f);
    }

    /// <summary>
    /// The change runs through a coroutine on API.Instance after delayTime.
    /// </summary>
    public void SetInputMaskActive(float delayTime, bool active)
    {
        API.Instance.StartCoroutine(Extensions.DelayInvoke(delayTime, () =>
        {
            print("----------------输入遮罩 ：  " + active.ToString());
            inputMask.SetActive(active);
        }));
    }

    /// <summary>
    /// videoType is one-based. If its toggle is visible, turning it on lets the toggle listener
    /// change the type, and callback is not used. Otherwise the coroutine runs directly and invokes
    /// callback when done.
    /// </summary>
    public void TypeAndUISync(int videoType, System.Action callback = null)
    {
        if (MenuManager.Instance.tyipeToggles[videoType - 1].gameObject.activeInHierarchy)
        {
            print("-----PAD端操作 ： 返回桌面,保持Type和UI同步");
            MenuManager.Instance.tyipeToggles[videoType - 1].isOn = true;
        }
        else
        {
            print("-----PAD端操作 ： 后台同步，保持Type和UI同步");
            API.Instance.StartCoroutine(MenuManager.Instance.ChangeToOtherType(videoType, () =>
            {
                if (callback != null)
                {
                    callback.Invoke();
                }
            }));
        }
    }

    #endregion
}
