// Stand-in for Unity's engine services and built-in components (Debug, Time, Application, Resources, Input,
// Camera, renderers, Animator, audio, textures, colliders, inspector attributes): plain, no renderer or audio output.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();
        static void Write(string text) { lock (gate) Console.WriteLine(text); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        /// <summary>
        /// Errors go to the console as plain lines marked only by an "Error: " prefix, not to
        /// Unity's log with its error type and context object.
        /// </summary>
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    public static class Time
    {
        public static float time => Host.time;
        public static float deltaTime => Host.deltaTime;
    }

    public static class Application
    {
        /// <summary>Set by the host (the player's --data option).</summary>
        public static string persistentDataPath { get; set; } = ".";
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.Load<Object>(path);
        public static T Load<T>(string path) where T : Object => Host.Load<T>(path);
        /// <summary>
        /// Nothing is unloaded here, unlike Unity, which frees assets no longer referenced; only an
        /// operation object is returned.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public enum KeyCode { None, A, G, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.IsDown(key);
        public static bool GetKey(KeyCode key) => Host.IsHeld(key);
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class Camera : Behaviour { public float fieldOfView = 60; }
    public class Material : Object { public Color color = Color.white; }
    public class Renderer : Component { public Material material = new Material(); }
    public class MeshRenderer : Renderer { }
    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => integers[name] = value;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { public byte[] bytes; }
    public class Sprite : Object { }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Keeps a clip's play position: it advances with real time while playing and enabled.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time >= clip.length) { time = 0; isPlaying = false; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Named by a using only.</summary>
    public static class SceneManager { }
}
