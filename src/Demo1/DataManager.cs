/*
 * Holds the chosen language both as a string and as its index in the selected video's
 * videoDetailList. Each setter derives the other value from API.allVideoData at
 * VCR_AVP.Instance.selectedIndex.
 */
using UnityEngine;
using ZZTool;

/// <summary>
/// 新加的和Api无关的类，先方便存数据用
/// </summary>
public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// 需要于语言选择保存的语言信息（语言字符串，区分大小写）
    /// </summary>
    public string curLanguage;
    public int curLanguageIndex = 0;


    /// <summary>
    /// 设置语言
    /// </summary>
    public void SetCurLanguage(string curlang)
    {
        curLanguage = curlang;
        // The match is case-sensitive and the last matching entry wins. With no match,
        // curLanguageIndex keeps its previous value.
        for(int i = 0; i < API.allVideoData.data[VCR_AVP.Instance.selectedIndex].videoDetailList.Count; i++) {

            if(API.allVideoData.data[VCR_AVP.Instance.selectedIndex].videoDetailList[i].lang == curLanguage) {
                curLanguageIndex = i;
            }
        }
    }

    public void SetCurLanguage(int languageSelectIndex)
    {
        curLanguageIndex = languageSelectIndex;
        // An index outside the list throws.
        curLanguage = API.allVideoData.data[VCR_AVP.Instance.selectedIndex].videoDetailList[curLanguageIndex].lang;
    }

}
