/*
 * Declares a Window subclass with no members, so it behaves exactly like Window.
 */
using UnityEngine;
using UnityEditor;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class ValidationRullesWindow : Window
    {

    }
}
