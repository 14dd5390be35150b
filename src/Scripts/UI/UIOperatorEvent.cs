using DG.Tweening;
using UnityEngine;

/// <summary>
/// UI悬停缩放
/// </summary>
public class UIOperatorEvent : MonoBehaviour
{
    /// <summary>
    /// 退出悬停：缩放还原为1
    /// </summary>
    public void ExitHoverScale()
    {
        transform.DOScale(Vector3.one, 0.2f);
    }
}
