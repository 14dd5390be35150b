/*
 * Swaps an external AudioSource track in for a video's own sound. PlayD starts the clip at the
 * source's current position and mutes the AVPro MediaPlayer, while PlayLocalSource unmutes the
 * player and disables the source.
 */
using System.Collections;
using System.Collections.Generic;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    public MediaPlayer mediaPlayer;
    public AudioSource audioSource;
    public float time;

    public void Play(AudioClip audioClip, bool firstPlay)
    {
        StartCoroutine(PlayD(audioClip, firstPlay));
    }

    public IEnumerator PlayD(AudioClip audioClip, bool firstPlay)
    {
        // firstPlay restarts from zero. The time is read one frame after the source is enabled,
        // then set again once the new clip plays, so the switch keeps the playback position.
        if (firstPlay) audioSource.time = 0;
        audioSource.enabled = true;
        yield return null;
        time = audioSource.time;
        print("BeforeChangeAudioClip__SourceTime:" + audioSource.time);
        audioSource.clip = audioClip;
        audioSource.Play();
        audioSource.time = time;
        print("AfterChangeAudioClip__SourceTime:" + audioSource.time);
        AudioManager.Instance.mediaPlayer.Control.MuteAudio(true);
    }

    public void PlayLocalSource()
    {
        AudioManager.Instance.mediaPlayer.Control.MuteAudio(false);
        audioSource.enabled = false;
    }

    /// <summary>
    /// 总时长-已播放时长
    /// </summary>
    /// <returns></returns>
    private int RemainingTime() {
        // Both values are truncated to whole seconds first; for example, 125.9 s total and 60.4 s
        // played give 125 - 60 = 65.
        int totalDuration = (int)(mediaPlayer.Info.GetDurationMs() / 1000f);
        int playerDuration = (int)(mediaPlayer.Control.GetCurrentTimeMs() / 1000f);
        return totalDuration - playerDuration;
    }

}
