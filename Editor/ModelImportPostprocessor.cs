/*
 * Asset import hook with two jobs. On an import after the stored SDK version string differs from
 * the one hard-coded here, it records the new version and sets the Standalone API compatibility
 * level to .NET 4.x. For model files being imported for the first time, it turns on animation
 * import, the Humanoid rig and read/write access. Any exception is logged as a warning so the
 * import itself goes on.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK;
using RaldaVio.SDK.EditorSDK.Controllers;
using UnityEditor;
using UnityEngine;

public class ModelImportPostprocessor : AssetPostprocessor
{
    public static bool IsCorrectPlayerSettings =>
        PlayerSettings.GetApiCompatibilityLevel(BuildTargetGroup.Standalone) == ApiCompatibilityLevel.NET_4_6;

    public static void ModifyPlayerSettings()
    {
        PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_4_6);
    }

    private void OnPreprocessAsset()
    {
        try
        {
            // Runs at most once per change of the stored version, even though this hook fires for
            // every imported asset.
            if (DataController.VersionSDK != "0.1.4")
            {
                DataController.VersionSDK = "0.1.4";
                Debug.Log("RalroNor has imported. Version 0.1.4!!");

                var apiCompatibilityLevel =
                    PlayerSettings.GetApiCompatibilityLevel(BuildTargetGroup.Standalone);
                if (apiCompatibilityLevel != ApiCompatibilityLevel.NET_4_6)
                {
                    PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone,
                        ApiCompatibilityLevel.NET_4_6);
                }
            }

            // importSettingsMissing is true only when the asset has no import settings yet.
            // Defaults are applied once, and later changes made in the importer are kept.
            if (!assetImporter.importSettingsMissing) return;

            if (assetImporter is ModelImporter modelImporter && modelImporter != null)
            {
                modelImporter.importAnimation = true;
                modelImporter.animationType = ModelImporterAnimationType.Human;
                modelImporter.isReadable = true;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Exception import model : " + e.Message);
        }
    }
}
