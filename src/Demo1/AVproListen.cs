/*
 * Shows the state of an AVPro Video MediaPlayer. Start subscribes OnVideoEvent to the player's
 * events, so each event type is logged, and starts a coroutine that polls IsPlaying and
 * IsBuffering. The coroutine writes the two flags into the Text field once a second, and every
 * sixth second logs them to the console instead. Both mediaPlayer and text must be assigned before
 * Start, since neither is checked for null.
 */
using UnityEngine;
using System.Collections;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;

public class AVproListen : MonoBehaviour
{
    public MediaPlayer mediaPlayer;

    public Text text;



    void Start()
    {
        mediaPlayer.Events.AddListener(OnVideoEvent);
        // The coroutine has no exit of its own, so it keeps running for as long as Unity keeps
        // running coroutines on this component.
        StartCoroutine(PrintState());
    }


    /// <summary>
    /// Each pass of the loop takes six seconds: five text updates at seconds 1 to 5, then at second
    /// 6 a console line and no text update.
    /// </summary>
    IEnumerator PrintState()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            text.text = "isPlaying : " + mediaPlayer.Control.IsPlaying() + "; IsBuffering: " + mediaPlayer.Control.IsBuffering();
            
            yield return new WaitForSeconds(1f);
            text.text = "isPlaying : " + mediaPlayer.Control.IsPlaying() + "; IsBuffering: " + mediaPlayer.Control.IsBuffering();

            yield return new WaitForSeconds(1f);
            text.text = "isPlaying : " + mediaPlayer.Control.IsPlaying() + "; IsBuffering: " + mediaPlayer.Control.IsBuffering();

            yield return new WaitForSeconds(1f);
            text.text = "isPlaying : " + mediaPlayer.Control.IsPlaying() + "; IsBuffering: " + mediaPlayer.Control.IsBuffering();

            yield return new WaitForSeconds(1f);
            text.text = "isPlaying : " + mediaPlayer.Control.IsPlaying() + "; IsBuffering: " + mediaPlayer.Control.IsBuffering();

            yield return new WaitForSeconds(1f);

            print("MediaPlayer------isPlaying : " + mediaPlayer.Control.IsPlaying() + " ;  IsBuffering :" + mediaPlayer.Control.IsBuffering() );
        }

    }


    /// <summary>
    /// The MediaPlayer calls this for each event. The error code is printed only for Error and for
    /// event types that have no case of their own.
    /// </summary>
    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode er)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                Debug.Log("MediaPlayer------ReadyToPlay");
                break;
            case MediaPlayerEvent.EventType.FirstFrameReady:
                Debug.Log("MediaPlayer------First frame ready");
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                Debug.Log( "MediaPlayer------Finished");
                break;
            case MediaPlayerEvent.EventType.Stalled:
                Debug.Log( "MediaPlayer------Stalled");
                break;
            case MediaPlayerEvent.EventType.Unstalled:
                Debug.Log( "MediaPlayer------Unstalled");
                break;
            case MediaPlayerEvent.EventType.Closing:
                Debug.Log("MediaPlayer------Closing");
                break;
            case MediaPlayerEvent.EventType.Error:
                Debug.Log("MediaPlayer------Error  : " + er);
                break;
            default:
                Debug.Log("MediaPlayer------EventType : " + et + " ErrorCode : " + er);
                break;
        }
    }

}
