/*
 * UI tile for one video entry. SetData stores the tile's index and title, and a click starts
 * playback of that video through MenuManager. Hovering shows the title in a shared label and
 * tweens the tile's scale up to 1.1 and back to 1 over 0.2 s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MyElementUI : MonoBehaviour
{
    public int elementID;
    public string elementName;
    public string elementURL;
    public string elementSubtitle;

    public GameObject curPlayIdentifierTip;
    public RawImage texture;
    public Text title;

    private void Awake()
    {
        
    }
    public void SetData(int ID, VideoDataZ info)
    {
        elementID = ID;
        elementName = info.title;

        title.text = elementName;
    }

    public void onPreviewClick()
    {
        // elementID is used as an index into API.allVideoData.data, so SetData must be given that
        // list position.
        MenuManager.Instance.ChangeToPlay((int)API.allVideoData.data[elementID].videoId, null, true, 0L);
    }
    public void onHoverPreview(bool enter)
    {
        if (enter)
        {
            Function.Instance.curHoverPreviewTitle.text= elementName;
            transform.DOScale(Vector3.one * 1.1f, 0.2f);
        }
        else
        {
            Function.Instance.curHoverPreviewTitle.text = "";
            transform.DOScale(Vector3.one * 1f, 0.2f);
        }
    }
}
