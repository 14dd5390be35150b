/*
 * One preview tile in the menu, holding its data index, thumbnail and title, and running a click
 * action set by MenuManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;



public class VideoItem : MonoBehaviour
{
    public int ID;
    public Button button;
    public RawImage thumbnail;
    public Text title;
    public GameObject curPlayIdentifierTip;
    public EndCall onClick;

    public void OnClick()
    {
        // Acts only when the item is active and its button is enabled and interactable, and ends
        // any hover scale first.
        if (gameObject.activeSelf && button.enabled && button.interactable && this.gameObject.activeInHierarchy)
        {
            var side = this.GetComponentInChildren<UIOperatorEvent>();
            if (side)
                side.ExitHoverScale();

            onClick.Invoke();
        }
    }

    /// <summary>
    /// ID is the data index that MenuManager uses to look up the item's texture.
    /// </summary>
    public void SetData(int ID, VideoDataZ info)
    {
        this.ID = ID;
        title.text = info.title;
    }
}
