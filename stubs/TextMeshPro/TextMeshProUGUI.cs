// Stand-in for TextMesh Pro's UI text (namespace TMPro): it holds its text and shows it nowhere.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; }
    }
}
