// Stand-in for the Android side that the Unity code calls through AndroidJavaClass/AndroidJavaObject: the Java classes it names,
// written in C# under their Java names. Android itself is not rebuilt.
using System.IO;
using UnityEngine;

namespace java.io
{
    public class File
    {
        readonly string path;
        public File(string path) { this.path = path; Directory.CreateDirectory(path); }
        public string getAbsolutePath() => path;
    }
}

namespace android.app
{
    public class Activity
    {
        /// <summary>One external files folder, emulated (the device's own memory), under persistentDataPath.</summary>
        public java.io.File[] getExternalFilesDirs(string type) => new[] { new java.io.File(Path.Combine(Application.persistentDataPath, "external")) };
    }
}

namespace android.os
{
    public static class Environment
    {
        public static bool isExternalStorageRemovable(java.io.File path) => false;
        public static bool isExternalStorageEmulated(java.io.File path) => true;
    }
}

namespace com.unity3d.player
{
    public class UnityPlayer { public static readonly android.app.Activity currentActivity = new android.app.Activity(); }
}

namespace com.talrilor.hvr_local_v2.ui
{
    /// <summary>The Android app's screens that Unity hands back to when it finishes.</summary>
    public class AppScreen
    {
        readonly string name;
        public AppScreen(string name) { this.name = name; }
        public void unityFinish() => Debug.Log(name + ".unityFinish: back to the Android app");
    }
    public class main { public static readonly AppScreen ScreenActivity = new AppScreen("ScreenActivity"); }
    public class glview { public static readonly AppScreen GlSurfaceActivity = new AppScreen("GlSurfaceActivity"); }
}
