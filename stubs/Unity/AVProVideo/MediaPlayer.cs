// Stand-in for AVPro Video (RenderHeads.Media.AVProVideo): no decoder or renderer; it reads the file or URL, takes the duration
// from the MP4's mvhd box, runs a clock in real time while playing and raises AVPro's events in its order.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None, LoadFailed, DecodeFailed }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error, Stalled, Unstalled, ResolutionChanged, StartedSeeking, FinishedSeeking }
    }

    public interface IMediaControl
    {
        bool IsPlaying();
        bool IsPaused();
        bool IsBuffering();
        bool IsMuted();
        float GetVolume();
        float GetCurrentTimeMs();
        void Seek(float timeMs);
        void SeekFast(float timeMs);
        void Play();
        void Pause();
        void Stop();
        void Rewind();
        void CloseVideo();
        void MuteAudio(bool mute);
        void SetVolume(float volume);
    }

    public interface IMediaInfo { float GetDurationMs(); }

    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToStreamingAssetsFolder }

        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        public string m_VideoPath;
        public MediaPlayerEvent Events { get; } = new MediaPlayerEvent();
        public IMediaControl Control => this;
        public IMediaInfo Info => this;

        int openCount;
        bool opening, loaded, playing, paused, stalled, muted, playWhenLoaded, startedSent, seekPending;
        float timeMs, durationMs, volume = 1;

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            if (opening || loaded) CloseVideo();
            if (string.IsNullOrEmpty(path)) return false;
            m_VideoPath = path;
            opening = true;
            playWhenLoaded = autoPlay;
            int open = ++openCount;
            Task.Run(() =>
            {
                float duration = -1;
                try { duration = Mp4DurationMs(path.StartsWith("http") ? http.GetByteArrayAsync(path).Result : File.ReadAllBytes(path)); }
                catch (Exception) { }
                Host.Post(() => { if (this && open == openCount) Loaded(duration); });
            });
            return true;
        }

        void Loaded(float duration)
        {
            opening = false;
            if (duration <= 0) { Raise(MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed); return; }
            loaded = true;
            durationMs = duration;
            timeMs = Mathf.Clamp(timeMs, 0, durationMs);
            Raise(MediaPlayerEvent.EventType.ReadyToPlay);
            // FirstFrameReady follows ReadyToPlay at once here with no frame decoded, unlike
            // AVPro, which raises it only once a first video frame is available.
            Raise(MediaPlayerEvent.EventType.FirstFrameReady);
            if (playWhenLoaded) Play();
        }

        static float Mp4DurationMs(byte[] d)
        {
            for (int i = 4; i + 32 <= d.Length; i++)
            {
                if (d[i] != 'm' || d[i + 1] != 'v' || d[i + 2] != 'h' || d[i + 3] != 'd') continue;
                bool v1 = d[i + 4] == 1;
                int p = i + (v1 ? 24 : 16);
                ulong scale = Big(d, p, 4), duration = Big(d, p + 4, v1 ? 8 : 4);
                return scale == 0 ? -1 : duration * 1000f / scale;
            }
            return -1;
        }
        static ulong Big(byte[] d, int at, int n)
        {
            ulong v = 0;
            for (int k = 0; k < n; k++) v = v << 8 | d[at + k];
            return v;
        }

        void Raise(MediaPlayerEvent.EventType type, ErrorCode code = ErrorCode.None) => Events.Invoke(this, type, code);

        void Update()
        {
            if (seekPending) { seekPending = false; Raise(MediaPlayerEvent.EventType.FinishedSeeking); }
            if (!playing || stalled) return;
            timeMs += Time.deltaTime * 1000;
            if (timeMs < durationMs) return;
            timeMs = durationMs;
            playing = false;
            Raise(MediaPlayerEvent.EventType.FinishedPlaying);
        }

        /// <summary>The host's stall command: a network stall starts or ends.</summary>
        public void SetStalled(bool stall)
        {
            // This method is not part of AVPro, whose Stalled and Unstalled events come from the
            // platform player's buffering. Here only this call sets them and what IsBuffering
            // reports.
            stalled = stall;
            Raise(stall ? MediaPlayerEvent.EventType.Stalled : MediaPlayerEvent.EventType.Unstalled);
        }

        public void Play()
        {
            paused = false;
            if (!loaded) { playWhenLoaded = opening; return; }
            if (timeMs >= durationMs) timeMs = 0;
            playing = true;
            if (startedSent) return;
            startedSent = true;
            Raise(MediaPlayerEvent.EventType.Started);
        }
        public void Pause() { playing = false; playWhenLoaded = false; paused = true; }
        public void Stop() { playing = false; playWhenLoaded = false; }
        public void CloseVideo()
        {
            openCount++;
            bool wasOpen = opening || loaded;
            opening = loaded = playing = paused = startedSent = seekPending = false;
            timeMs = durationMs = 0;
            if (wasOpen) Raise(MediaPlayerEvent.EventType.Closing);
        }

        public bool IsPlaying() => playing;
        public bool IsPaused() => paused;
        public bool IsBuffering() => stalled;
        public bool IsMuted() => muted;
        public float GetVolume() => volume;
        public float GetCurrentTimeMs() => timeMs;
        public float GetDurationMs() => durationMs;
        public void Seek(float ms)
        {
            Raise(MediaPlayerEvent.EventType.StartedSeeking);
            timeMs = loaded ? Mathf.Clamp(ms, 0, durationMs) : Math.Max(ms, 0);
            seekPending = true;
        }
        public void SeekFast(float ms) => Seek(ms);
        public void Rewind() => timeMs = 0;
        public void MuteAudio(bool mute) => muted = mute;
        public void SetVolume(float v) => volume = v;
    }
}
