// Stand-in for Unity's UnityEngine.Assertions (the SDK only imports the namespace).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
