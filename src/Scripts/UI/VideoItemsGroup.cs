/*
 * Fills a fixed row of item slots from the static API.allVideoData list, hiding slots that fall
 * outside it. Each slot shows the title up to the first "——" or "|", so "A——B" shows "A". It takes
 * a thumbnail from API.Instance.videoTextures when one exists at that index, and on click asks
 * MenuManager to play that video.
 */
using UnityEngine;

/// <summary>
/// 一页视频预览Item
/// </summary>
public class VideoItemsGroup : MonoBehaviour
{
    public VideoItem[] videoItems;

    /// <summary>
    /// 第i个Item显示第startIndex + i个视频，超出列表的隐藏
    /// </summary>
    public void Init(int startIndex)
    {
        for (int i = 0; i < videoItems.Length; i++)
        {
            int index = startIndex + i;
            VideoItem videoItem = videoItems[i];
            if (index < 0 || index >= API.allVideoData.data.Count)
            {
                videoItem.gameObject.SetActive(false);
                continue;
            }

            videoItem.gameObject.SetActive(true);
            videoItem.SetData(index, API.allVideoData.data[index]);
            if (!string.IsNullOrEmpty(API.allVideoData.data[index].title))
                videoItem.title.text = API.allVideoData.data[index].title.Replace("——", "|").Split('|')[0];

            if (API.Instance.videoTextures != null && index < API.Instance.videoTextures.Length)
                videoItem.thumbnail.texture = API.Instance.videoTextures[index];
            else
                videoItem.thumbnail.texture = null;

            // index is declared inside the loop, so each lambda keeps its own slot's value and not
            // the last one.
            videoItem.onClick = () => { MenuManager.Instance.ChangeToPlay((int)API.allVideoData.data[index].videoId, null, true, 0); };
        }
    }
}
