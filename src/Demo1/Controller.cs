/*
 * Handles HVR controller buttons and keyboard keys each frame, but only while API reports a passed
 * user authority and its state is not the authority state. Button1 or A toggles a "Function" menu
 * prefab in front of the camera. Home or Space recentres the video sphere and subtitles on the
 * camera's facing, and the trigger resets them. Arrow keys drive CameraController height and view.
 * It moves fields of VCR_AVP.Instance directly.
 */
using UnityEngine;
using HVRCORE;

public class Controller : MonoBehaviour {

    IControllerHandle controllerHandle;

    // 正在使用的控制器索引
    int[] indices;
    IController controller;

    public Transform cam;
    public Transform sphere;

    // Use this for initialization
    void Start () {

        // HVR套件的控制器API
        controllerHandle = HvrApi.GetControllerHandle();
        indices = controllerHandle.GetValidIndices();
        // Uses the second valid controller index, so GetValidIndices must return at least two
        // entries or this throws.
        controller = controllerHandle.GetControllerByIndex(indices[1]);
        if(Singleton<InputManager>.Instance.curInputIndex == 0)cam = GameObject.Find("HVRCamera/Camera Center").transform;
    }

    // Update is called once per frame
    void Update () {
        if(API.Instance.userAuthority!= API.Instance.passUserAuthority || API.Instance.curState == (int)State.authority) return;
        // The spawn point is five units along the camera's forward and one unit along its down.
        Vector3 v3 = cam.forward * 5 + cam.up * -1;
        if(Input.GetKeyDown(KeyCode.A)) {
            // Toggle: if no object is tagged "Function", the prefab is loaded from Resources and
            // placed at v3; otherwise one tagged object is destroyed. The rotation comes from the
            // left camera object when it exists, else from the single one.
            if(GameObject.FindGameObjectsWithTag("Function").Length == 0) {
                GameObject obj = Resources.Load("Function") as GameObject;
                if(HVRLayoutCore.m_LeftCamObj) Instantiate(obj,v3,HVRLayoutCore.m_LeftCamObj.rotation);
                else Instantiate(obj,v3,HVRLayoutCore.m_SingleCtrObj.rotation);
                
            }
            else {
                Destroy(GameObject.FindGameObjectWithTag("Function"));
            }
        }

        if(controller.IsButtonDown(ButtonType.Button1)) {
            if(GameObject.FindGameObjectsWithTag("Function").Length == 0) {
                GameObject obj = Resources.Load("Function") as GameObject;
                if(HVRLayoutCore.m_LeftCamObj) Instantiate(obj,v3,HVRLayoutCore.m_LeftCamObj.rotation);
                else Instantiate(obj,v3,HVRLayoutCore.m_SingleCtrObj.rotation);
                
            }
            else {
                Destroy(GameObject.FindGameObjectWithTag("Function"));
            }
        }

        // This runs on every frame the Home button or Space is held, not only on the press.
        if(controller.IsButtonPressed(ButtonType.HomeButton) || Input.GetKey(KeyCode.Space)) {
            if(GameObject.FindGameObjectsWithTag("Function").Length == 0 || Function.Instance == null) {
                if(VCR_AVP.Instance.cam == null) {
                    VCR_AVP.Instance.GetCam();
                }
                // The sphere takes the camera's rotation turned 180 degrees about y.
                VCR_AVP.Instance.sphere.rotation = VCR_AVP.Instance.cam.rotation * Quaternion.Euler(0,180,0);
                // While parented to the camera, the field sits at subtitlePos + down in camera
                // space. Its world position is then read, and after unparenting it moves one more
                // unit down in world space.
                VCR_AVP.Instance.subtitleField.transform.parent = VCR_AVP.Instance.cam;
                VCR_AVP.Instance.subtitleField.transform.localPosition = VCR_AVP.Instance.subtitlePos + Vector3.down;
                VCR_AVP.Instance.subtitleField.transform.localRotation = VCR_AVP.Instance.subtitleRot;

                Vector3 subtitlePos1 = VCR_AVP.Instance.subtitleField.transform.position;
                VCR_AVP.Instance.subtitleField.transform.parent = null;
                VCR_AVP.Instance.subtitleField.transform.position = subtitlePos1 + Vector3.down;
            }

        }

        // The arrow keys are in the same else-if chain, so they are ignored on a frame where the
        // trigger goes down.
        if(controller.IsButtonDown(ButtonType.TriggerClick)) {
            if(GameObject.FindGameObjectsWithTag("Function").Length == 0) {
                // Unlike the Home path, this resets to a fixed world placement rather than one
                // based on the camera.
                VCR_AVP.Instance.sphere.rotation = Quaternion.Euler(0,180,0);
                
                VCR_AVP.Instance.subtitleField.transform.position = VCR_AVP.Instance.subtitlePos + Vector3.down;
                VCR_AVP.Instance.subtitleField.transform.rotation = VCR_AVP.Instance.subtitleRot;
            }

        }

        else if (Input.GetKeyDown(KeyCode.UpArrow)) {
            CameraController.Instance.HeightControl(true);
        }

        else if (Input.GetKeyDown(KeyCode.DownArrow)) {
            CameraController.Instance.HeightControl(false);
        }

        else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            // Left arrow narrows the view and right arrow widens it, following ViewControl's isAdd
            // meaning.
            CameraController.Instance.ViewControl(true);
        }

        else if (Input.GetKeyDown(KeyCode.RightArrow)) {
            CameraController.Instance.ViewControl(false);
        }

    }

    void OnApplicationPause(bool isPause) {

    }
}
