// Stand-in for Unity's UnityEngine.RenderTexture (the Unity Editor is not available here).
// Nothing is rendered here: a render texture stays blank (transparent black).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }

        internal Color GetPixel(int x, int y)
        {
            return Color.clear;
        }
    }
}
