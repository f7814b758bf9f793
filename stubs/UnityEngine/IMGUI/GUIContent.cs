// Stand-in for Unity's UnityEngine.GUIContent (the Unity Editor is not available here).
namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent()
        {
            text = string.Empty;
            tooltip = string.Empty;
        }

        public GUIContent(string text) : this(text, string.Empty)
        {
        }

        public GUIContent(string text, string tooltip)
        {
            this.text = text ?? string.Empty;
            this.tooltip = tooltip ?? string.Empty;
        }

        public GUIContent(Texture image, string tooltip)
        {
            this.image = image;
            text = string.Empty;
            this.tooltip = tooltip ?? string.Empty;
        }

        public string text { get; set; }

        public Texture image { get; set; }

        public string tooltip { get; set; }
    }
}
