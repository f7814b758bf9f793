// Stand-in for Unity's UnityEngine.UI.Image (the Unity Editor is not available here).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        /// <summary>0..1 (clamped, as in Unity).</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = value < 0f ? 0f : value > 1f ? 1f : value; }
        }
    }
}
