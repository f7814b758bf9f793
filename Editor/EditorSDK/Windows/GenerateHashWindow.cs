/*
 * An empty editor window type derived from Window, with no members of its own.
 */
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class GenerateHashWindow : Window
    {
    }
}
