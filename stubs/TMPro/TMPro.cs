// Stand-in for TextMeshPro (TMPro): text components and the input field, keeping their text and colour.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        public float alpha
        {
            get { return color.a; }
            set { var c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
