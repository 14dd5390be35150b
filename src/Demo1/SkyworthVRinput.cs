/*
 * Gvr controller input. When Escape or the app button goes down, it fires circlePerssDownEventT2
 * with a point three units ahead and half a unit below the head, plus the head's rotation, and
 * restarts a hold timer. Holding the button for one second fires TouchpadPerssDownEvent once per
 * press.
 */
using UnityEngine;
using ZZTool;

public class SkyworthVRinput : InputCheck {
    
    float pressTime;
    bool invoke;

    void Start() {
        
    }

    protected override void OperateCheck() {
        base.OperateCheck();

        if(Input.GetKeyDown(KeyCode.Escape) || GvrControllerInput.AppButtonDown) {
            InputManager.Instance.curInput.deviceContro.circlePerssDownEventT2.Invoke(GvrHead.Instance.transform.position + GvrHead.Instance.transform.rotation * (Vector3.down * 0.5f + Vector3.forward * 3f),
                GvrHead.Instance.transform.rotation);
            pressTime = 0;
            invoke = false;
        }

        // The press frame also counts, so time builds up from that frame on; at 60 fps the event
        // fires after about 60 frames.
        if(Input.GetKey(KeyCode.Escape) || GvrControllerInput.AppButton) {
            pressTime += Time.deltaTime;
            if(pressTime >= 1 && !invoke) {
                invoke = true;
                InputManager.Instance.curInput.deviceContro.TouchpadPerssDownEvent.Invoke();
            }
        }
    }

    public void circlePerssDown() {
        if(this.gameObject.activeSelf == false) return;
        InputManager.Instance.curInput.deviceContro.circlePerssDownEventT2.Invoke(GvrHead.Instance.transform.position + GvrHead.Instance.transform.rotation * (Vector3.down * 0.5f + Vector3.forward * 3f),
                GvrHead.Instance.transform.rotation);
        pressTime = 0;
        invoke = false;
    }

    /// <summary>
    /// Adds one deltaTime per call, so it must be called on every frame of the hold.
    /// circlePerssDown resets the timer.
    /// </summary>
    public void TouchpadPerssDown() {
        if(this.gameObject.activeSelf == false) return;
        pressTime += Time.deltaTime;
        if(pressTime >= 1 && !invoke) {
            invoke = true;
            InputManager.Instance.curInput.deviceContro.TouchpadPerssDownEvent.Invoke();
        }
    }
}
