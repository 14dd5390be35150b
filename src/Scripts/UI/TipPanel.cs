/*
 * Holds a title Text and a value Text, which callers fill through SetTitle and SetValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipPanel : MonoBehaviour
{
    public Text title;

    public Text value;

    public void SetTitle(string titleString)
    {
        title.text = titleString;
    }

    public void SetValue(string valueString)
    {
        value.text = valueString;
    }
}
