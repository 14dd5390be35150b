/*
 * Shows and moves a progress tip image over a Slider while the pointer hovers it. Awake registers
 * handlers through EventTriggerListener and hides the tip at once. onEnter fades and scales the
 * tip in, then starts a coroutine that places it at the pointer every frame. onExit clears the
 * shared stay flag, which ends that loop, and fades and scales the tip out. The remaining handlers
 * only log.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZSlider : MonoBehaviour {

    //获取slider
    Slider slider;
    //进度提示文字
    public Image selectProgressTip;

    /// <summary>
    /// Bounds in the tip parent's local space, clamped per axis. For example, a pointer at (500,
    /// 20) with maxClamp (300, 0) puts the tip at (300, 0).
    /// </summary>
    public Vector2 minClamp, maxClamp;
    private void Awake() {
        slider = GetComponent<Slider>();
        #region 事件监听

        EventTriggerListener.Get(slider.gameObject).onClick.AddListener(onClick);
        EventTriggerListener.Get(slider.gameObject).onBeginDrag.AddListener(onBeginDrag);
        EventTriggerListener.Get(slider.gameObject).onDrag.AddListener(onDrag);
        EventTriggerListener.Get(slider.gameObject).onEndDrag.AddListener(onEndDrag);

        EventTriggerListener.Get(slider.gameObject).onEnter.AddListener(onEnter);
        EventTriggerListener.Get(slider.gameObject).onExit.AddListener(onExit);
        EventTriggerListener.Get(slider.gameObject).onMove.AddListener(onMove);
        // Scroll events reuse onEndDrag, so they only log.
        EventTriggerListener.Get(slider.gameObject).onScroll.AddListener(onEndDrag);

        EventTriggerListener.Get(slider.gameObject).onSelect.AddListener(onSelect);
        EventTriggerListener.Get(slider.gameObject).onUpdateSelect.AddListener(onUpdateSelect);
        #endregion
        selectProgressTip.gameObject.SetActive(true);
        // A zero duration sets alpha to 0 at once, so the tip is active but invisible until
        // onEnter.
        selectProgressTip.DOFade(0, 0);
    }

    void Start() {
    }
    private Vector2 deltaValue;
    private void onClick(GameObject go, PointerEventData eventData) {
        Debug.Log("OnClcik");
    }

    private void onBeginDrag(GameObject go, PointerEventData eventData) {
        Debug.Log("OnBeginDrag");
    }

    private void onDrag(GameObject go, PointerEventData eventData) {
        Debug.Log("onDrag");
        // deltaValue adds up every drag delta and is never reset, so it sums movement across all
        // drags.
        Debug.Log("deltaValue += eventData.delta:  "+(deltaValue+=eventData.delta));
    }

    private void onEndDrag(GameObject go, PointerEventData eventData) {
        Debug.Log("OnEndDrag");
    }

    bool stay;
    private void onEnter(GameObject go, PointerEventData eventData) {
        Debug.Log("onEnter");
        // The stay guard keeps repeated enter events from starting more coroutines while one is
        // running.
        if (!stay) {
            //进入显示
            stay = true;
            selectProgressTip.DOFade(1, 0.5f);
            selectProgressTip.transform.DOScale(Vector3.one, 0.5f);
            StartCoroutine(onPotionStay(eventData));
        }
    }

    private void onExit(GameObject go, PointerEventData eventData) {
        Debug.Log("onExit");
        // Clearing stay ends the onPotionStay loop at its next check.
        stay = false;
        selectProgressTip.DOFade(0, 0.5f);
        selectProgressTip.transform.DOScale(0, 0.5f);
    }

    private void onSelect(GameObject go, BaseEventData eventData) {
        Debug.Log("onSelect");
    }

    private void onUpdateSelect(GameObject go, BaseEventData eventData) {

    }

    private void onMove(GameObject go, AxisEventData eventData) {
        Debug.Log("onMove");
    }

    public IEnumerator onPotionStay(PointerEventData eventData) {
        while (this.stay) {
            RectTransform parentRectTrans = selectProgressTip.transform.parent.GetComponent<RectTransform>();//父控件的RectTransform
            Vector2 vecMouse = new Vector2();
            // Converts the screen position from the event data captured at onEnter into the
            // parent's local coordinates, using the first Camera found under VCR_AVP.Instance.cam.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTrans, new Vector2
                (eventData.pointerCurrentRaycast.screenPosition.x, eventData.pointerCurrentRaycast.screenPosition.y),
                VCR_AVP.Instance.cam.GetComponentInChildren<Camera>(), out vecMouse);
            selectProgressTip.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Clamp(vecMouse.x, minClamp.x, maxClamp.x), Mathf.Clamp(vecMouse.y, minClamp.y, maxClamp.y));
            // Waiting for the end of the frame repeats the placement once per frame until stay is
            // false.
            yield return new WaitForEndOfFrame();
        }
    }
}
