// Stand-in for Unity's UnityEngine.Font (the Unity Editor is not available here).
namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
