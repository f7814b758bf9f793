// Stand-in for Unity's UnityEngine.UI.Graphic (the Unity Editor is not available here). Nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
