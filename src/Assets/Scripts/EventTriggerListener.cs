/*
 * Turns EventSystem callbacks on one object into UnityEvents whose listeners also receive that
 * object. Get attaches the component to an object or finds the one already there. Each interface
 * method then invokes the matching event with gameObject and the event data. Program's slide and
 * pointer commands call these same interfaces directly, so onEndDrag, onEnter and onExit listeners
 * also run for those typed commands.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// UI事件监听：把指针、拖拽、选择事件转成带GameObject参数的事件
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler,
    IPointerEnterHandler, IPointerExitHandler, IScrollHandler, IMoveHandler, ISelectHandler, IUpdateSelectedHandler
{
    /// <summary>
    /// Concrete UnityEvent types for the three kinds of event data these callbacks receive.
    /// </summary>
    public class PointerEvent : UnityEvent<GameObject, PointerEventData> { }
    public class AxisEvent : UnityEvent<GameObject, AxisEventData> { }
    public class BaseEvent : UnityEvent<GameObject, BaseEventData> { }

    /// <summary>
    /// Separate from any Button.onClick on the same object. It fires on OnPointerClick from the
    /// EventSystem.
    /// </summary>
    public PointerEvent onClick = new PointerEvent();
    public PointerEvent onBeginDrag = new PointerEvent();
    public PointerEvent onDrag = new PointerEvent();
    public PointerEvent onEndDrag = new PointerEvent();
    public PointerEvent onEnter = new PointerEvent();
    public PointerEvent onExit = new PointerEvent();
    public PointerEvent onScroll = new PointerEvent();
    public AxisEvent onMove = new AxisEvent();
    public BaseEvent onSelect = new BaseEvent();
    public BaseEvent onUpdateSelect = new BaseEvent();

    /// <summary>
    /// Adds a component only when GetComponent finds none, so repeated Get calls on one object
    /// share one listener and its event lists.
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    /// <summary>
    /// Passing gameObject lets one handler serve many objects and tell which one fired.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(gameObject, eventData); }
    public void OnBeginDrag(PointerEventData eventData) { onBeginDrag.Invoke(gameObject, eventData); }
    public void OnDrag(PointerEventData eventData) { onDrag.Invoke(gameObject, eventData); }
    public void OnEndDrag(PointerEventData eventData) { onEndDrag.Invoke(gameObject, eventData); }
    public void OnPointerEnter(PointerEventData eventData) { onEnter.Invoke(gameObject, eventData); }
    public void OnPointerExit(PointerEventData eventData) { onExit.Invoke(gameObject, eventData); }
    public void OnScroll(PointerEventData eventData) { onScroll.Invoke(gameObject, eventData); }
    public void OnMove(AxisEventData eventData) { onMove.Invoke(gameObject, eventData); }
    public void OnSelect(BaseEventData eventData) { onSelect.Invoke(gameObject, eventData); }
    public void OnUpdateSelected(BaseEventData eventData) { onUpdateSelect.Invoke(gameObject, eventData); }
}
