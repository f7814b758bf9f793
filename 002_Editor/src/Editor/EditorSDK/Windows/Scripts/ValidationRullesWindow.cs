using UnityEngine;
using UnityEditor;
using static RaldaVio.SDK.EditorSDK.Helpers.WindowsHelper;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.EditorSDK.Helpers.UI;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class ValidationRullesWindow : Window
    {

    }
}
