using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using HVR.IO;
using HVRCORE;
using Newtonsoft.Json;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using System.IO;
using System.Linq;
using Text = UnityEngine.UI.Text;

public class VCR_AVP : MonoBehaviour
{
    private static VCR_AVP instance;
    public Transform sphere;
    public Transform sphereBlack;
    public float sphereBlackDuration = 0.7f;
    public Transform cam;

    // ReSharper disable RedundantDefaultMemberInitializer
    public MediaPlayer.FileLocation _location = MediaPlayer.FileLocation.AbsolutePathOrURL;
    public MediaPlayer avp;
    public MediaPlayer avpAudio;
    private int myIndex = 0;

    public int curPlayIndex;
    private int length;
    public int max;

    private GameObject subtitleObject;
    public GameObject subtitleField;
    private GameObject textObject;
    private GameObject text;
    public List<string> subtitleList;
    public int curSubTitleIndex = 0;
    
    public VideoDataZ CurrentVideoInfo;

    [HideInInspector]
    public ScreenProtetionConfig screenProtetionConfig;

    // ReSharper disable once InconsistentNaming
    public static VCR_AVP Instance
    {
        get
        {
            // Lazily found in the scene and cached after the first lookup.
            if (instance == null) instance = FindObjectOfType<VCR_AVP>();

            return instance;
        }
    }
    

    public void GetCam()
    {
        // For input 0, the left camera is preferred and the single camera is used otherwise. If a
        // lookup fails, a previously found cam is kept.
        if (InputManager.Instance.curInputIndex == 0)
        {
            if (GameObject.Find("HVRCamera/Left Camera")!=null)
            {
                Instance.cam = GameObject.Find("HVRCamera/Left Camera").transform;
            }

            if (Instance.cam == null)
            {
                Instance.cam = GameObject.Find("HVRCamera/Single Camera").transform;
            }
        }
        else
        {
            if (GameObject.Find("SKY_Player/Main Camera")!=null)
            {
                Instance.cam = GameObject.Find("SKY_Player/Main Camera").transform;
            }
        
            if (Instance.cam == null)
            {
                Instance.cam = GameObject.Find("SKY_Player/Main Camera").transform;
            }
        }
    }
    public int selectedIndex
    {
        get { return myIndex; }
        set
        {
            // Values at or past the end wrap to 0. Negative values are not checked.
            if (value >= API.allVideoData.data.Count)
            {
                myIndex = 0;
            }
            else
            {
                myIndex = value;
            }
        }
    }
    public void PlayOnStart()
    {
        try
        {
            // Reads the handoff file from the persistent data path. It is deleted after use so a
            // later start does not resume again. A missing file reads as empty and plays from
            // index selectedIndex, language 0. Any exception falls back to a plain Play().
            var path = Path.Combine(GetAndroidContextInternalFilesDir(), "unity_interaction.txt");
            PlayWithAndroidContinueVideo(FileRead(path));
            File.Delete(path);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            Play();
        }
    }
    public bool SeekSetting = false;

    public int SeekSetTime = 0;

    public float currentTime = 0;
    
    /// <summary>
    /// Maps k into [0, Count) for k in [-Count, 2*Count). With Count 5, -1 gives 4 and 6 gives 1.
    /// An empty list makes the final % throw.
    /// </summary>
    private int mod(int k)
    {
        if (k < 0)
        {
            k += API.allVideoData.data.Count;
        }

        if (k >= API.allVideoData.data.Count)
        {
            k -= API.allVideoData.data.Count;
        }

        return k % API.allVideoData.data.Count;
    }

    private void Awake()
    {
        if (sphere == null) sphere = GameObject.Find("360SphereVideo/Sphere").transform;
        // Needs an object tagged "AVProPlayer" with a MediaPlayer. The event listener is added
        // once here.
        avp = GameObject.FindGameObjectWithTag("AVProPlayer").GetComponent<MediaPlayer>();
        subtitleObject = Resources.Load("Subtitle") as GameObject;
        subtitleField = Instantiate(subtitleObject);
        textObject = Resources.Load("Text") as GameObject;

        avp.Events.AddListener(OnMediaPlayerEvent);
        subtitlePos = new Vector3(0f, -2f,5f);
        subtitleRot = Quaternion.Euler(10, 0, 0);
    }

    //字幕位置旋转
    [HideInInspector]
    public Vector3 subtitlePos;
    [HideInInspector]
    public Quaternion subtitleRot;
    public void SetToCamForward(Transform target, Vector3 posOffset)
    {
        Instance.GetCam();
        // Placed 5 units along the camera's forward from the world origin, plus posOffset, not
        // from the camera's position.
        target.position = cam.forward * 5f + posOffset;
        target.rotation = HVRLayoutCore.m_LeftCamObj ? HVRLayoutCore.m_LeftCamObj.rotation : HVRLayoutCore.m_SingleCtrObj.rotation;
    }

    GameObject GetCamCenter()
    {
        return GameObject.Find("Camera Center");
    }

    void SetForCamChild(Transform t, Vector3 pos, Vector3 rot)
    {
        GameObject camcenter = GetCamCenter();
        if(camcenter)
        {
            t.parent = camcenter.transform;
            t.localPosition = pos; t.localEulerAngles = rot;
        }
    }

    public bool stalled = false;

    public void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.FinishedPlaying:
                // Reaching the end always advances to the next video, wrapping to the first one.
                print("--------------------------FinishedPlaying");
                Next();
                break;
            case MediaPlayerEvent.EventType.Stalled:
                // The loading tip only appears for stalls during playback. The pause sync is sent
                // either way.
                if (!mp.Control.IsPaused()) Stalled();
                PadNetWork.Instance.PlayOrPauseSync(false);
                break;
            case MediaPlayerEvent.EventType.Unstalled:
                UnStalled();
                PadNetWork.Instance.PlayOrPauseSync(true);
                break;
            case MediaPlayerEvent.EventType.FinishedSeeking:
                // padSyncPlay is cleared once the resume sync is sent, so later seeks do not send
                // it again.
                if (PadNetWork.Instance.padSyncPlay)
                {
                    StartCoroutine(mp.Control.IsPlaying().DelayInvoke(() =>
                    {
                        print("--------------Seek完成并开始播放。");
                        PadNetWork.Instance.PlayOrPauseSync(true); 
                        PadNetWork.Instance.padSyncPlay = false;
                    }));
                }
                break;
            case MediaPlayerEvent.EventType.ResolutionChanged:
                break;
            case MediaPlayerEvent.EventType.StartedSeeking:
                break;
        }
    }

    public void InitApp(bool playWithAndroidContinueVideo)
    {
        Instance.GetCam();
        // The subtitle offset is rotated by the camera's current rotation, so it starts in front
        // of the viewer.
        Instance.subtitleField.transform.localPosition = Instance.cam.rotation * subtitlePos;
        Instance.subtitleField.transform.localRotation = subtitleRot;
        API.Instance.curState = 1;
        if (playWithAndroidContinueVideo) PlayOnStart();
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G)) StartCoroutine(TestChange());

        if (subtitleList == null ||subtitleList.Count <1)
        {
            return;
        }
        SetSubtitle(Time(), subtitleList);
    }

    public void LoadSubtitleIndex()
    {
        // With both values at zero there is nothing to skip, so the scan is not run.
        if (currentTime == 0 && curSubTitleIndex == 0) return;
        // Skips every entry whose end time is at or before currentTime. After a resume or seek,
        // display then starts at the first entry still running.
        while (currentTime >= timeConverter(subtitleList[curSubTitleIndex], 2))
        {
            curSubTitleIndex++;
        }
    }

    private void SetSubtitle(long currentTime, List<string> subtitleList)
    {
        // Any exception is swallowed. Once curSubTitleIndex passes the last entry, indexing throws
        // every frame, so nothing more is shown until the index is reset.
        try
        {
            if (stalled || API.Instance.curState != (int)CurState.PLAY)
            {
                return;
            }
            
            if (curSubTitleIndex == 0 && currentTime != 0)
            {
                LoadSubtitleIndex();
            }

            // The end check runs before the start check. An entry that has already ended is
            // dropped and the index moves on one entry per frame, without its text being shown.
            if (currentTime >= timeConverter(subtitleList[curSubTitleIndex], 2))
            {
                Destroy(text);
                curSubTitleIndex++;
                return;
            }

            if (currentTime >= timeConverter(subtitleList[curSubTitleIndex], 1))
            {
                // Text is only created while no object tagged "Subtitle" exists. This stops a new
                // text object from being added each frame while an entry is on screen.
                if (GameObject.FindGameObjectsWithTag("Subtitle").Length == 0)
                {
                    text = Instantiate(textObject, subtitleField.transform);
                    // The shown text is the last comma-separated field, so a comma inside the text
                    // keeps only the part after it.
                    text.GetComponent<Text>().text = subtitleList[curSubTitleIndex].Split(',')[subtitleList[curSubTitleIndex].Split(',').Length - 1];
                }
            }
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    public void GetSubtitle()
    {
        curSubTitleIndex = 0;
        // The list and index are reset before any early return, so subtitles from the previous
        // video never carry over.
        subtitleList = new List<string>();
        
        //判断当前视频是否有字幕，如果没有直接返回
        if (!API.Instance.CheckHaveSubtilt(selectedIndex))
        {
            print("字幕列表为空，视频ID为：" + API.allVideoData.data[selectedIndex].videoId);
            return;
        }   
        
        print("selectedIndex : " + selectedIndex);
        
        //原本字幕判断逻辑：如果没有上个视频对应字幕语言，那么切换成数据列表中第0个字幕
        if (string.IsNullOrEmpty(DataManager.Instance.curLanguage))
        {
            for (int i = 0; i < API.allVideoData.data[selectedIndex].videoDetailList.Count; i++)
            {
                print("lang: " +API.allVideoData.data[selectedIndex].videoDetailList[i].lang+ "    ;   CurLange  : " + DataManager.Instance.curLanguage);
                if (API.allVideoData.data[selectedIndex].videoDetailList[i].lang == DataManager.Instance.curLanguage)
                {
                    if (!string.IsNullOrEmpty(API.allVideoData.data[selectedIndex].videoDetailList[i].subTitleUrl))
                    {
                        DataManager.Instance.SetCurLanguage(DataManager.Instance.curLanguage);
                        print("当前视频Index  ： " + selectedIndex + ",当前字幕语言Index为 ： "+DataManager.Instance.curLanguageIndex + "语言类型  ： " + API.allVideoData.data[selectedIndex].videoDetailList[DataManager.Instance.curLanguageIndex].lang);
                        subtitleList = API.Instance.GetSubtitle(API.allVideoData.data[selectedIndex].videoDetailList[DataManager.Instance.curLanguageIndex].subTitleUrl);
                        return;
                    }
                }
            }

                
            print("字幕列表无对应上个视频的语言类型切换成0，视频ID为：" + API.allVideoData.data[selectedIndex].videoId);
            DataManager.Instance.SetCurLanguage(API.allVideoData.data[selectedIndex].videoDetailList[0].lang);
            subtitleList =
                API.Instance.GetSubtitle(API.allVideoData.data[selectedIndex].videoDetailList[0].subTitleUrl);
        }
        else if (API.allVideoData.data[selectedIndex].videoDetailList.Count > DataManager.Instance.curLanguageIndex && !string.IsNullOrEmpty(API.allVideoData.data[selectedIndex].videoDetailList[DataManager.Instance.curLanguageIndex].subTitleUrl))
        {
            
            subtitleList =
                API.Instance.GetSubtitle(API.allVideoData.data[selectedIndex].videoDetailList[DataManager.Instance.curLanguageIndex].subTitleUrl);
        }
        else
        {
            int index = -1;
            print("字幕列表无对应上个视频的语言类型切换成0，视频ID为：" + API.allVideoData.data[selectedIndex].videoId);
            // Falls back to the last detail entry that has a subtitle URL. When none has one, no
            // subtitles are loaded.
            for (int i = 0; i < API.allVideoData.data[selectedIndex].videoDetailList.Count; i++)
            {
                if (!string.IsNullOrEmpty(API.allVideoData.data[selectedIndex].videoDetailList[i].subTitleUrl))
                    index = i;
            }

            if (index == -1) return;
            DataManager.Instance.SetCurLanguage(API.allVideoData.data[selectedIndex].videoDetailList[index].lang);
            subtitleList =
                API.Instance.GetSubtitle(API.allVideoData.data[selectedIndex].videoDetailList[index].subTitleUrl);
        }

        Instance.GetCam();
        Instance.subtitleField.transform.localPosition = subtitlePos + Vector3.down;
        Instance.subtitleField.transform.localRotation = subtitleRot;
    }

    public void ClearSubtitle()
    {
        var oriSubtitleField = GameObject.FindGameObjectsWithTag("Subtitle");
        if (oriSubtitleField == null) 
        { 
            return;
        }

        foreach (var obj in oriSubtitleField)
        {
            Destroy(obj);
        }
    }

    /// <summary>
    /// 转换为毫秒级时间函数
    /// </summary>
    /// <param name="time">时间：ex: "00:00:44.78"</param>
    /// <param name="index">很多时间，索引</param>
    /// <returns></returns>
    private double timeConverter(string time, int index)
    {
        // Index selects a comma-separated field of a subtitle entry. SetSubtitle uses field 1 as
        // the start time and field 2 as the end time, each in "hh:mm:ss.ff" form. int.Parse throws
        // on a field that does not match.
        var hour = int.Parse(time.Split(',')[index].Split(':')[0]);
        var minute = int.Parse(time.Split(',')[index].Split(':')[1]);
        var second = int.Parse(time.Split(',')[index].Split(':')[2].Split('.')[0]);
        // The fraction is read as hundredths, times 10, plus 500 ms. TimeSpan carries overflow
        // into seconds, so "00:00:44.78" gives 44 s + 1280 ms = 45280 ms.
        var millisecond = int.Parse(time.Split(',')[index].Split('.')[1]) * 10 + 500;

        var result = new TimeSpan(0, hour, minute, second, millisecond);

        return result.TotalMilliseconds;
    }
    
    public void GetMenuPreviewImage()
    {
        // Only previews within 6 places of the selected id are kept. Textures outside that window
        // are cleared, and UnloadUnusedAssets then frees them.
        int amount = 6; //用于解决中删除不需要显示封面的图片显示
        if (Function.Instance)
        {
            for (int i = 0; i < API.allVideoData.data.Count; i++)
            {
                if (i < Function.selectedid - amount || i > Function.selectedid + amount)
                {
                    if (i >= 0 && i < API.allVideoData.data.Count)
                    {
                        if ((API.Instance.videoTextures != null) && (i < API.Instance.videoTextures.Length) && (API.Instance.videoTextures[i] != null)) API.Instance.videoTextures[i] = null;
                    }
                }
            }
            
            for (int i = Function.selectedid - amount; i <= Function.selectedid + amount; i++)
            {
                if (i >= 0 && i < API.allVideoData.data.Count)
                {
                    var index = i;
                    StartCoroutine(
                        (Mathf.Abs(index - Function.selectedid) * 0.33f).DelayInvoke(() =>
                        {
                            StartCoroutine(API.Instance.GetImage(API.allVideoData.data[index].image,
                                index, () =>
                                {
                                    if (Function.Instance)
                                    {
                                        Function.Instance.UpdatePreviewsImage();
                                    }
                                }));
                        }));
                }
            }
        }
        else
        {
            for (int i = 0; i < API.allVideoData.data.Count; i++)
            {
                if (i < Function.selectedid - amount || i > Function.selectedid + amount)
                {
                    if (i >= 0 && i < API.allVideoData.data.Count)
                    {
                        if ((API.Instance.videoTextures != null) && (i < API.Instance.videoTextures.Length) && (API.Instance.videoTextures[i] != null)) API.Instance.videoTextures[i] = null;
                    }
                }
            }
            for (int i = Function.selectedid - amount; i <= Function.selectedid + amount; i++)
            {
                if (i >= 0 && i < API.allVideoData.data.Count)
                {
                    var index = i;
                    StartCoroutine(
                        (Mathf.Abs(index - Function.selectedid) * 0.33f).DelayInvoke(() =>
                        {
                            StartCoroutine(API.Instance.GetImage(API.allVideoData.data[index].image,
                                index, () =>
                                {
                                    if (Function.Instance)
                                    {
                                        Function.Instance.UpdatePreviewsImage();
                                    }
                                }));
                        }));
                }
            }
        }

        Resources.UnloadUnusedAssets();
        if (Function.Instance) Function.Instance.UpdatePreviewsImage();
    }


    public void PlayWithAndroidContinueVideo(string text)
    {

        if (API.allVideoData.data.Count < 1)
        {
            Debug.LogError("没有有效的视频数据");
            //为了小窗幕也能正常运行
        }
        if (!string.IsNullOrEmpty(text))
        {
            screenProtetionConfig = null;
            screenProtetionConfig = JsonConvert.DeserializeObject<ScreenProtetionConfig>(text);
            string videoID = screenProtetionConfig.videoId;

            foreach (var info in API.allVideoData.data)
            {
                if (long.Parse(videoID) == info.videoId)
                {
                    selectedIndex = API.allVideoData.data.IndexOf(info);

                    CurrentVideoInfo = info;
                    curPlayIndex = selectedIndex;

                    // The handoff values are strings. A malformed id or time makes Parse throw,
                    // which PlayOnStart catches. When no id matches, selectedIndex keeps its old
                    // value.
                    currentTime = int.Parse(screenProtetionConfig.currentTime);
                    break;
                }

            }

            var index = 0;
            // Defaults to language 0 when no entry matches. When several match, the last one wins.
            for (int i = 0; i < API.allVideoData.data[selectedIndex].videoDetailList.Count; i++)
            {
                if (screenProtetionConfig.lang == API.allVideoData.data[selectedIndex].videoDetailList[i].lang)
                {
                    index = i;
                }
            }

            DataManager.Instance.SetCurLanguage(index);
            SetVideoPath(selectedIndex, index);

            print("安卓端视频ID为： " + screenProtetionConfig.videoId + "安卓端语言为： " + screenProtetionConfig.lang + "；安卓端已播放的时间为： " + currentTime);

            // Play() sets currentTime to 0, so it is set again after Play and then passed to the
            // seek.
            Play();

            currentTime = int.Parse(screenProtetionConfig.currentTime);
            StartCoroutine(SetSeek(currentTime));
        }
        else
        {
            SetVideoPath(selectedIndex, 0);
            Play();
        }
    }

    public void SetVideoPath(int videoID, int langIndex)
    {
        avp.m_VideoPath = GetVideoPathByIndex(videoID, langIndex);
    }

    public long Time()
    {
        // Milliseconds, truncated to a whole number. The subtitle timing compares against this
        // value.
        return (long) avp.Control.GetCurrentTimeMs();
    }

    public void Play()
    {
        // Play clears the stall state, resets currentTime to 0, and sets the state to PLAY before
        // opening. Callers that resume must set currentTime again afterwards.
        stalled = false;
        if (Function.Instance) Function.Instance.loadingRotateIcon.gameObject.SetActive(false);
        currentTime = 0;
        PadNetWork.Instance.firstDelay = true;
        API.Instance.curState = (int)CurState.PLAY;
        OnOpenVideoFile();
    }
    
    public void OnOpenVideoFile()
    {
        if (string.IsNullOrEmpty(avp.m_VideoPath)) avp.m_VideoPath = GetVideoPathByIndex(selectedIndex, 0);
        
        if (string.IsNullOrEmpty(avp.m_VideoPath))
        {
            avp.CloseVideo();
            if (avpAudio) avpAudio.CloseVideo();
            return;
        }
        // A downloaded local copy takes priority over the network path. Its name is looked up by
        // videoId in localVideoName.
        if (API.Instance.localVideoName != null && API.Instance.localVideoName.Count > 0 && API.Instance.CheckVideoLocalHas(API.allVideoData.data[selectedIndex].videoId.ToString()))
        {
            avp.m_VideoPath = Instance.GetAndroidContextInternalFilesDir() + API.Instance.localVideoName[API.allVideoData.data[selectedIndex].videoId.ToString()];
            if (avpAudio) avpAudio.m_VideoPath = Instance.GetAndroidContextInternalFilesDir() + API.Instance.localVideoName[API.allVideoData.data[selectedIndex].videoId.ToString()];
            print("本地存在视频文件 ： " + avp.m_VideoPath);
            if (avpAudio) LoadVideosByPath(avp.m_VideoPath, avpAudio.m_VideoPath, false);
            else LoadVideosByPath(avp.m_VideoPath, avp.m_VideoPath, false);
            return;
        }

        print("本地不存在视频文件，走网络 ： " + avp.m_VideoPath);
        // Only paths containing "http" are opened as URLs. Other paths are opened relative to the
        // StreamingAssets folder.
        if (avp.m_VideoPath.Contains("http")) { if (avpAudio) LoadVideosByPath(avp.m_VideoPath, avpAudio.m_VideoPath); else LoadVideosByPath(avp.m_VideoPath, avp.m_VideoPath); }
        else { if (avpAudio) LoadVideosByPath(avp.m_VideoPath, avpAudio.m_VideoPath, false); else LoadVideosByPath(avp.m_VideoPath, avp.m_VideoPath, false); }
    }

    public void LoadVideosByPath(string videoPath, string audioPath, bool bURL = true)
    {
        StartCoroutine(PlayVideoAndAudio(videoPath, audioPath, bURL));
    }
    /// <summary>
    /// 视频播放流程
    /// </summary>
    IEnumerator PlayVideoAndAudio(string videoPath, string audioPath, bool bURL = true)
    {
        if (avp != null)
        {
            var _nextVideoLocation = MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder;
            if (bURL) _nextVideoLocation = MediaPlayer.FileLocation.AbsolutePathOrURL;
            // Subtitles are loaded before opening, so the list matches the video being opened.
            GetSubtitle();
            // 无缓存流程
            if (!avp.OpenVideoFromFile(_nextVideoLocation, videoPath, true))
            {
                Debug.LogError("Failed to open video!");
            }
            else
            {
                avp.Play();
                print("  avp.Play();");
            }
        }

        yield return null;
    }

    public void LoadAudio(string audioPath)
    {
        StartCoroutine(LoadAudioD(audioPath));
    }

    public IEnumerator LoadAudioD(string audioPath)
    {
        if (!string.IsNullOrEmpty(audioPath))
        {
            if (!avpAudio.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, audioPath, false))
            {
                Debug.LogError("Failed to open videoAudio!");
            }
            else
            {
                // The main player's own audio is muted because the sound comes from avpAudio from
                // here on.
                avp.Control.MuteAudio(true);
                avp.Pause();
                if (avpAudio) avpAudio.Play();
                yield return new WaitForSeconds(0.1f);
                if (avpAudio) avpAudio.Pause();
                yield return new WaitForSeconds(0.3f);

                // The audio player is held paused and re-seeked every 0.1 s until it is within
                // 1000 ms of the video. Both players are only resumed after that.
                while (Mathf.Abs(avp.Control.GetCurrentTimeMs() - avpAudio.Control.GetCurrentTimeMs()) > 1000)
                {
                    if (avpAudio) avpAudio.Control.Seek(avp.Control.GetCurrentTimeMs());
                    yield return new WaitForSeconds(0.1f);
                }

                avp.Play();
                if (avpAudio) avpAudio.Play();
                print("111avp.Info.GetDurationMs:   " + avp.Info.GetDurationMs() + "  ; avp.Info.GetCurrentTimeMs()" +  avp.Control.GetCurrentTimeMs());
                print("111avpAudio.Info.GetDurationMs:   " + avpAudio.Info.GetDurationMs() + "  ; avpAudio.Info.GetCurrentTimeMs()" +  avpAudio.Control.GetCurrentTimeMs());
            }
        }
        else
        {
            // With no separate audio track, sound comes from the main player and the audio player
            // is muted.
            avp.Control.MuteAudio(false);
            if (avpAudio) avpAudio.Control.MuteAudio(true);
        }
    }

    public IEnumerator ChangeToOtherLangVideoURL(string videoPath)
    {
        if (!string.IsNullOrEmpty(videoPath))
        {
            // The position is taken before the new file is opened, and then restored to within
            // 1000 ms.
            var curTimeMS = avp.Control.GetCurrentTimeMs();
            avp.Pause();
            if (!avp.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoPath, false))
            {
                Debug.LogError("Failed to open videoAudio!");
            }
            else
            {
                
                while (Mathf.Abs(avp.Control.GetCurrentTimeMs() - curTimeMS) > 1000)
                {
                    avp.Control.Seek(curTimeMS);
                    yield return new WaitForSeconds(0.1f);
                }

                avp.Play();
            }
        }
        else
        {
            Debug.LogError("videoPath is Null");
        }
    }

    public IEnumerator SetSeek(float seekToTime)
    {
        // The player runs briefly and then pauses before seeking, so the seek lands on opened
        // media.
        yield return new WaitForSeconds(0.1f);
        avp.Play();
        yield return new WaitForSeconds(0.1f); 
        avp.Pause();
        // Seeks are repeated every 0.1 s until the player is within 1000 ms of the target.
        // seekToTime is in milliseconds.
        while (Mathf.Abs(avp.Control.GetCurrentTimeMs() - seekToTime) > 1000)
        {
            avp.Control.Seek(seekToTime);
            yield return new WaitForSeconds(0.1f);
        }
        print("Seek To : " + seekToTime);
        avp.Play();
    }
    public void Pause()
    {
        if (Function.Instance && Function.Instance.curTipText) Function.Instance.SetCurTip("已暫停");
        avp.Control.Pause();
        if (avpAudio) avpAudio.Control.Pause();
    }

    public void ContinuePlay()
    {
        UIManager.ClosePanel("PausePanel", true);

        avp.Control.Play();
        if (avpAudio) avpAudio.Control.Play();
        if (Function.Instance && Function.Instance.curTipText) Function.Instance.SetCurTip("");
    }

    public void Replay()
    {
        // Both players are rewound before Play reopens the file, and subtitle state starts from
        // the first entry.
        currentTime = 0;
        curSubTitleIndex = 0;
        ClearSubtitle();
        curSubTitleIndex = 0;
        avp.Control.Rewind();
        if (avpAudio) avpAudio.Control.Rewind();
        Play();
    }

    public void Next()
    {
        // Wraps past the last video to index 0. Previous wraps below 0 to the last index.
        selectedIndex = selectedIndex + 1 > (API.allVideoData.data.Count - 1) ? 0 : selectedIndex + 1;
        Function.SelectedId = selectedIndex;
        MenuManager.Instance.ChangeToPlay((int) API.allVideoData.data[selectedIndex].videoId, null, true, 0L);
    }

    public void Previous()
    {
        selectedIndex = selectedIndex - 1 < 0 ? API.allVideoData.data.Count - 1 : selectedIndex - 1;
        Function.SelectedId = selectedIndex;
        MenuManager.Instance.ChangeToPlay((int) API.allVideoData.data[selectedIndex].videoId, null, true, 0L);
    }

    /// <summary>
    /// 切换其他视频
    /// </summary>
    /// <param name="OtherVideoIndex"></param>
    /// <param name="endcall"></param>
    public void ChangeToOtherVideo(int OtherVideoIndex, Action endcall)
    {
        Destroy(GameObject.FindGameObjectWithTag("Function"));
        if (API.Instance.OpenFunctionButton)API.Instance.OpenFunctionButton.gameObject.SetActive(true);
        // The players are only closed when the target differs, so re-selecting the current video
        // does not tear it down.
        if (selectedIndex != OtherVideoIndex)
        {
            avp.Control.Stop();
            avp.Control.CloseVideo();
            if (avpAudio)
            {
                avpAudio.Control.Stop();
                avpAudio.Control.CloseVideo();
            }
        }

        selectedIndex = OtherVideoIndex;
        Function.SelectedId = selectedIndex;
        curPlayIndex = selectedIndex;

        CurrentVideoInfo = API.allVideoData.data[selectedIndex];

        // With dataType 2, the file paths come from a server request. Play and endcall then run
        // only inside its callback.
        if (API.Instance.dataType == 2)
        {
            API.Instance.GetServerVideoDetailData(MenuManager.Instance.curVideoTypeID,
                (int) API.allVideoData.data[selectedIndex].videoId, (curVideoDetial) =>
                {
                    print("已获取视频详细信息，视频详细信息ID： " + curVideoDetial.data.id + " ;   视频详细title: " + curVideoDetial.data.title);
                    int type = 0;
                    int bitrate = 0;
                    if (MenuManager.Instance.curVideoTypeID == (int) VideoType.Video2D)
                    {
                        type = 10;
                        bitrate = 8000;
                    }
                    else
                    {
                        type = 1;
                        bitrate = 8000;
                    }

                    // Picks the file with type 10 for 2D, or type 1 otherwise, at bitrate 8000.
                    // The last match wins. A subtitle file overwrites detail entry 0's subtitle
                    // URL.
                    for (int i = 0; i < curVideoDetial.data.files.Count; i++)
                    {
                        if (curVideoDetial.data.files[i].type == type && curVideoDetial.data.files[i].bitrate == bitrate)
                        {
                            avp.m_VideoPath = API.Instance.resDoMainPath +
                                              curVideoDetial.data.files[i].filePath;
                        }
                        
                        if ( curVideoDetial.data.files[i].type == (int)VideoFileType.Subtile)
                        {
                            CurrentVideoInfo.videoDetailList[0].subTitleUrl = API.Instance.resDoMainPath + curVideoDetial.data.files[i].filePath;
                            API.allVideoData.data[selectedIndex].videoDetailList[0].subTitleUrl =
                                API.Instance.resDoMainPath + curVideoDetial.data.files[i].filePath;
                        }
                    }

                    API.Instance.DownPartAssets(selectedIndex);
                    ClearSubtitle();
                    Play();
                    if ( endcall != null)
                    {
                        endcall();
                    }
                });
        }
        else
        {
            avp.m_VideoPath = GetVideoPathByIndex(selectedIndex, DataManager.Instance.curLanguageIndex);
            API.Instance.DownPartAssets(selectedIndex);
            ClearSubtitle();
            Play();
            if (endcall != null) endcall();
        }
    }

    /// <summary>
    /// 根据下标获取视频链接
    /// </summary>
    /// <param name="videoIndex"></param>
    /// <param name="langIndex"></param>
    private string GetVideoPathByIndex(int videoIndex, int langIndex)
    {
        // Falls back to detail 0's URL when the chosen language has none. Returns null when the
        // list is null or langIndex is out of range.
        if (API.allVideoData.data[videoIndex].videoDetailList != null && API.allVideoData.data[videoIndex].videoDetailList.Count > langIndex)
        {
            if (!string.IsNullOrEmpty(API.allVideoData.data[videoIndex].videoDetailList[langIndex].videoUrl))
                return API.allVideoData.data[videoIndex].videoDetailList[langIndex].videoUrl;
            return API.allVideoData.data[videoIndex].videoDetailList[0].videoUrl;
        }

        print("视频列表为空");
        return null;
    }

    public string GetAndroidExternalFilesDir()
    {
        using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = unity.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                var tempPutPath = jo.Call<AndroidJavaObject[]>("getExternalFilesDirs", null);

                AndroidJavaObject outPutPathBuiltIn = null;
                AndroidJavaObject outPutPathPhysicsSD = null;

                for (int i = 0; i < tempPutPath.Length; i++)
                {
                    AndroidJavaObject curOutPutPath = tempPutPath[i];
                    using (var javaFileClass = new AndroidJavaClass("android.os.Environment"))
                    {
                        bool isRemovable = javaFileClass.CallStatic<bool>("isExternalStorageRemovable", curOutPutPath);
                        bool isEmulated = javaFileClass.CallStatic<bool>("isExternalStorageEmulated", curOutPutPath);
                        // A removable, non-emulated volume is preferred. Otherwise the last
                        // emulated one is used. When neither is found, the final call runs on null
                        // and throws.
                        if (isEmulated)
                            outPutPathBuiltIn = curOutPutPath;
                        else if (isRemovable && !isEmulated)
                            outPutPathPhysicsSD = curOutPutPath;
                    }
                }

                if (outPutPathPhysicsSD != null)
                    return outPutPathPhysicsSD.Call<string>("getAbsolutePath");

                return outPutPathBuiltIn.Call<string>("getAbsolutePath");
            }
        }
    }

    public string GetAndroidContextInternalFilesDir()
    {
        return Application.persistentDataPath + "/";
    }

    public string FileRead(string path)
    {
        string strResult = string.Empty;
        FileInfo fileInfo = new FileInfo(path);
        // Returns an empty string when the file is missing or an IOException occurs while reading.
        if (!fileInfo.Exists)
            return string.Empty;

        try
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader streamReader = new StreamReader(fileStream, System.Text.Encoding.UTF8);
            strResult = streamReader.ReadToEnd();
            streamReader.Close();
            fileStream.Close();
        }
        catch (IOException ex)
        {
            Debug.LogError($"FileRead: {ex.Message}");
        }

        return strResult;
    }

    IEnumerator TestChange()
    {
        // The position is taken before switching videos and applied to the new one after 0.3 s.
        var curtime = Time();
        print("curtime0000000000000:" + curtime);
        Next();
        yield return new WaitForSeconds(0.3f);
        avp.Control.SeekFast(curtime);
        if (avpAudio) avpAudio.Control.SeekFast(curtime);
        var curtime1 = Time();
        print("curtime1111111111111:" + curtime1);
    }

    private void StatlledCheck()
    {
    }

    public void Stalled()
    {
        // While stalled, SetSubtitle shows nothing. Shown subtitles are removed, and the audio
        // player pauses so it stays in step with the video.
        stalled = true;
        if (Function.Instance && Function.Instance.curTipText)
        {
            Function.Instance.SetCurTip("視頻加載中...");
            Function.Instance.loadingRotateIcon.gameObject.SetActive(true);
        }
        
        ClearSubtitle();
        if (avpAudio) avpAudio.Pause();
    }

    public void UnStalled()
    {
        stalled = false;
        if (Function.Instance && Function.Instance.curTipText)
        {
            Function.Instance.SetCurTip("");
            Function.Instance.loadingRotateIcon.gameObject.SetActive(false);
        }
        
        // The audio player resumes with the video. It is not re-seeked here.
        if (avpAudio) avpAudio.Play();
    }
}
