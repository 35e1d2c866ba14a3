// Stand-in for TextMeshPro (TMPro): text components and the input field, keeping their text and colour.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
