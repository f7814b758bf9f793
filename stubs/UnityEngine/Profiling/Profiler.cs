// Stand-in for Unity's UnityEngine.Profiling (the SDK only imports the namespace).
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
