/*
 * Calls a method with no arguments on Android activity objects through Unity's Java bridge, and
 * declares two serializable data holders. CallAndroid does the call, and the two public wrappers
 * each pick one Java class, its static field and the method name.
 */
using UnityEngine;
using UnityEngine.UI;
public class Unity2Android : MonoBehaviour {
    private string activityName;


    /// <summary>
    /// Reads the static field named activityhName from the Java class as an object, then invokes
    /// method on it with args. Both Java wrappers are disposed when the method returns.
    /// </summary>
    private void CallAndroid(string packageName, string activityhName, string method, params object[] args) {
        using AndroidJavaClass jc = new AndroidJavaClass(packageName);

        if (jc!=null) {


            using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>(activityhName);
            if (jo != null) {

                jo.Call(method, args);
            } else {
                Debug.Log("activity is empty：" + activityhName);
            }

        } else {
            Debug.Log("package is empty：：" + packageName);
        }
    }

    public void ScreenActivity() {
        this.CallAndroid("com.talrilor.hvr_local_v2.ui.main", "ScreenActivity", "unityFinish");
    }

    public void GlSurfaceActivity() {
        this.CallAndroid("com.talrilor.hvr_local_v2.ui.glview", "GlSurfaceActivity", "unityFinish");
    }

}

[System.Serializable]
public class ScreenProtetionConfig {
    public string currentTime;
    public string totalTime;
    public string videoId;
    public string channelId;
    public string videoRatio;
    public string lang;
}
[System.Serializable]
public class FileConfig {
    public bool isInner { get; set; }
}
