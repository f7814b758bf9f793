// Stand-in for Unity's UnityEngine.Camera, Light and AudioSource. Nothing is rendered here: Render() leaves the target blank.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float aspect { get; set; } = 16f / 9f;
        public RenderTexture targetTexture { get; set; }

        public void Render()
        {
        }
    }

    public class Light : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
    }
}
