/*
 * HVR controller input. Each frame, OperateCheck computes a spawn point from the left camera
 * object, or from the single camera object when there is none. On Button1 or the A key it fires
 * circlePerssDownEventT2 with that point and the object's rotation. circlePerssDown does the same
 * outside the frame check and does nothing while this GameObject is inactive.
 */
using UnityEngine;
using HVRCORE;

public class HVRInput : InputCheck {
    IControllerHandle controllerHandle;

    // 正在使用的控制器索引
    int[] indices;
    IController controller;

    void Start() {
        // HVR套件的控制器API
        controllerHandle = HvrApi.GetControllerHandle();
        indices = controllerHandle.GetValidIndices();
        // Takes the second valid controller index, so fewer than two valid indices throws here.
        controller = controllerHandle.GetControllerByIndex(indices[1]);
    }

    protected override void OperateCheck() {
        base.OperateCheck();

        // The offset is five units forward and one down in the object's own axes. It is then
        // rotated by a Quaternion.Euler built from the rotation's x, y and z components, used as
        // degrees.
        Vector3 v3 = HVRLayoutCore.m_LeftCamObj ? Quaternion.Euler(
            HVRLayoutCore.m_LeftCamObj.rotation.x, HVRLayoutCore.m_LeftCamObj.rotation.y, HVRLayoutCore.m_LeftCamObj.rotation.z) * (HVRLayoutCore.m_LeftCamObj.transform.forward * 5 + HVRLayoutCore.m_LeftCamObj.transform.up * -1)
            :
            Quaternion.Euler(
            HVRLayoutCore.m_SingleCtrObj.rotation.x, HVRLayoutCore.m_SingleCtrObj.rotation.y, HVRLayoutCore.m_SingleCtrObj.rotation.z) * (HVRLayoutCore.m_SingleCtrObj.transform.forward * 5 + HVRLayoutCore.m_SingleCtrObj.transform.up * -1);

        // The event goes to whichever input InputManager currently holds as curInput, which need
        // not be this one.
        if (controller.IsButtonDown(ButtonType.Button1) || Input.GetKeyDown(KeyCode.A)) {
            if (HVRLayoutCore.m_LeftCamObj)
                InputManager.Instance.curInput.deviceContro.circlePerssDownEventT2.Invoke(v3, HVRLayoutCore.m_LeftCamObj.rotation);
            else
                InputManager.Instance.curInput.deviceContro.circlePerssDownEventT2.Invoke(v3, HVRLayoutCore.m_SingleCtrObj.rotation);
        }
    }

    public void circlePerssDown() {
        if (this.gameObject.activeSelf == false) return;
        //创建Function的位置

        Vector3 v3 = HVRLayoutCore.m_LeftCamObj? Quaternion.Euler(
            HVRLayoutCore.m_LeftCamObj.rotation.x, HVRLayoutCore.m_LeftCamObj.rotation.y, HVRLayoutCore.m_LeftCamObj.rotation.z) * (HVRLayoutCore.m_LeftCamObj.transform.forward * 5 + HVRLayoutCore.m_LeftCamObj.transform.up * -1)
            :
            Quaternion.Euler(
            HVRLayoutCore.m_SingleCtrObj.rotation.x, HVRLayoutCore.m_SingleCtrObj.rotation.y, HVRLayoutCore.m_SingleCtrObj.rotation.z) * (HVRLayoutCore.m_SingleCtrObj.transform.forward * 5 + HVRLayoutCore.m_SingleCtrObj.transform.up * -1);

        if (HVRLayoutCore.m_LeftCamObj)
            InputManager.Instance.curInput.deviceContro.circlePerssDownEventT2.Invoke(v3, HVRLayoutCore.m_LeftCamObj.rotation);
        else InputManager.Instance.curInput.deviceContro.circlePerssDownEventT2.Invoke(v3, HVRLayoutCore.m_SingleCtrObj.rotation);

    }


}
