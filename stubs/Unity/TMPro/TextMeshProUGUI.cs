// Stand-in for TextMeshPro (TMPro): a UI text.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic { public string text = ""; }
}
