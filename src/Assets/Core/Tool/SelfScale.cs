/*
 * Animates a uniform localScale between minScale and maxScale using a progress value clamped to
 * 0–1. The value rises while enlarge is true and falls otherwise, at speedMultiple per second, and
 * isLoop flips enlarge at each end so the object pulses.
 */
using UnityEngine;
/// <summary>
/// 物体随着 自最开始生成以来 的time进行自动放大缩小
/// </summary>
public class SelfScale : MonoBehaviour
{
    public float maxScale;
    public float minScale;
    private float scaleNum;
    public bool enlarge;
    public bool autoPlay;
    public bool isLoop;
    public float speedMultiple;

    // Update is called once per frame
    void Update()
    {
        if (enlarge)
        {
            scaleNum += Time.deltaTime * speedMultiple;
            if (scaleNum >= 1)
            {
                scaleNum = 1;
                if (isLoop)
                {
                    enlarge = !enlarge;
                }
            }
        }
        else
        {
            scaleNum -= Time.deltaTime * speedMultiple;
            if (scaleNum <= 0)
            {
                scaleNum = 0;
                if (isLoop)
                {
                    enlarge = !enlarge;
                }
            }
        }
        // Progress maps linearly onto the scale, e.g. min 1, max 3 and scaleNum 0.25 give 1.5 on
        // every axis.
        transform.localScale = Vector3.Lerp(minScale * Vector3.one, maxScale * Vector3.one, scaleNum);
        // Without autoPlay, enlarge is cleared after every frame, so setting it from outside grows
        // the object for only that frame before it starts shrinking again.
        if (!autoPlay)
        {
            enlarge = false;
        }
    }
}
