// Stand-in for UnityEngine.EventSystems: the event data and handler interfaces (the host raises the events).
namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class AxisEventData : BaseEventData { }
    public struct RaycastResult { public Vector2 screenPosition; }
    /// <summary>
    /// Here PointerEventData carries only delta and the current raycast's screen position, while
    /// Unity's also has position, button, press data and more.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;
        public RaycastResult pointerCurrentRaycast;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
}
