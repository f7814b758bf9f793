/*
 * Locates and manages the files of a build: an AssetBundles folder and a CreatedAsset folder under
 * Resources, plus a bundle file and a zip that sit beside the AssetBundles folder.
 * PrepareDirectory wipes the folders and recreates them, ClearResourcesFolder deletes the two
 * sibling files, and GetWorldBundleSize sorts the bundle file into a size class through
 * WorldSizeTypeHelper.
 */
using System.IO;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Helpers
{
    public class BuildAndUploadHelper
    {
        public static string PathToAssetBundleFolder
        {
            get { return Application.dataPath + "/Resources/AssetBundles"; }
        }
        
        public static string PathToCreatedAssetFolder
        {
            get { return Application.dataPath + "/Resources/CreatedAsset"; }
        }
        
        public static string WorldScenePath
        {
            get { return PathToCreatedAssetFolder + "/DorranixWorld.unity"; }
        }
        
        public static string PathToPrefab
        {
            // Replacing Application.dataPath with "Assets" gives the project-relative form that
            // Unity's asset database uses, such as "Assets/Resources/CreatedAsset".
            get { return PathToCreatedAssetFolder.Replace(Application.dataPath, "Assets"); }
        }
        
        public static string WorldAssetScenePath
        {
            get { return WorldScenePath.Replace(Application.dataPath, "Assets"); }
        }
        
        public static string PathToBundle
        {
            // The extension is appended to the folder path, so this names a file next to the
            // folder, ending "AssetBundles.dorranix". Deleting the folder in PrepareDirectory
            // therefore leaves this file in place.
            get { return PathToAssetBundleFolder + ".dorranix"; }
        }
        
        public static string PathToBundleZip
        {
            get { return PathToAssetBundleFolder + ".zip"; }
        }
        
        public static FileInfo GetBundleFileInfo()
        {
            return new FileInfo(PathToBundle);
        }
        
        public static bool IsExistBundleFile()
        {
            return GetBundleFileInfo().Exists;
        }
        
        /// <summary>
        /// NONE here means the bundle file does not exist; otherwise LengthToSize buckets the
        /// file's byte length.
        /// </summary>
        public static EtheriumWorldType GetWorldBundleSize()
        {
            if (IsExistBundleFile() == false)
                return EtheriumWorldType.NONE;
            return WorldSizeTypeHelper.LengthToSize(GetBundleFileInfo().Length);
        }
        
        public static void ClearResourcesFolder()
        {
            if (File.Exists(PathToBundleZip))
                File.Delete(PathToBundleZip);
            if (IsExistBundleFile())
                File.Delete(PathToBundle);
        }

        /// <summary>
        /// Both folders are deleted recursively with all their contents; passing false only removes
        /// them and does not recreate them.
        /// </summary>
        public static void PrepareDirectory(bool createFolders = true)
        {
            if (Directory.Exists(PathToAssetBundleFolder))
                Directory.Delete(PathToAssetBundleFolder, true);
            if (Directory.Exists(PathToCreatedAssetFolder))
                Directory.Delete(PathToCreatedAssetFolder, true);

            if (createFolders)
            { 
                Directory.CreateDirectory(PathToAssetBundleFolder);
                Directory.CreateDirectory(PathToCreatedAssetFolder);
            }
        }
    }
}
