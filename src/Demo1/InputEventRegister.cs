/*
 * In Awake, wires the current input's circle and touchpad events to API handlers. This relies on
 * InputManager having set curInput by then.
 */
using ZZTool;

public class InputEventRegister : Singleton<InputEventRegister> {
    protected override void Awake() {
        base.Awake();
        Register();
    }

    public void Register() {
        
        InputManager.Instance.curInput.deviceContro.circlePerssDownEventT2.AddListener(API.Instance.SetFunctionActive);
        InputManager.Instance.curInput.deviceContro.TouchpadPerssDownEvent.AddListener(API.Instance.ViewLock);

    }
}
