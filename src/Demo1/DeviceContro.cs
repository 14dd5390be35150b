/*
 * Holds one set of bindable events per input device: press down, release and held for the trigger,
 * circle, grip and touchpad buttons, plus the same for touchpad up, down, left and right. Input
 * classes fire them through InputManager.Instance.curInput.deviceContro. Of these,
 * circlePerssDownEventT2, which carries a position and a rotation, and TouchpadPerssDownEvent are
 * the ones the input classes invoke and InputEventRegister listens to.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using ZZTool;

[System.Serializable]
public class DeviceContro :MonoBehaviour
{
    //Vive,Oculus,Hvr,Skyworth按键事件绑定
    public UnityEvent triggerPerssDownEvent;
    public UnityEvent triggerPerssUpEvent;
    public UnityEvent triggerPerssEvent;

    public UnityEvent circlePerssDownEvent;
    public UnityEvent circlePerssUpEvent;
    public UnityEvent circlePerssEvent;

    public UnityEvent gripPerssDownEvent;
    public UnityEvent gripPerssUpEvent;
    public UnityEvent gripPerssEvent;

    public UnityEvent TouchpadPerssDownEvent;
    public UnityEvent TouchpadPerssEvent;
    public UnityEvent TouchpadPerssUpEvent;

    public UnityEvent TouchpadUpPerssEvent;
    public UnityEvent TouchpadDownPerssEvent;
    public UnityEvent TouchpadLeftPerssEvent;
    public UnityEvent TouchpadRightPerssEvent;

    public UnityEvent TouchpadUpPerssUpEvent;
    public UnityEvent TouchpadDownPerssUpEvent;
    public UnityEvent TouchpadLeftPerssUpEvent;
    public UnityEvent TouchpadRightPerssUpEvent;

    public UnityEvent TouchpadUpPerssDownEvent;
    public UnityEvent TouchpadDownPerssDownEvent;
    public UnityEvent TouchpadLeftPerssDownEvent;
    public UnityEvent TouchpadRightPerssDownEvent;

    //有参数的按键事件
    public Event<Vector3, Quaternion> circlePerssDownEventT2 = new Event<Vector3, Quaternion>();


}
