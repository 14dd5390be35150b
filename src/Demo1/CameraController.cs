/*
 * Adjusts the 360 video view. HeightControl steps the "360SphereVideo" object up or down, and
 * ViewControl steps the field of view of every camera under the active player rig. The Changed
 * variants set height and view directly from a value in -1..1. Awake publishes Instance for other
 * components, and Start must have run before any of these methods, since it finds VideoView and
 * cams.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour {

    public static CameraController Instance;




    //动态设置摄像机 海拔
    public List<Camera> hvrCameras;
    public List<Camera> hvrUICameras;

    public GameObject VideoUI;

    public GameObject VideoView;

    //动态设置摄像机 视野
    public Camera[] cams;

    private float minHeight = -1f;
    private float maxHeight = 1f;

    private float minView = -1.1f;
    private float maxView = 2.1f;


    public float CurrentHeight = 0f;
    public float CurrentView = 0f;

    private float originalView = 0f;
    private void Awake() {
        Instance = this;
    }
    // Use this for initialization
    void Start () {
        VideoView = GameObject.Find("360SphereVideo");
        // Input index 0 takes the cameras under "HVRCamera"; any other index takes those under
        // "SKY_Player".
        if (InputManager.Instance.curInputIndex == 0)
            cams = GameObject.Find("HVRCamera").GetComponentsInChildren<Camera>();
        else cams = GameObject.Find("SKY_Player").GetComponentsInChildren<Camera>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// 给摄像机高度设置
    /// </summary>
    /// <param name="isAdd"> 每次变化 0.2 </param>
    public float HeightControl(bool isAdd) {

        // The bound is tested before the step, so a step can pass it. From y = 0.5, one up step
        // reaches 0.7; from y = -0.3, one down step reaches -0.5.
        if (isAdd) {
            if (VideoView.transform.position.y < 0.6f) {
                VideoView.transform.position += Vector3.up * 0.2f;
            }
        }
        else {
            if (VideoView.transform.position.y > -0.4f) {
                VideoView.transform.position -= Vector3.up * 0.2f;
            }
        }
        return VideoView.transform.position.y;
    }


    /// <summary>
    /// 数值化修改
    /// </summary>
    /// <param name="value"> 数值变化区间1 至 -1 </param>
    public float HeightControlChanged(float value) {

        // This also resets x and z to 0. A value of 1 gives y = 0.2, and -1 gives y = -0.2.
        VideoView.transform.position = new Vector3(0, value * 0.2f,0);

        return VideoView.transform.position.y;
    }


    /// <summary>
    /// 设置摄像机视野
    /// </summary>
    /// <param name="isAdd"></param>
    public float ViewControl(bool isAdd) {

        // With isAdd false, each camera widens by 20 degrees while under 155. With isAdd true,
        // each narrows by 20 while over 55. Each camera is checked on its own.
        if (isAdd == false) {

            for (int i = 0; i < cams.Length; i++) {
                if (cams[i].fieldOfView < 155) {
                    cams[i].fieldOfView += 20;
                }
            }
        }
        else {

            for (int i = 0; i < cams.Length; i++) {
                if (cams[i].fieldOfView > 55) {
                    cams[i].fieldOfView -= 20;
                }
            }
        }

        // Maps the first camera's field of view back to the -1..1 scale used by
        // ViewControlChanged: 95 gives 0, 75 gives 1 and 115 gives -1.
        return -(cams[0].fieldOfView - 95f) * 0.05f;
    }

    /// <summary>
    /// 数值化修改
    /// </summary>
    /// <param name="value"> 数值变化 1 至 -1 </param>
    public float ViewControlChanged(float value) {

        for (int i = 0; i < cams.Length; i++) {
            // A value of 1 gives 75 degrees and -1 gives 115, so a larger value narrows the view.
            cams[i].fieldOfView = 95-(value * 20f);
        }

        return -(cams[0].fieldOfView - 95f) * 0.05f;
    }


    /// <summary>
    /// 区间映射
    /// </summary>
    /// <param name="value"></param>
    /// <param name="InFrom"></param>
    /// <param name="InEnd"></param>
    /// <param name="OutFrom"></param>
    /// <param name="OutEnd"></param>
    /// <returns></returns>
    float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd) {

        // Example: value 0.5 with input range 0..1 and output range 10..20 gives fraction 0.5 and
        // output 15. If InFrom equals InEnd, the fraction is 0/0 and the result is NaN.
        value = Mathf.Clamp(value, InFrom, InEnd);

        float allLenth = Mathf.Abs(InEnd - InFrom);
        float curLength = Mathf.Abs(value - InFrom);
        float persentLength = curLength / allLenth;
        float outValue = OutFrom + (OutEnd - OutFrom) * (persentLength);
        return outValue;
    }
}
