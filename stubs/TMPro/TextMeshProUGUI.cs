// Stand-in for TextMesh Pro (TMPro.TextMeshProUGUI): a plain text holder written for this project.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }
}
