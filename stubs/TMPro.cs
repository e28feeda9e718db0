// Stand-in for TextMeshPro (TMPro): text components that hold their text and colour.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = string.Empty;
    }

    /// <summary>UI text.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Text in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
