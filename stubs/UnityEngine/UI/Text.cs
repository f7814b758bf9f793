// Stand-in for Unity's UnityEngine.UI.Text (the Unity Editor is not available here).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
