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

        // The aspect follows the target again (the screen's 16:9 without one).
        public void ResetAspect()
        {
            aspect = targetTexture != null ? (float)targetTexture.width / targetTexture.height : 16f / 9f;
        }
    }

    public class Light : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
    }
}
