// Stand-in for Unity's UnityEngine.Texture (the Unity Editor is not available here).
namespace UnityEngine
{
    /// <summary>
    /// Unity's TextureFormat has many more members; only these four exist in this stub.
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

    }
}
