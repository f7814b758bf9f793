/*
 * Root component on an object that is packaged as an asset bundle; it holds the bundle type, the
 * SDK version text, general info and attributes, and gathers statistics from the hierarchy beneath
 * it. The mesh, vertex and triangle counts all come from GetAllRenderers through GetAllMeshes, and
 * file size goes on from the meshes' asset paths to files on disk. CheckRules passes each rule to
 * the overridable GetValidationResult and records each result in GeneralInfo. CheckComponents
 * deletes extra BundleObjectConfig components and any component whose type name is not allowed.
 * Subclasses fill in the empty hooks and Validate.
 */
using Newtonsoft.Json;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject;
using RaldaVio.SDK.DTO.Validation;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation.Message;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.BundleObject
{
    [DisallowMultipleComponent]
    public class BundleObjectConfig : MonoBehaviour
    {

        #region Hidden Params Data Init Section
        /// <summary>
        /// Sent as ContentType in the upload DTO and appended by name to the bundle-limit URL.
        /// </summary>
        [HideInInspector]
        public BundleObjectType BundleType;

        [HideInInspector]
        public bool IsCanMint;

        /// <summary>
        /// Raw version text, passed to a new VersionSDK on every GetVersionSDK call.
        /// </summary>
        [HideInInspector]
        public string VersionSDK;


        [HideInInspector]
        public ModelGeneralInfo GeneralInfo;

        [HideInInspector]
        public AttributesContainer Attributes;
        #endregion

        #region Version-SDK Section
        public VersionSDK GetVersionSDK()
        {
            return new VersionSDK(VersionSDK);
        }
        #endregion

        #region AssetBundle DTO Data Init Section
        /// <summary>
        /// Starts the DTO with Id 0 and the bundle type; subclasses such as WorldConfig add Data to
        /// this result.
        /// </summary>
        public virtual UploadedAssetBundleDTO GetAssetBundleDTO()
        {
            return new UploadedAssetBundleDTO()
            {
                Id = 0,
                ContentType = BundleType
            };
        }
        #endregion

        #region Parameters recalculating Section
        public virtual void GenerateModelInfo()
        {
        }

        /// <summary>
        /// Covers every particle system below this object, inactive ones included; the flags
        /// simulate children too and restart first, so each call shows the state one deltaTime
        /// after start rather than advancing further.
        /// </summary>
        public void SimulateParticles()
        {
            var particleSystems = GetComponentsInChildren<ParticleSystem>(true);
            for (var i = 0; i < particleSystems.Length; i++)
            {
                var ps = particleSystems[i];
                ps.Simulate(Time.deltaTime, true, true);
            }
        }
        #endregion

        #region Counter Parameters Section
        /// <summary>
        /// Sums vertexCount over the list from GetAllMeshes; with no meshes the result stays 0.
        /// </summary>
        public int GetVerticesCount()
        {
            int result = 0;
            if (!IsHaveMeshOnBundle()) return result;
            var meshes = GetAllMeshes();
            foreach (var mesh in meshes)
                result += mesh.vertexCount;
            return result;
        }

        public int GetTrisCount()
        {
            int result = 0;
            if (!IsHaveMeshOnBundle()) return result;
            var meshes = GetAllMeshes();
            foreach (var mesh in meshes)
                result += mesh.triangles.Length;
            // triangles holds three indices per triangle, so two meshes with 12 and 36 indices
            // give 48 / 3 = 16.
            return result / 3;
        }

        /// <summary>
        /// Counts renderers, not meshes, so particle or line renderers and renderers without a mesh
        /// count too.
        /// </summary>
        public int GetMeshCount()
        {
            return GetAllRenderers().Count;
        }

        /// <summary>
        /// For each renderer, takes the shared mesh of a MeshFilter on the same object and that of
        /// a SkinnedMeshRenderer on it. Only the skinned mesh is checked against the list before
        /// adding, so a mesh used by two MeshFilters appears twice. Shared meshes are the mesh
        /// assets, which is what the asset path lookup in GetNameOfModels needs.
        /// </summary>
        public List<Mesh> GetAllMeshes()
        {
            List<Mesh> result = new List<Mesh>();
            var renderers = GetAllRenderers();
            foreach (var renderer in renderers)
            {
                var meshFilter = renderer.GetComponent<MeshFilter>();
                if (meshFilter != null && meshFilter.sharedMesh != null) result.Add(meshFilter.sharedMesh);
                var skinnedMesh = renderer.GetComponent<SkinnedMeshRenderer>();
                if (skinnedMesh != null && skinnedMesh.sharedMesh != null && !result.Contains(skinnedMesh.sharedMesh))
                    result.Add(skinnedMesh.sharedMesh);
            }

            return result;
        }

        /// <summary>
        /// True when at least one shared mesh is found anywhere under this object.
        /// </summary>
        public bool IsHaveMeshOnBundle()
        {
            var allMeshes = GetAllMeshes();
            return allMeshes != null && allMeshes.Count > 0;
        }

        /// <summary>
        /// Adds up the byte lengths of the model files behind the meshes, e.g. files of 1,000 and
        /// 2,500 bytes give 3,500; with no meshes or no files the result is 0.
        /// </summary>
        public long GetModelSize()
        {
            long totalSize = 0;
            var modelFiles = GetModelFiles();
            if (modelFiles == null || !(modelFiles.Count > 0)) return totalSize;
            foreach (var file in modelFiles) totalSize += file.Length;
            return totalSize;
        }

        /// <summary>
        /// Turns mesh asset paths into files on disk: the project root is dataPath cut before its
        /// last "Assets", and the project-relative asset path is appended to it. Returns null, not
        /// an empty list, when there are no meshes.
        /// </summary>
        public List<FileInfo> GetModelFiles()
        {
            var modelFiles = new List<FileInfo>();
            if (!IsHaveMeshOnBundle()) return null;
            if (IsBundleContainsComboModel())
            {
                var modelNames = GetNameOfModels();
                foreach (var modelName in modelNames)
                {
                    // An empty path comes from a mesh that is not a saved asset, so it has no file
                    // to measure.
                    if (string.IsNullOrEmpty(modelName)) continue;
                    var modelPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("Assets")) + modelName;
                    if (!File.Exists(modelPath)) continue;
                    var modelFile = new FileInfo(modelPath);
                    if (modelFiles.Contains(modelFile)) continue;
                    modelFiles.Add(modelFile);
                }
            }
            else if (IsBundleContainsModels())
            {
                // Here the name list holds exactly one path, because any case with more was taken
                // by the combo branch.
                string modelPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("Assets")) + GetNameOfModels()[0];
                if (File.Exists(modelPath)) modelFiles.Add(new FileInfo(modelPath));
            }

            return modelFiles;
        }

        private bool IsBundleContainsModels()
        {
            var nameList = GetNameOfModels();
            return nameList != null && nameList.Count > 0;
        }

        /// <summary>
        /// Collects each mesh's asset path once; meshes imported from one model file share a path,
        /// so a single model gives one entry.
        /// </summary>
        private List<string> GetNameOfModels()
        {
            var namesOfModel = new List<string>();
            var allMeshes = GetAllMeshes();
            foreach (var mesh in allMeshes)
            {
                var modelPath = AssetDatabase.GetAssetPath(mesh);
                if (!namesOfModel.Contains(modelPath)) namesOfModel.Add(modelPath);
            }

            return namesOfModel;
        }

        /// <summary>
        /// True when the meshes come from more than one asset path.
        /// </summary>
        private bool IsBundleContainsComboModel()
        {
            if (IsBundleContainsModels()) return GetNameOfModels().Count > 1;
            return false;
        }

        /// <summary>
        /// Includes this object itself and inactive children.
        /// </summary>
        public List<Renderer> GetAllRenderers()
        {
            return gameObject.GetComponentsInChildren<Renderer>(true).ToList();
        }

        /// <summary>
        /// Counts T components on this object and its children, including inactive ones unless
        /// includeInactive is false.
        /// </summary>
        public int GetCountComponent<T>(bool includeInactive = true) where T : Component
        {
            return GetComponentsInChildren<T>(includeInactive).Length;
        }
        #endregion

        #region BundleParam check Section
        /// <summary>
        /// A null rule set yields an empty list. Otherwise the component info is cleared, each rule
        /// goes to GetValidationResult, null results are skipped, and every kept one is recorded in
        /// GeneralInfo under the bundle type, the rule type and the message type as an int. The
        /// base GetValidationResult never returns null, so without an override every rule adds one
        /// entry.
        /// </summary>
        public List<ValidationMessage> CheckRules(RulesItemByBundleType rulesForBundle)
        {
            var results = new List<ValidationMessage>();
            if (rulesForBundle == null)
                return results;

            GeneralInfo?.ClearComponentsInfo();
            foreach (var rule in rulesForBundle.Items)
            {
                var res = GetValidationResult(rule);
                if (res == null)
                    continue;

                GeneralInfo.TryAddComponentInfo(rulesForBundle.Type, rule.Type, (int)res.MsgType);
                results.Add(res);
            }

            return results;
        }

        /// <summary>
        /// Both passes delete components with DestroyImmediate, changing the hierarchy in place.
        /// </summary>
        public virtual void CheckComponents(List<string> allowComponents)
        {
            DetectBundleObjectConfigComponents();
            DetectThirdPartyComponents(allowComponents);
        }

        public virtual void PrepareComponentsForBuild()
        {
        }

        public virtual void DetectModelGeneralInfo()
        {
        }

        public virtual void CheckImportSettings()
        {
        }

        /// <summary>
        /// A subclass returns null for a rule to leave it out of the CheckRules results.
        /// </summary>
        public virtual ValidationMessage GetValidationResult(RulesItemByRuleType rules)
        {
            return new ValidationMessage();
        }

        /// <summary>
        /// Base accepts everything; the rules argument may be null.
        /// </summary>
        public virtual bool Validate(RulesObject data = null)
        {
            return true;
        }

        /// <summary>
        /// Keeps the first config found, the one on this object, and destroys every later one in
        /// the hierarchy.
        /// </summary>
        private void DetectBundleObjectConfigComponents()
        {
            var configComponentList = GetComponentsInChildren<BundleObjectConfig>(true);
            if (!(configComponentList.Length > 1)) return;
            Debug.LogWarning("On your bundle contains more then one component [BundleObjectConfig] in hierarchy.");
            var msg = "<b><i>List of deleted components [BundleObjectConfig]:</i></b>\n";
            for (var i = 1; i < configComponentList.Length; i++)
            {
                msg += "Object name - " + configComponentList[i].gameObject.name + ". " + "Component name - " +
                       configComponentList[i].GetType().Name + "\n";
                DestroyImmediate(configComponentList[i]);
            }

            Debug.LogWarning(msg);
        }

        /// <summary>
        /// A component survives only if its type's short Name equals some allowed string exactly;
        /// e.g. an allow list of Transform and MeshRenderer removes a MeshFilter. A null or empty
        /// list removes nothing. Only active objects are searched, since includeInactive is left at
        /// its default.
        /// </summary>
        private void DetectThirdPartyComponents(List<string> allowComponents)
        {
            if (allowComponents == null || !(allowComponents.Count > 0)) return;
            var allComponents = GetComponentsInChildren<Component>();
            var invalidComponents = allComponents.Where(currentComponents =>
                allowComponents.All(allowedComponents =>
                    currentComponents.GetType().Name != allowedComponents));
            if (invalidComponents == null || !(invalidComponents.Count() > 0)) return;
            Debug.LogWarning("Third party scripts and components were removed from your model!");
            var msg = "<b><i>List of deleted scripts and components:</i></b>\n";
            foreach (var component in invalidComponents)
            {
                msg += "Object name - " + component.gameObject.name + ". " + "Component name - " +
                       component.GetType().Name + "\n";
                DestroyImmediate(component);
            }

            Debug.LogWarning(msg);
        }
        #endregion

        #region Web Section
        /// <summary>
        /// The URL is two URLContainer constants followed by the bundle type's name, e.g. AVATAR;
        /// the callbacks are passed straight to NetworkManager's GET request.
        /// </summary>
        public void CheckBundlesLimit(Action<string> success, Action<string> error)
        {
            var link = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.CHECK_LIMIT_ASSET_BUNDLE +
                       BundleType.ToString();
            NetworkManager.CreateGetRequest(link, success, error);
        }
        #endregion
    }
}
