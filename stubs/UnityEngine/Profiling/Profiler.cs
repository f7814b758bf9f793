// Stand-in for Unity's UnityEngine.Profiling.Profiler (no profiling here).
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name)
        {
        }

        public static void EndSample()
        {
        }
    }
}
