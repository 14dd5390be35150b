/*
 * Base for device inputs: Update calls OperateCheck every frame, and Shake does nothing unless a
 * subclass overrides it.
 */
using UnityEngine;

public class InputCheck :MonoBehaviour {

    public DeviceContro deviceContro;

    protected virtual void Update() {
        OperateCheck();
    }

    protected virtual void OperateCheck() { }
    public GameObject player;

    public virtual void Shake() { }

}
