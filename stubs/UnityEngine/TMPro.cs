// Stand-in for TextMeshPro (TMPro): TMP_Text keeps its text and colour; preferredHeight is lines × a fixed line height.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public const float LineHeight = 40f;

        string content = "";

        public virtual string text { get { return content; } set { content = value ?? ""; } }

        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

        public float preferredHeight { get { return content.Length == 0 ? 0f : content.Split('\n').Length * LineHeight; } }
    }

    /// <summary>The concrete text component the host adds (AddComponent&lt;TextMeshProUGUI&gt;()).</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
