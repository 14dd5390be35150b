/*
 * Loads the panoramic video catalogue and prepares its files. Each request reads a config file
 * from the folder given by GetAndroidContextInternalFilesDir: the first line is the endpoint, and
 * the key=value lines after it become parameters. List replies pass through the static result
 * field into ServerDataDeserializeAndReadyToDown. That method turns any of three JSON layouts into
 * allVideoData, caches the raw text in UnityData/data.txt, and queues subtitles and covers with
 * FileManager. Start chains resource domain, list, first download, then firstDownOver and
 * MenuManager.Init. The class also checks the user's level, loads covers and subtitles, and places
 * the view and the control panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Parameterless callback that the fetch methods invoke after handling a reply; whether it still
/// runs when the request fails differs from method to method.
/// </summary>
public delegate void EndCall();

public class API : Singleton<API>
{
    /// <summary>
    /// Last raw response body stored by the list, classification and detail fetches.
    /// ServerDataDeserializeAndReadyToDown parses whatever this holds when it runs, and first
    /// replaces null with the cached UnityData/data.txt text.
    /// </summary>
    public static string result;
    /// <summary>
    /// Cover textures indexed like allVideoData.data and filled by GetImage; a slot that is already
    /// set is not loaded again.
    /// </summary>
    public Texture[] videoTextures;
    string filePath;
    /// <summary>
    /// True when the current list text came from the cache rather than the server; the parse uses
    /// it so that an empty list falls back to the cache only once.
    /// </summary>
    bool ReadFromLocal;
    private string getAllViewVideoPostPath = "store-api/panoramic/video/page";
    private string getAllViewVideoDetailPath = "store-api/panoramic/video/detail";
    private string getAllViewPublishPostPath = "store-api/panoramic/publish/page";
    private string getAllViewPublishDetailPath = "store-api/panoramic/publish/detail";
    private string getAllViewClassificationDataPostPath = "store-api/sys/classify/video"; //全景视频视频分类
    /// <summary>
    /// Prefix put before cover and video paths of the second list layout. GetResDomain replaces it
    /// with the server's cloudUrl, so that call has to finish before the list is parsed.
    /// </summary>
    public string resDoMainPath = "https://res-test.example/";  //资源目录
    /// <summary>
    /// Name of the config file last used. CheckAuthority switches it to userInfo.txt and back, and
    /// the fetch methods reset it before reading.
    /// </summary>
    string domainFileName = "domain.txt";
    string resDomainFileName = "resDomain.txt";
    public static VideoListZ allVideoData { get; set; }

    public static List<MList> VideoList { get; set; }

    public int curState = 0;

    public GameObject OpenFunctionButton;

    /// <summary>
    /// Server user level once CheckAuthority succeeds, -1 until then; SetAuthorTip overwrites it
    /// with the tip index 0, 1 or 2.
    /// </summary>
    public int userAuthority = -1;
    public int passUserAuthority = 4;

    //全景视频分类 列表数据
    public AllViewVideoClassificationDataMessage allViewVideoClassificationDataMessage;

    /// <summary>
    /// Layout found by the last parse: 0 for VideoListZ as sent, 1 for VideoList3 with VR entries,
    /// 2 for AllViewDataMessage.
    /// </summary>
    public int dataType = 0;
    /// <summary>
    /// Maps a video id string to the .mp4 file name expected in the internal files folder; rebuilt
    /// for layouts 1 and 2 and read by CheckVideoLocalHas.
    /// </summary>
    public Dictionary<string, string> localVideoName;

    private void Start()
    {
        if (OpenFunctionButton) OpenFunctionButton.gameObject.SetActive(false);

        // The list fetch starts only after GetResDomain calls back, because layout 2 puts
        // resDoMainPath before every path. firstDownOver waits for the first FileManager download
        // batch.
        FileManager.Instance.ClearTemp();
        GetResDomain(() => GetServerMultipleTypeVideoData(() => {
            FileManager.Instance.DoDownLoadFile(() => {
                print("初始资源下载完毕 开始播放。后续资源在切换视频时预加载");
                firstDownOver();
            });
        }));
        // The classification fetch runs alongside that chain and picks the first class whose cid
        // is not 11. If its reply is null the callback never runs and the current class stays as
        // it was.
        GetServerVideoClassificationData(() =>
        {
            MenuManager.Instance.curVideoClassID = Array.Find(allViewVideoClassificationDataMessage.data, d => d.cid != 11).cid;//设置第一个有按钮的分类为当前分类
        });

    }

    /// <summary>
    /// 进入车内先查询是否存在授权文件，不存在说有还未登录
    /// </summary>
    void CheckLocalAuthorityFile()
    {
        StartCoroutine(CheckAuthority());

    }

    /// <summary>
    /// Checks login in three steps: userInfo.txt must exist, it must hold a token line, and the
    /// server reply must parse with errCode 0 and user data present; any failure shows tip 0. The
    /// final yield only makes this a coroutine, since the outcome arrives later in the POST
    /// callback.
    /// </summary>
    IEnumerator CheckAuthority()
    {
        // Points the shared file name at userInfo.txt; the level 4 branch sets it back to
        // domain.txt before loading videos.
        domainFileName = "userInfo.txt";
        if (!File.Exists((VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + domainFileName)))
        {
            print("User信息不存在0");
            SetAuthorTip(0);
            yield break;
        }

        Dictionary<string, string> tempCheck = GetLocalToServerDictionaryData(GetLocalToServerALLLineData(domainFileName));
        if (!tempCheck.ContainsKey("token"))
        {
            print("User信息不存在1");
            SetAuthorTip(0);
            yield break;
        }

        PostToGetServerDataResult(domainFileName, (string result) =>
        {
            if (result == null || string.IsNullOrEmpty(result))
            {
                print("返回的用户信息 : " + result);
                print("未获取到User信息2");
                SetAuthorTip(0);
                return;
            }

            UserMessageData tempUserData = null;
            try
            {
                tempUserData = JsonConvert.DeserializeObject<UserMessageData>(result);
            }
            catch(Exception e)
            {
                print("服务器返回User信息异常");
                SetAuthorTip(0);
                return;
            }
            
            if (tempUserData == null || int.Parse(tempUserData.errCode) != 0 || tempUserData.data == null || tempUserData.data.userData == null)
            {
                print("服务器返回User信息异常");
                SetAuthorTip(0);
                return;
            }

            // Level -1 shows the login tip, level 4 loads the screen config and then the video
            // list, and any other level shows tip 1.
            userAuthority = int.Parse(tempUserData.data.userData.level);
            switch (userAuthority)
            {
                case -1:
                    SetAuthorTip(0); break;
                case 4:
                    {
                        string screenConfigPath = Path.Combine(VCR_AVP.Instance.GetAndroidContextInternalFilesDir(), "unity_interaction.txt");

                        // The config is cleared first, so none is left over when
                        // unity_interaction.txt is missing or empty; its videoId later chooses
                        // which video to resume.
                        VCR_AVP.Instance.screenProtetionConfig = null;
                        if (!string.IsNullOrEmpty(VCR_AVP.Instance.FileRead(screenConfigPath)) && File.Exists(screenConfigPath))
                        {
                            VCR_AVP.Instance.screenProtetionConfig = JsonConvert.DeserializeObject<ScreenProtetionConfig>(VCR_AVP.Instance.FileRead(screenConfigPath));
                            print("screenProtetionConfig 存在");
                        }
                        else print("screenProtetionConfig 为空");

                        // Load Data
                        domainFileName = "domain.txt";
                        GetServerMultipleTypeVideoData(() => {
                            FileManager.Instance.DoDownLoadFile(() => {
                                print("初始资源下载完毕 开始播放。后续资源在切换视频时预加载");
                                firstDownOver();
                            });
                        });
                    } break;
                default:
                    SetAuthorTip(1); break;
            }
        });

        yield return null;
    }

    /// <summary>
    /// get data 当前用户没有带入参数
    /// </summary>
    /// <returns></returns>
    public void GetServerVideoData(EndCall endCall)
    {
        // Same reply handling as GetServerMultipleTypeVideoData, but a POST to the domain.txt
        // endpoint without a type path or category. A null reply marks the data as local, so the
        // parse reads the cache.
        domainFileName = "domain.txt";
        PostToGetServerDataResult(domainFileName, (string result) =>
        {

            ReadFromLocal = result == null;
            API.result = result;
            ServerDataDeserializeAndReadyToDown();
            endCall.Invoke();
        });

    }

    //获取视频的域名
    public void GetResDomain(EndCall endCall)
    {
        // Posts to the first line of resDomain.txt. endCall runs whether or not a reply arrived,
        // so after a failure the default resDoMainPath stays in use.
        string[] domainData = GetLocalToServerALLLineData(resDomainFileName);
        Dictionary<string, string> curParams = GetLocalToServerDictionaryData(domainData);
        WebRequestUtility.Instance.Post(domainData[0], curParams, (string result) =>
        {
            if (result != null)
            {
                ResDoMainDataMessage resMsg = JsonConvert.DeserializeObject<ResDoMainDataMessage>(result);
                resDoMainPath = resMsg.data.cloudUrl;
                print("ResDoMain: " + resDoMainPath);
            }
            endCall.Invoke();
        });
    }

    //获取不同类型的视频数据  type - 
    public void GetServerMultipleTypeVideoData(EndCall endCall)
    {
        domainFileName = "domain.txt";
        string[] domainData = GetLocalToServerALLLineData(domainFileName);

        // Type 1 asks for the publish list and any other type for the video list, with the path
        // appended straight onto the file's first line. Only type 2 adds category; for example,
        // class 5 sends category=5.
        if (MenuManager.Instance.curVideoTypeID == 1) domainData[0] += getAllViewPublishPostPath;
        else domainData[0] += getAllViewVideoPostPath;

        Dictionary<string, string> curParams = GetLocalToServerDictionaryData(domainData);
        if(MenuManager.Instance.curVideoTypeID == 2)  curParams.Add("category", MenuManager.Instance.curVideoClassID.ToString());
        WebRequestUtility.Instance.Get(domainData[0], curParams, (string result) =>
        {
            // A null reply sets ReadFromLocal, and the parse then uses the cached list.
            ReadFromLocal = result == null;
            API.result = result;
            ServerDataDeserializeAndReadyToDown();
            endCall.Invoke();
        });
    }
    //获取视频分类数据
    public void GetServerVideoClassificationData(EndCall endCall)
    {
        domainFileName = "domain.txt";
        string[] domainData = GetLocalToServerALLLineData(domainFileName);

        domainData[0] += getAllViewClassificationDataPostPath;

        Dictionary<string, string> curParams = GetLocalToServerDictionaryData(domainData);
        // The callback runs only on a non-null reply, so after a failed request endCall is never
        // called.
        WebRequestUtility.Instance.Get(domainData[0], curParams, (string result) =>
        {
            if (result != null)
            {
                API.result = result;
                allViewVideoClassificationDataMessage = JsonConvert.DeserializeObject<AllViewVideoClassificationDataMessage>(result);
                endCall.Invoke();
            };
        });
    }


    //获取视频详细信息
    public void GetServerVideoDetailData(int videoType, int videoID, Action<VideoDetial> endCall)
    {
        // The detail endpoint comes from ClassificationDomain.txt, not domain.txt.
        domainFileName = "ClassificationDomain.txt";
        string[] domainData = GetLocalToServerALLLineData(domainFileName);

        if (videoType == 1)
        {
            domainData[0] += getAllViewPublishDetailPath;
        }
        else
        {
            domainData[0] += getAllViewVideoDetailPath;
        }

        Dictionary<string, string> curParams = GetLocalToServerDictionaryData(domainData);
        // The id is appended after the parameters are built, so it only becomes part of the path.
        // For example, type 1 with id 42 requests the publish detail path followed by /42.
        domainData[0] += "/" + videoID;
        WebRequestUtility.Instance.Get(domainData[0], curParams, (string result) =>
        {
            if (result != null)
            {
                API.result = result;
                VideoDetial tempWebData = JsonConvert.DeserializeObject<VideoDetial>(result);
                print("-------------------curVideoDetial.data.title:" + tempWebData.data.title);
                endCall.Invoke(tempWebData);
            };
        });
    }

    /// <summary>
    /// check if the data is useful
    /// </summary>
    public void ServerDataDeserializeAndReadyToDown()
    {
        #region 数据格式转换 服务器有2个不同格式

        // The layout is detected by trial. First the text is read as VideoList3, where any entry
        // with a VR object means layout 1. Next it is read as AllViewDataMessage, where any entry
        // with a videoPath, or an empty list, means layout 2. Otherwise it is taken as VideoListZ.
        // Parse errors in the first two tries are swallowed so the next try can run.
        VideoList3 videoList3 = null;//格式1  
        VideoListZ _webData = null;
        AllViewDataMessage allViewDataMessage = null;//格式2
        dataType = 0;
        // A null result means there was no server reply, so the copy cached by an earlier
        // successful load is parsed instead.
        if (result == null) result = VCR_AVP.Instance.FileRead(VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + "UnityData/data.txt");
        try
        {
            videoList3 = JsonConvert.DeserializeObject<VideoList3>(result);
        }
        catch (Exception e)
        {
            videoList3 = null;
        }

        if (videoList3 != null && videoList3.data != null)
        {
            for (int i = 0; i < videoList3.data.Count; i++)
            {
                if (videoList3.data[i].VR != null)
                {
                    dataType = 1;
                }
            }
        }

        if (dataType == 0)
        {
            try
            {
                allViewDataMessage = JsonConvert.DeserializeObject<AllViewDataMessage>(result);
            }
            catch (Exception e)
            {
                allViewDataMessage = null;
            }

            if (allViewDataMessage != null && allViewDataMessage.data != null)
            {
                for (int i = 0; i < allViewDataMessage.data.list.Count; i++)
                {
                    if (allViewDataMessage.data.list[i].videoPath != null)
                    {
                        dataType = 2;
                    }
                }
                if (allViewDataMessage.data.list.Count == 0) dataType = 2;
            }
        }

        _webData = new VideoListZ();
        switch (dataType)
        {
            case 0:
                videoList3 = null;
                // A null deserialization result becomes an empty list, which then goes through the
                // empty-list fallback further down.
                _webData = JsonConvert.DeserializeObject<VideoListZ>(result) ?? new VideoListZ { data = new List<VideoDataZ>() };
                break;
            case 1:
                // Each source entry becomes one VideoDataZ with a single VideoDetailZ whose lang
                // is "cn". An entry that throws is logged and skipped, for instance when
                // VR.videoUid is not a number or its id repeats in localVideoName, so the result
                // can be shorter than the source.
                localVideoName = new Dictionary<string, string>();
                _webData.errCode = videoList3.errCode;
                _webData.errMsg = videoList3.errMsg;
                _webData.data = new List<VideoDataZ>();
                for (int i = 0; i < videoList3.data.Count; i++)
                {
                    try
                    {
                        VideoDataZ vd = new VideoDataZ();
                        vd.videoDetailList = new List<VideoDetailZ>();
                        VideoDetailZ vdz0 = new VideoDetailZ();
                        vd.videoDetailList.Add(vdz0);
                        vd.image = videoList3.data[i].image;
                        vd.previewUrl = videoList3.data[i].smallImage;
                        vdz0.videoUrl = videoList3.data[i].VR.videoUrl;
                        vdz0.subTitleUrl = videoList3.data[i].subtitleFile;
                        vdz0.lang = "cn";
                        vdz0.langName = "中文";
                        vd.description = videoList3.data[i].title;
                        vd.title = videoList3.data[i].title;
                        vd.videoId = long.Parse(videoList3.data[i].VR.videoUid);
                        localVideoName.Add(vd.videoId.ToString(), videoList3.data[i].groupId + ".mp4");
                        _webData.data.Add(vd);
                    }
                    catch (Exception e)
                    {
                        print("转换失败，错误信息： " + e.Message + "      ;" + i);
                        continue;
                    }

                }
                break;
            case 2:
                localVideoName = new Dictionary<string, string>();
                _webData.errCode = allViewDataMessage.code;
                _webData.errMsg = allViewDataMessage.message;
                _webData.data = new List<VideoDataZ>();
                for (int i = 0; i < allViewDataMessage.data.list.Count; i++)
                {
                    try
                    {
                        VideoDataZ vd = new VideoDataZ();
                        vd.videoDetailList = new List<VideoDetailZ>();
                        VideoDetailZ vdz0 = new VideoDetailZ();
                        vd.videoDetailList.Add(vdz0);
                        // Layout 2 holds relative paths, so cover and video get resDoMainPath in
                        // front. The cover serves as both image and preview, and no subtitle URL
                        // is set.
                        vd.image = resDoMainPath + allViewDataMessage.data.list[i].coverImg;
                        vd.previewUrl = resDoMainPath + allViewDataMessage.data.list[i].coverImg;
                        vdz0.videoUrl = resDoMainPath + allViewDataMessage.data.list[i].videoPath;
                        vdz0.lang = "cn";
                        vdz0.langName = "中文";
                        vd.description = allViewDataMessage.data.list[i].intro;
                        vd.title = allViewDataMessage.data.list[i].title;
                        vd.videoId = allViewDataMessage.data.list[i].id;
                        localVideoName.Add(vd.videoId.ToString(), allViewDataMessage.data.list[i].id + ".mp4");
                        _webData.data.Add(vd);
                    }
                    catch (Exception e)
                    {
                        print("转换失败，错误信息： " + e.Message + "      ;" + i);
                        continue;
                    }
                }
                break;
        }

        #endregion
        // A nonzero errCode shows tip 2 and leaves allVideoData unchanged.
        if (_webData.errCode != 0)
        {
            SetAuthorTip(2);
        }
        else
        {
            allVideoData = _webData;
            filePath = VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + "UnityData";
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            if (allVideoData.data.Count > 0)
            {
                // Only a non-empty list is written, so the cache keeps the last list that had
                // videos.
                WriteText(filePath + "/data.txt", result);
                print("视频数：" + allVideoData.data.Count);
            }
            else
            {
                Debug.LogError("Web Data ERROR!" + result);

                // An empty server list is retried once from the cache: ReadFromLocal is set and
                // ClearTemp is given this method as its callback, so a second empty result stops
                // at the error below. Otherwise execution carries on after this block; with zero
                // videos, GetPartAssetsDown gets start 0 and end -1 and queues nothing.
                if (!ReadFromLocal)
                {
                    result = VCR_AVP.Instance.FileRead(filePath + "/data.txt");
                    ReadFromLocal = true;
                    FileManager.Instance.ClearTemp(ServerDataDeserializeAndReadyToDown);
                }
                else
                {
                    Debug.LogError("Local Data Error Too!" + result);
                    return;
                }
            }

            // When the screen config names a video id, the download window is centred on that
            // video so its files come first. If the id is not in the list, the window starts at
            // index 0.
            if (VCR_AVP.Instance.screenProtetionConfig != null && !string.IsNullOrEmpty(VCR_AVP.Instance.screenProtetionConfig.videoId))
            {
                for (int i = 0; i < allVideoData.data.Count; i++)
                {
                    if (allVideoData.data[i].videoId == long.Parse(VCR_AVP.Instance.screenProtetionConfig.videoId))
                    {
                        GetPartAssetsDown(i);
                        return;
                    }
                }

                GetPartAssetsDown(0);
            }
            else
            {
                GetPartAssetsDown(0);
            }

        }
    }
    /// <summary>
    /// Opens a TipPanel on the UI canvas at a fifth of its scale, turns the canvas toward the
    /// camera and sets the text by index. Index 0 is used when login data is missing or invalid, 1
    /// for a level other than -1 or 4, and 2 when the list reply has a nonzero errCode. The index
    /// also replaces userAuthority.
    /// </summary>
    private void SetAuthorTip(int index)
    {
        GameObject tempTip = UIManager.OpenPanel("TipPanel", Vector3.zero, Vector3.zero, true);
        tempTip.transform.SetParent(UIManager.Instance.Canvas.transform);
        tempTip.transform.localPosition = Vector3.zero;
        tempTip.transform.localScale = Vector3.one * 0.2f;
        tempTip.transform.localEulerAngles = Vector3.zero;
        VCR_AVP.Instance.SetToCamForward(UIManager.Instance.Canvas.transform, Vector3.up);
        userAuthority = index;
        switch (index)
        {
            case 0:
                tempTip.GetComponentInChildren<TipPanel>().SetTitle("尚未登錄");
                tempTip.GetComponentInChildren<TipPanel>().SetValue("請先在手機中打開[澳門360]應用程式，然後註冊或登錄賬戶");
                tempTip.SetActive(true);
                break;
            case 1:
                tempTip.SetActive(true);
                tempTip.GetComponentInChildren<TipPanel>().SetTitle("此內容為[高級VIP會員]專屬");
                tempTip.GetComponentInChildren<TipPanel>().SetValue("您還不是[高級VIP會員]，請在手機中打開[澳門360]應用程式，查看如何成為[高級VIP會員]");
                break;
            case 2:
                tempTip.SetActive(true);
                tempTip.GetComponentInChildren<TipPanel>().SetTitle("獲取視頻失敗");
                tempTip.GetComponentInChildren<TipPanel>().SetValue("獲取視頻列表失敗，請重試");
                break;
        }
    }

    /// <summary>
    /// Reads every line of the named file in the internal files folder, and a missing file throws
    /// from ReadText. Callers treat element 0 as the endpoint URL.
    /// </summary>
    public string[] GetLocalToServerALLLineData(string fileName)
    {
        return ReadText(VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + fileName).ToArray();
    }
    /// <summary>
    /// Turns the lines after the first into parameters. Each line is split on '=', lines without
    /// one are skipped and only the first two parts are kept, so token=ab=c gives token→ab. A
    /// repeated key makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, string> GetLocalToServerDictionaryData(string[] allLineData)
    {
        Dictionary<string, string> dataResults = new Dictionary<string, string>();

        for (int i = 1; i < allLineData.Length; i++)
        {
            string[] curLineData = allLineData[i].Split('=');
            if (curLineData.Length > 1)
            {
                dataResults.Add(curLineData[0], curLineData[1]);
            }
        }

        return dataResults;
    }
    /// <summary>
    /// POST helper that clears temp files before sending; callers treat a null reply as a failed
    /// request.
    /// </summary>
    private void PostToGetServerDataResult(string fileName, Action<string> callBack)
    {
        string[] domainData = GetLocalToServerALLLineData(fileName);
        FileManager.Instance.ClearTemp();
        Dictionary<string, string> curParams = GetLocalToServerDictionaryData(domainData);
        WebRequestUtility.Instance.Post(domainData[0], curParams, callBack);
    }
    /// <summary>
    /// GET counterpart of the POST helper, with the same temp clearing.
    /// </summary>
    private void GetToGetServerDataResult(string fileName, Action<string> callBack)
    {
        string[] domainData = GetLocalToServerALLLineData(fileName);
        FileManager.Instance.ClearTemp();
        Dictionary<string, string> curParams = GetLocalToServerDictionaryData(domainData);
        WebRequestUtility.Instance.Get(domainData[0], curParams, callBack);
    }
    /// <summary>
    /// Queues subtitle and cover files, but not videos, for a window of up to nine entries around
    /// index; lists of nine or fewer are queued whole. With 20 videos, index 2 gives 0..8, index 10
    /// gives 6..14, and index 17 gives 11..19 because 17 is past 20-1-4=15. Nothing downloads until
    /// FileManager.DoDownLoadFile runs.
    /// </summary>
    public void GetPartAssetsDown(int index)
    {

        int i = index;

        int startIndex;
        int endIndex;

        if (allVideoData.data.Count > 9)
        {
            if (i < 4)
            {
                startIndex = 0;
                endIndex = 8;
            }
            else if (i > allVideoData.data.Count - 1 - 4)
            {
                startIndex = allVideoData.data.Count - 1 - 8;
                endIndex = allVideoData.data.Count - 1;
            }
            else
            {
                startIndex = i - 4;
                endIndex = i + 4;
            }
        }
        else
        {
            startIndex = 0;
            endIndex = allVideoData.data.Count - 1;
        }

        print("startIndex :  " + startIndex + " endIndex : " + endIndex);
        for (i = startIndex; i <= endIndex; i++)
        {
            try
            {

            }
            catch
            {
                print("i: " + i + ";  allVideoData.data[i] : " + allVideoData.data.Count);
            }
            for (int j = 0; j < allVideoData.data[i].videoDetailList.Count; j++)
            {
                FileManager.Instance.PrepareFilePath(allVideoData.data[i].videoDetailList[j].subTitleUrl);
            }
            FileManager.Instance.PrepareFilePath(allVideoData.data[i].image);
        }
    }

    /// <summary>
    /// Queues the window around index, downloads it, then refreshes previews: through VCR_AVP when
    /// a Function instance exists, otherwise through MenuManager if its object is active.
    /// </summary>
    public void DownPartAssets(int index)
    {
        API.Instance.GetPartAssetsDown(index);
        FileManager.Instance.DoDownLoadFile(() => {
            if (Function.Instance)
            {
                VCR_AVP.Instance.GetMenuPreviewImage();
            }
            else if (MenuManager.Instance.gameObject.activeSelf) MenuManager.Instance.GetPreviewImage();
        });
    }

    /// <summary>
    /// Queues subtitles and covers for every video rather than a window, then downloads them.
    /// Afterwards it refreshes the VCR_AVP previews, and the MenuManager ones only while its object
    /// is active.
    /// </summary>
    public void GetAllAssetsDown()
    {
        foreach (VideoDataZ item in allVideoData.data)
        {
            for (int j = 0; j < item.videoDetailList.Count; j++)
            {
                FileManager.Instance.PrepareFilePath(item.videoDetailList[j].subTitleUrl);
            }

            FileManager.Instance.PrepareFilePath(item.image);
        }
        print("下载后续资源");
        FileManager.Instance.DoDownLoadFile(() => {
            print("下载后续资源完毕，可以开始操作");
            VCR_AVP.Instance.GetMenuPreviewImage();
            if (MenuManager.Instance.gameObject.activeSelf) MenuManager.Instance.GetPreviewImage();

        });
    }

    /// <summary>
    /// Runs after the first download batch. If the screen config names a video in the list, its
    /// index becomes the selected index for both VCR_AVP and Function, and the config's language is
    /// applied. MenuManager.Init runs whether or not a match was found.
    /// </summary>
    private void firstDownOver()
    {
        for (int i = 0; i < allVideoData.data.Count; i++)
        {
            if (VCR_AVP.Instance.screenProtetionConfig != null && !string.IsNullOrEmpty(VCR_AVP.Instance.screenProtetionConfig.videoId))
            {
                if (allVideoData.data[i].videoId == long.Parse(VCR_AVP.Instance.screenProtetionConfig.videoId))
                {
                    print("VCR_AVP.Instance.screenProtetionConfig.videoId   ///   " + VCR_AVP.Instance.screenProtetionConfig.videoId);
                    foreach (VideoDataZ item in allVideoData.data)
                    {
                        print("VCR_AVP.Instance.screenProtetionConfig.videoId: " + VCR_AVP.Instance.screenProtetionConfig.videoId + "      item.videoId: " + item.videoId);
                        if (long.Parse(VCR_AVP.Instance.screenProtetionConfig.videoId) == item.videoId)
                        {
                            print("找到对应视频ID，准备续播：" + allVideoData.data.IndexOf(item));
                            VCR_AVP.Instance.selectedIndex = allVideoData.data.IndexOf(item);
                            Function.selectedid = VCR_AVP.Instance.selectedIndex;
                            break;
                        }
                    }
                    print("VCR_AVP.Instance.selectedIndex: " + VCR_AVP.Instance.selectedIndex);
                    DataManager.Instance.SetCurLanguage(VCR_AVP.Instance.screenProtetionConfig.lang);
                }
            }
        }
        MenuManager.Instance.Init();
    }
    /// <summary>
    /// Sets the 4K local path to groupId plus .mp4 in the internal files folder and returns the
    /// same object.
    /// </summary>
    private MList AddData(MList mainVideo)
    {
        mainVideo.localPath4K = Path.Combine(CommonUtility.GetAndroidContextInternalFilesDir(), mainVideo.groupId + ".mp4");
        print("mainVideo.localPath4K :" + mainVideo.localPath4K);

        return mainVideo;
    }

    public IEnumerator GetImage(string imageURL, int index, Action action = null)
    {
        if (videoTextures != null && videoTextures.Length > index && videoTextures[index] != null)
        {
            yield break;
        }
        string fileName = GetFileNameByPath(imageURL);
        string localFileName = VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + "/UnityData/" + fileName;
        if (File.Exists(localFileName))
        {
            imageURL = "file://" + localFileName;
        }

        using (var www = UnityWebRequestTexture.GetTexture(imageURL))
        {
            yield return www.SendWebRequest();
            if (www.isHttpError || www.isNetworkError)
            {
                Debug.Log(www.error);
            }
            else
            {
                //        ==========缓存视频图片资源=========
                if (videoTextures == null || videoTextures.Length < allVideoData.data.Count)
                {
                    videoTextures = new Texture[allVideoData.data.Count];
                }
                if (index < videoTextures.Length)
                {
                    if (videoTextures[index] != null) videoTextures[index] = null;
                    videoTextures[index] = DownloadHandlerTexture.GetContent(www);
                }
            }
            www.Dispose();
            // action runs after a failed request as well as after a successful one.
            if (action != null) action();
        }
    }
    //-----------------------视频字幕---------
    public List<string> GetSubtitle(string path)
    {
        // An empty path yields no lines; otherwise a copy in UnityData is preferred over the
        // remote file.
        if (path == string.Empty) return new List<string>();

        string fileName = GetFileNameByPath(path);
        string localFileName = VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + "/UnityData/" + fileName;
        if (File.Exists(localFileName))
        {
            path = "file://" + localFileName;
        }

        List<string> subtitles = new List<string>();
        List<string> strList = new List<string>();

        using WebClient MyWebClient = new WebClient();
        using Stream objstream = MyWebClient.OpenRead(path);
        using StreamReader objsr = new StreamReader(objstream);

        subtitles.Clear();
        while (!objsr.EndOfStream)
        {
            subtitles.Add(objsr.ReadLine());
        }
        foreach (string s in subtitles)
        {
            if (s.Contains("Dialogue"))
            {
                strList.Add(s);
            }
        }

        objsr.Close();
        return strList;
    }

    /// <summary>
    /// Returns the text after the last '/', so a/b/cover.png gives cover.png; a string without '/'
    /// comes back whole.
    /// </summary>
    string GetFileNameByPath(string url)
    {
        string[] sArray = url.Split('/');
        return sArray[sArray.Length - 1];
    }

    public void WriteText(string path, string text)
    {
        // FileMode.Create replaces any existing file, so the file holds only the latest text.
        var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
        var streamWriter = new StreamWriter(fileStream, System.Text.Encoding.Default);
        streamWriter.Write(text);
        streamWriter.Close();
        fileStream.Close();
    }

    public List<string> ReadText(string path)
    {
        // The stream is opened outside the try, so a missing file throws to the caller. Read
        // errors after that are logged, and the lines read so far are returned.
        var file = new FileStream(path, FileMode.Open, FileAccess.Read);
        var sr = new StreamReader(file, System.Text.Encoding.Default);
        List<string> str = new List<string>();

        try
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                str.Add(line);
            }
            sr.Close();
        }
        catch (IOException e)
        {
            Debug.LogError(e.ToString());
        }
        sr.Close();
        file.Close();
        return str;
    }
    public bool CheckHaveSubtilt(int videoIndex)
    {
        // True when at least one language variant of the video has a subtitle URL.
        bool temp = false;
        for (int i = 0; i < allVideoData.data[videoIndex].videoDetailList.Count; i++)
        {
            if (!string.IsNullOrEmpty(allVideoData.data[videoIndex].videoDetailList[i].subTitleUrl)) temp = true;
        }
        return temp;
    }

    public bool CheckVideoLocalHas(string videoID)
    {
        // Looks for the mapped .mp4 directly in the internal files folder; an id missing from
        // localVideoName throws KeyNotFoundException.
        print("检查本地视频路径文件：  " + VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + localVideoName[videoID] + "存在 ：  " + File.Exists(VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + localVideoName[videoID]).ToString());
        return File.Exists(VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + localVideoName[videoID]);
    }

    //----------------------设置视频控制播放按钮

    public void SetFunctionActive(Vector3 pos, Quaternion quaternion)
    {
        // Does nothing in CONFIG state; otherwise it toggles the control panel. With no object
        // tagged Function, the Function prefab is created half a unit below the subtitle position
        // and the open button is hidden. With one present, it is destroyed and the open button is
        // moved to the subtitle position and shown.
        if (API.Instance ==null || API.Instance.curState == (int)CurState.CONFIG) return;

        if (GameObject.FindGameObjectsWithTag("Function").Length == 0)
        {
            GameObject function = Resources.Load("Function") as GameObject;
            GameObject.Instantiate(function, VCR_AVP.Instance.subtitlePos + Vector3.down * 0.5f, VCR_AVP.Instance.subtitleRot);
            if (OpenFunctionButton) OpenFunctionButton.gameObject.SetActive(false);
        }
        else
        {
            GameObject.Destroy(GameObject.FindGameObjectWithTag("Function"));
            if (OpenFunctionButton)
            {
                OpenFunctionButton.gameObject.SetActive(true);
                OpenFunctionButton.transform.position = VCR_AVP.Instance.subtitlePos;
                OpenFunctionButton.transform.rotation = VCR_AVP.Instance.subtitleRot;
            }

        }
    }
    public void ViewLock()
    {
        // Turns the sphere to the camera's rotation plus 180° yaw, then places the subtitles
        // relative to the camera. It parents them to the camera so that subtitlePos minus one unit
        // becomes a camera-relative offset, takes the resulting world position, unparents them and
        // lowers them one more unit.
        if (VCR_AVP.Instance.cam == null)
        {
            VCR_AVP.Instance.GetCam();
        }
        VCR_AVP.Instance.sphere.rotation = VCR_AVP.Instance.cam.rotation * Quaternion.Euler(0, 180, 0);
        VCR_AVP.Instance.subtitleField.transform.parent = VCR_AVP.Instance.cam;
        VCR_AVP.Instance.subtitleField.transform.localPosition = VCR_AVP.Instance.subtitlePos + Vector3.down;
        VCR_AVP.Instance.subtitleField.transform.localRotation = VCR_AVP.Instance.subtitleRot;
        Vector3 temp = VCR_AVP.Instance.subtitleField.transform.position;
        VCR_AVP.Instance.subtitleField.transform.parent = null;
        VCR_AVP.Instance.subtitleField.transform.position = temp + Vector3.down;
    }

    public void ResetView()
    {
        // Resets only while no Function panel is open: the sphere goes back to 180° yaw, and the
        // subtitles return to subtitlePos one unit lower, in world space.
        if (GameObject.FindGameObjectsWithTag("Function").Length == 0)
        {
            VCR_AVP.Instance.sphere.rotation = Quaternion.Euler(0, 180, 0);
            VCR_AVP.Instance.subtitleField.transform.position = VCR_AVP.Instance.subtitlePos + Vector3.down;
            VCR_AVP.Instance.subtitleField.transform.rotation = VCR_AVP.Instance.subtitleRot;
        }
    }
}
