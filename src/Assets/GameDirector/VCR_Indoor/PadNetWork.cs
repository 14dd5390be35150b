/*
 * Relays headset and playback events between this app and a pad. Each event goes over Bluetooth or
 * as a TCP broadcast, depending on blueToothOrSocket. Outgoing methods build a type, command and
 * payload and choose the transport, and a TCP send is skipped while TCPServerNetManager.self is
 * null. SyncPlayVideo handles the incoming side: it either returns to the desktop or switches
 * category and then plays through AfterReturnResultSyncPlayVideo. CamQuaternion runs for the
 * object's lifetime and streams the camera rotation while the headset is worn and the state is
 * PLAY.
 */
using System.Collections;
using UnityEngine;
using org.ace;

public class PadNetWork : Singleton<PadNetWork>
{
    //用于区别是蓝牙的控制方式还是客服端、服务器的控制方式
    //true是蓝牙 ，false是Tcp
    public bool blueToothOrSocket = false;

    Coroutine syncRot = null;

    //相机位置同步用的是这个
    public bool takeOnHead = false;

    //Pad一播放就是这个值为true了 ， 这样才能同步画面的位置
    public bool padSyncPlay = false;


    private void Start()
    {
        StartCoroutine(CamQuaternion());
    }

    /// <summary>
    /// Pausing the app counts as taking the headset off and resuming counts as putting it on, so
    /// the peer is told in both cases.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        print("OnApplicationPause:  " + pause);
        TakeHead(!pause);
    }

    /// <summary>
    /// Stores the worn state, which also gates the rotation stream in CamQuaternion. It then sends
    /// code 1 for on or 2 for off, using that code as both type and command, with a payload of 0.
    /// </summary>
    public void TakeHead(bool onOrOff)
    {
        takeOnHead = onOrOff;
        print("-----头盔佩戴状态  :  " + onOrOff);
        if (takeOnHead)
        {
            if (blueToothOrSocket)
            {
                //type command data
                SocketModel takeHeadSM = new SocketModel(1, 1, 0);
                BlueToothManager.Instance.Send(takeHeadSM);
            }
            else
            {
                if (TCPServerNetManager.self != null)
                    TCPServerNetManager.self.Brocast(1, 1, 0);
            }
        }
        else
        {
            if (blueToothOrSocket)
            {

                //type command data
                SocketModel takeOffSM = new SocketModel(2, 2, 0);
                BlueToothManager.Instance.Send(takeOffSM);
            }
            else
            {
                if (TCPServerNetManager.self != null)
                    TCPServerNetManager.self.Brocast(2, 2, 0);
            }
        }
    }


    /// <summary>
    /// Packs two ints and two longs into one payload and sends it as type 3, command 3. A negative
    /// videoId means return to the desktop, as the log branch below shows.
    /// </summary>
    public void PlayVideo(int videoType , int videoClassification , int videoId , long seekPos)
    {
        DoubleIntDoubleLongData doubleIntDoubleLongData = new DoubleIntDoubleLongData(videoType, videoClassification, videoId, seekPos);
        Debug.Log("doubleIntDoubleLongData 长度：   " + doubleIntDoubleLongData.encode().Length);
        if (blueToothOrSocket)
        {
            SocketModel playSM = new SocketModel(3, 3, doubleIntDoubleLongData);
            BlueToothManager.Instance.Send(playSM);
        }
        else
        {
            if (TCPServerNetManager.self != null)
                TCPServerNetManager.self.Brocast(3, 3, doubleIntDoubleLongData);
        }

        if(videoId <0)
            print("-----VR端操作 ： 返回桌面");
        else
            print("-----VR端操作 ： 播放视频  ： " + videoId);
    }

    /// <summary>
    /// Runs for a type 3, command 3 message from the pad. A negative videoID takes the desktop
    /// path; any other value switches category first and plays once that switch finishes.
    /// </summary>
    public IEnumerator SyncPlayVideo(int videoType , int videoClassification, int videoID , long seekPos)
    {
        print("------PAD操作，播放  ： videoType ： " + videoType + "   ;   videoClassification : " + videoClassification + "   ;   videoID : " + videoID );
        MenuManager.Instance.curVideoClassID = videoClassification;

        // For the desktop path it stops and closes the player, clears subtitles, hides the sphere
        // and function UI and sets the CONFIG state. It then waits one frame before showing the
        // menu again, and half a second more before syncing the category UI.
        if (videoID < 0)
        {
            MenuManager.Instance.SetInputMaskActive(0,true);
            VCR_AVP.Instance.avp.Stop();
            VCR_AVP.Instance.avp.CloseVideo();
            VCR_AVP.Instance.ClearSubtitle();
            VCR_AVP.Instance.sphere.gameObject.SetActive(false);
            API.Instance.curState = (int)CurState.CONFIG;
            if(API.Instance.OpenFunctionButton)API.Instance.OpenFunctionButton.gameObject.SetActive(false);
            Destroy(GameObject.FindGameObjectWithTag("Function"));
            print("-----PAD端操作 ： 返回桌面");
            yield return null;
            MenuManager.Instance.SetInputMaskActive(1,false);
            MenuManager.Instance.mainCanvas.SetActive(true);
            MenuManager.Instance.menuPanel.SetActive(true);
            MenuManager.Instance.configPanel.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            print("---------PAD端返回桌面 1、VR在桌面，这种情况只用切换到具体分类就行");

            MenuManager.Instance.TypeAndUISync(videoType , ()=>{
            });

        }
        else
        {
            print("---------PAD端返回桌面 2、这里VR可能在桌面也可能在播放器界面,直接后台切换分类,UI更新上,只有两种返回主菜单的方式1、VR手动点击backMenu和PAD端在此方法给-1.，都已经处理了UI的isOn");
            // The category switch runs on API's coroutine host and calls
            // AfterReturnResultSyncPlayVideo only after it completes, so the video is looked up
            // and played in the new category.
            API.Instance.StartCoroutine(MenuManager.Instance.ChangeToOtherType(videoType , ()=>
            {
                AfterReturnResultSyncPlayVideo(videoID , seekPos);

            }));
        }
    }


    /// <summary>
    /// Looks up videoID in API.allVideoData.data and starts or seeks it. It then asks Bluetooth to
    /// reconnect whether or not a video was found.
    /// </summary>
    void AfterReturnResultSyncPlayVideo(int videoID , long seekPos)
    {
        print("------PAD操作更改Type后，播放  ： videoType ： " + MenuManager.Instance.curVideoTypeID + "   ;   videoClassification : " + MenuManager.Instance.curVideoClassID + "   ;   videoID : " + videoID);
        if (!(videoID < 0))
        {
            print("------有视频ID，播放视频  ： " + videoID);

            bool found = false;
            // The outer loop makes one full scan. A match sets found, which ends the loop; no
            // match breaks out, so an unknown ID plays nothing.
            while (!found)
            {
                foreach (VideoDataZ data in API.allVideoData.data)
                {
                    if (data.videoId == videoID)
                    {
                        // If a different video is current, ChangeToPlay swaps the new one in and
                        // the callback seeks. If there is no current video or it is the same one,
                        // the code only seeks when already in PLAY, and otherwise reloads through
                        // ChangeToPlay first.
                        print("------有对应视频ID： " + videoID + "，准备播放");
                        //点击的是在播放器那边的同一个分类的不同影片

                        

                        if (VCR_AVP.Instance.CurrentVideoInfo != null && (videoID != (int)VCR_AVP.Instance.CurrentVideoInfo.videoId))
                        {
                            print("----续播的不是同一个ID，切换影片");
                             MenuManager.Instance.ChangeToPlay(videoID, ()=>
                           {
                               VCR_AVP.Instance.StartCoroutine(VCR_AVP.Instance.SetSeek(seekPos));
                           }
                           , false, 0);
                        }
                        else
                        {
                            print("----续播的是同一个ID影片");
                            //点击的是在播放器自身的视频
                            if (API.Instance.curState == (int)CurState.PLAY)
                            {
                                VCR_AVP.Instance.StartCoroutine(VCR_AVP.Instance.SetSeek(seekPos));

                            }
                            else
                            {
                                MenuManager.Instance.ChangeToPlay(videoID, ()=>
                              {
                                  VCR_AVP.Instance.StartCoroutine(VCR_AVP.Instance.SetSeek(seekPos));
                              }
                              , false, 0);
                            }
                        }
                        padSyncPlay = true;
                        print("-----PAD端操作 ：  播放视频 ： " + videoID+ " seekPos  : " +seekPos);
                        found = true;
                    }
                }
                if (!found)
                    break;
            }
        }
        BlueToothManager.Instance.RetryConnect();
    }

    public bool firstDelay = true;

    /// <summary>
    /// Fetches the camera if it is missing. While the headset is on and the state is PLAY, it sends
    /// the camera's local rotation as x, y, z, w under type 4 and SYNC_TRASFORM. It then waits and
    /// starts a fresh copy of itself, so the stream repeats for as long as this object lives.
    /// </summary>
    IEnumerator CamQuaternion()
    {
        if (VCR_AVP.Instance && VCR_AVP.Instance.cam == null)
        {
            VCR_AVP.Instance.GetCam();
        }

        if (API.Instance && takeOnHead && API.Instance.curState == (int)CurState.PLAY)
        {
            Quaternion headRot = VCR_AVP.Instance.cam.transform.localRotation;
            SimpleVector4Data rot = new SimpleVector4Data(headRot.x, headRot.y, headRot.z, headRot.w);
            if (blueToothOrSocket)
            {
                SocketModel headRotSM = new SocketModel(4, GameProtocol.SYNC_TRASFORM, rot);
                BlueToothManager.Instance.Send(headRotSM);
            }
            else
            {
                if (TCPServerNetManager.self != null)
                    TCPServerNetManager.self.Brocast(4, GameProtocol.SYNC_TRASFORM, rot);

            }
        }
        // 0.0111111111 s is 1/90 s, so at most about 90 updates per second, and fewer when frames
        // take longer.
        yield return new WaitForSeconds(0.0111111111f);

        StartCoroutine(CamQuaternion());
    }

    /// <summary>
    /// Sends code 5 as type and command with a payload of 0.
    /// </summary>
    public void BackToMenu()
    {
        if (blueToothOrSocket)
        {
            //type command data
            SocketModel backToMenuSM = new SocketModel(5, 5, 0);
            BlueToothManager.Instance.Send(backToMenuSM);
        }
        else
        {
            if (TCPServerNetManager.self != null)
            {
                TCPServerNetManager.self.Brocast(5, 5, 0);
            }
        }
        print("-----VR端操作 ： 返回主菜单");
    }


    /// <summary>
    /// Type and command 6 carry a payload of 1 for play and 2 for pause.
    /// </summary>
    public void PlayOrPauseSync(bool play)
    {
        if (blueToothOrSocket)
        {
            //type command data
            SocketModel playSM = new SocketModel(6, 6, play ? 1 : 2);
            BlueToothManager.Instance.Send(playSM);
        }
        else
        {
            if (TCPServerNetManager.self != null)
            {
                TCPServerNetManager.self.Brocast(6, 6, play ? 1 : 2);
            }
        }
    }
}
