// Stand-in for Unity's internal UnityEditor.Modules.ModuleManager, which the SDK calls by reflection (the Unity Editor is not available here).
namespace UnityEditor.Modules
{
    internal static class ModuleManager
    {
        internal static bool IsPlatformSupportLoaded(string target)
        {
            return true;
        }

        internal static string GetTargetStringFromBuildTarget(BuildTarget target)
        {
            switch (target)
            {
                case BuildTarget.StandaloneWindows:
                case BuildTarget.StandaloneWindows64:
                    return "WindowsStandaloneSupport";
                case BuildTarget.StandaloneOSX:
                    return "OSXStandaloneSupport";
                case BuildTarget.StandaloneLinux64:
                    return "LinuxStandaloneSupport";
                default:
                    return target.ToString();
            }
        }
    }
}

namespace UnityEditor.Build
{
    // Unity's build callback interface; the SDK only imports this namespace.
    public interface IOrderedCallback
    {
        int callbackOrder { get; }
    }
}
