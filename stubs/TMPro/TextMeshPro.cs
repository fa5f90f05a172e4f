// Stand-in for TextMesh Pro (TMPro.TextMeshPro, TMPro.TextMeshProUGUI): text components that keep
// their text and font size; nothing is drawn. The UGUI one's canvas is the text component itself
// (no Canvas stand-in exists): turning the canvas off turns this text off, which is what the caller sees.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public Color color { get; set; } = Color.white;
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public Behaviour canvas => this;
    }
}
