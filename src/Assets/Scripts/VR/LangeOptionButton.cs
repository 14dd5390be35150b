/*
 * Shows this option's selectedTip and hides the tips of the other options found under the same
 * parent.
 */
using UnityEngine;

/// <summary>
/// 语言选项：选中时显示选中标记，同组其他选项隐藏
/// </summary>
public class LangeOptionButton : MonoBehaviour
{
    public GameObject selectedTip;

    public void Select()
    {
        // GetComponentsInChildren skips inactive objects, so a hidden option keeps its tip as it
        // was.
        foreach (LangeOptionButton option in transform.parent.GetComponentsInChildren<LangeOptionButton>())
        {
            option.selectedTip.SetActive(option == this);
        }
    }
}
