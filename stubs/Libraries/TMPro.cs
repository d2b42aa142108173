// Stand-in for TextMeshPro (TMPro): text components that keep their text and alpha, nothing is drawn.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float alpha { get { return color.a; } set { color = new UnityEngine.Color(color.r, color.g, color.b, value); } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
