// Stand-in for Unity's scene and prefab files: Unity's own YAML scenes are not rebuilt here, so the stand-in
// reads and writes its own small JSON description (the `scene` action, prefabs, SaveScene, play-mode restore).
//
// {
//   "layers":    { "8": "Terrain" },                       user layer names
//   "objects":   [ {                                        root GameObjects, in order
//       "name": "ModelPivot", "layer": 0, "tag": "Untagged", "active": true,
//       "position": [0,0,0], "rotation": [0,0,0], "scale": [1,1,1],   local; rotation = Euler angles in degrees
//       "prefab": "Assets/Models/model.fbx",               optional: the object is an instance of this prefab/model
//       "components": [
//         { "type": "MeshFilter", "mesh": "cube" },       "type": UnityEngine class name or full type name
//         { "type": "MeshRenderer", "materials": ["mat1"] },
//         { "type": "SkinnedMeshRenderer", "mesh": "body", "materials": ["mat1"], "bones": ["Root/Armature/Hips"], "rootBone": "Root/Armature" },
//         { "type": "MeshCollider", "mesh": "cube" },
//         { "type": "Animator", "controller": "ctrl1", "bones": { "Head": "Root/Armature/Head" } },   HumanBodyBones name → object path
//         { "type": "RaldaVio.SDK.BundleObject.AvatarConfig", "fields": { "Name": "x", "BundleType": "Avatar" } }
//       ],
//       "children": [ ... same shape ... ] } ],
//   "meshes":    { "cube": { "name": "cube", "vertices": [[0,0,0], ...], "triangles": [0,1,2, ...], "blendShapes": ["mouthOpen"], "asset": "Assets/Models/cube.fbx" } },
//   "materials": { "mat1": { "name": "mat1", "shader": "Standard", "properties": ["_MainTex","_Color"], "textures": { "_MainTex": "Assets/Textures/a.png" },
//                            "passCount": 1, "renderQueue": 2000 } },
//   "animators": { "ctrl1": { "name": "ctrl1", "clips": [ { "name": "idle", "length": 3.5 } ], "asset": "Assets/Anim/ctrl1.controller" } }
// }
// "fields" sets fields or properties by name: numbers, strings, bools, enums (name or number), vectors/quaternions/colors
// as arrays ([x,y,z], [x,y,z,w], [r,g,b,a]), lists and [Serializable] classes as JSON, and object references as strings:
// "@Root/Child" (a scene object by path: the GameObject, or its component of the field's type), "mesh:cube", "material:mat1",
// "controller:ctrl1", "asset:Assets/Textures/a.png". Asset paths may leave out the leading "Assets/". Paths of
// objects are names joined by "/" from a root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor.StandIn
{
    internal static class SceneFile
    {
        private static readonly string[] s_SkippedProperties =
        {
            "name", "tag", "hideFlags", "material", "materials", "sharedMaterial", "sharedMaterials", "mesh", "sharedMesh",
            "runtimeAnimatorController", "bones", "rootBone", "gameObject", "transform", "enabled"
        };

        #region Paths

        /// <summary>Finds a GameObject by "Root/Child/Grandchild" (names may themselves hold '/').</summary>
        public static GameObject Find(string path, IEnumerable<GameObject> roots)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            path = path.Trim().TrimStart('@').Trim('/');
            foreach (GameObject root in roots)
            {
                GameObject found = Find(root, path);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static GameObject Find(GameObject go, string path)
        {
            if (go == null)
                return null;
            if (go.name == path)
                return go;
            if (!path.StartsWith(go.name + "/", StringComparison.Ordinal))
                return null;
            string rest = path.Substring(go.name.Length + 1);
            foreach (Transform child in go.transform)
            {
                GameObject found = Find(child.gameObject, rest);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return path;
        }

        private static string AssetPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            path = path.Replace('\\', '/');
            return path == "Assets" || path.StartsWith("Assets/") ? path : "Assets/" + path;
        }

        #endregion

        #region Loading

        public static List<GameObject> Load(string json)
        {
            return new Loader(JObject.Parse(json)).Run();
        }

        /// <summary>A prefab file: its first root, kept out of the scene as an asset.</summary>
        public static GameObject LoadPrefab(string fullPath)
        {
            JObject data;
            try
            {
                data = JObject.Parse(File.ReadAllText(fullPath));
            }
            catch (JsonException e)
            {
                Debug.LogError("Couldn't read prefab " + fullPath + ": " + e.Message);
                return null;
            }
            var loader = new Loader(data) { m_Asset = true };
            return loader.Run().FirstOrDefault();
        }

        /// <summary>The asset files a scene/prefab description names (meshes, textures, controllers, prefabs, "asset:" fields).</summary>
        public static IEnumerable<string> ReferencedFiles(string json)
        {
            JObject data;
            try
            {
                data = JObject.Parse(json);
            }
            catch (JsonException)
            {
                yield break;
            }
            foreach (JToken token in data.Descendants().OfType<JValue>())
            {
                if (token.Type != JTokenType.String)
                    continue;
                string value = (string)token;
                var property = token.Parent as JProperty;
                if (property != null && (property.Name == "asset" || property.Name == "prefab"))
                    yield return AssetPath(value);
                else if (property != null && property.Parent?.Parent is JProperty textures && textures.Name == "textures")
                    yield return AssetPath(value);
                else if (value.StartsWith("asset:"))
                    yield return AssetPath(value.Substring(6));
            }
        }

        private sealed class Loader
        {
            private readonly JObject m_Data;
            private readonly List<GameObject> m_Roots = new List<GameObject>();
            private readonly Dictionary<string, Mesh> m_Meshes = new Dictionary<string, Mesh>();
            private readonly Dictionary<string, Material> m_Materials = new Dictionary<string, Material>();
            private readonly Dictionary<string, RuntimeAnimatorController> m_Controllers = new Dictionary<string, RuntimeAnimatorController>();
            private readonly List<Action> m_Late = new List<Action>();
            internal bool m_Asset;

            public Loader(JObject data)
            {
                m_Data = data;
            }

            public List<GameObject> Run()
            {
                bool loading = EditorHost.s_Loading;
                EditorHost.s_Loading = true;
                try
                {
                    if (m_Data["layers"] is JObject layers)
                        foreach (JProperty p in layers.Properties())
                            UnityEngine.StandIn.Engine.SetLayerName(int.Parse(p.Name, CultureInfo.InvariantCulture), (string)p.Value);
                    if (m_Data["objects"] is JArray objects)
                        foreach (JObject o in objects.OfType<JObject>())
                            m_Roots.Add(CreateObject(o, null));
                    foreach (Action late in m_Late)
                        late();
                }
                finally
                {
                    EditorHost.s_Loading = loading;
                }
                return m_Roots;
            }

            private GameObject CreateObject(JObject o, Transform parent)
            {
                var go = new GameObject((string)o["name"] ?? "GameObject");
                if (m_Asset && parent == null)
                    UnityEngine.StandIn.Engine.MarkAsset(go);
                if (parent != null)
                    go.transform.SetParent(parent, false);
                go.layer = (int?)o["layer"] ?? 0;
                go.tag = (string)o["tag"] ?? "Untagged";
                go.transform.localPosition = ReadVector3(o["position"], Vector3.zero);
                go.transform.localRotation = Quaternion.Euler(ReadVector3(o["rotation"], Vector3.zero));
                go.transform.localScale = ReadVector3(o["scale"], Vector3.one);
                if (o["prefab"] != null)
                    PrefabUtility.s_Sources.Add(go, AssetPath((string)o["prefab"]));
                if (o["components"] is JArray components)
                    foreach (JObject c in components.OfType<JObject>())
                        AddComponent(go, c);
                if (o["children"] is JArray children)
                    foreach (JObject child in children.OfType<JObject>())
                        CreateObject(child, go.transform);
                if ((bool?)o["active"] == false)
                    go.SetActive(false);
                return go;
            }

            private void AddComponent(GameObject go, JObject c)
            {
                string typeName = (string)c["type"];
                Type type = FindComponentType(typeName);
                if (type == null)
                {
                    Debug.LogWarning("The referenced script (" + typeName + ") on this Behaviour is missing!");
                    return;
                }
                Component component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                if (component == null)
                    return;
                if (c["mesh"] != null)
                {
                    Mesh mesh = MeshOf((string)c["mesh"]);
                    if (component is MeshFilter mf) mf.sharedMesh = mesh;
                    else if (component is SkinnedMeshRenderer smr) smr.sharedMesh = mesh;
                    else if (component is MeshCollider mc) mc.sharedMesh = mesh;
                }
                if (c["materials"] is JArray materials && component is Renderer renderer)
                    renderer.sharedMaterials = materials.Select(m => m.Type == JTokenType.Null ? null : MaterialOf((string)m)).ToArray();
                if (c["controller"] != null && component is Animator animator)
                    animator.runtimeAnimatorController = ControllerOf((string)c["controller"]);
                if (c["bones"] != null || c["rootBone"] != null)
                    m_Late.Add(() => SetBones(component, c));
                if (c["fields"] is JObject fields)
                    m_Late.Add(() => SetFields(component, fields));
            }

            private void SetBones(Component component, JObject c)
            {
                if (component is Animator animator && c["bones"] is JObject map)
                {
                    foreach (JProperty p in map.Properties())
                    {
                        if (!Enum.TryParse(p.Name, out HumanBodyBones bone))
                        {
                            Debug.LogWarning("Unknown human bone " + p.Name);
                            continue;
                        }
                        // Unity's Animator.GetBoneTransform reads human bones through the Avatar
                        // given to the Animator; here each HumanBodyBones name is tied straight to
                        // the object at its path, with no Avatar involved, and a path that finds
                        // nothing sets that bone to null.
                        UnityEngine.StandIn.Assets.SetHumanBone(animator, bone, FindObject((string)p.Value)?.transform);
                    }
                }
                if (component is SkinnedMeshRenderer smr)
                {
                    if (c["bones"] is JArray bones)
                        smr.bones = bones.Select(b => FindObject((string)b)?.transform).ToArray();
                    if (c["rootBone"] != null)
                        smr.rootBone = FindObject((string)c["rootBone"])?.transform;
                }
            }

            private void SetFields(object target, JObject fields)
            {
                JsonSerializer serializer = Serializer(this, null);
                foreach (JProperty p in fields.Properties())
                {
                    try
                    {
                        SetMember(target, p.Name, p.Value, serializer);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("Scene: couldn't set " + target.GetType().Name + "." + p.Name + ": " + (e.InnerException ?? e).Message);
                    }
                }
            }

            internal GameObject FindObject(string path)
            {
                if (string.IsNullOrEmpty(path))
                    return null;
                return Find(path, m_Roots) ?? Find(path, UnityEngine.StandIn.Engine.RootGameObjects);
            }

            internal Object Resolve(string reference, Type type)
            {
                if (string.IsNullOrEmpty(reference))
                    return null;
                Object result;
                if (reference.StartsWith("@"))
                {
                    GameObject go = FindObject(reference.Substring(1));
                    if (go == null)
                        return null;
                    if (type.IsAssignableFrom(typeof(GameObject)))
                        return go;
                    result = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
                }
                else if (reference.StartsWith("mesh:"))
                    result = MeshOf(reference.Substring(5));
                else if (reference.StartsWith("material:"))
                    result = MaterialOf(reference.Substring(9));
                else if (reference.StartsWith("controller:"))
                    result = ControllerOf(reference.Substring(11));
                else if (reference.StartsWith("asset:"))
                    result = AssetDatabase.LoadMainAssetAtPath(AssetPath(reference.Substring(6)));
                else
                    result = null;
                return type.IsInstanceOfType(result) ? result : null;
            }

            private Mesh MeshOf(string key)
            {
                if (key == null)
                    return null;
                if (m_Meshes.TryGetValue(key, out Mesh mesh))
                    return mesh;
                var data = m_Data["meshes"]?[key] as JObject ?? new JObject();
                mesh = new Mesh { name = (string)data["name"] ?? key };
                if (data["vertices"] is JArray vertices)
                    mesh.vertices = vertices.Select(v => ReadVector3(v, Vector3.zero)).ToArray();
                if (data["triangles"] is JArray triangles)
                    mesh.triangles = triangles.Select(t => (int)t).ToArray();
                if (data["blendShapes"] is JArray shapes)
                    foreach (JToken shape in shapes)
                        mesh.AddBlendShapeFrame((string)shape, 100f, null, null, null);
                RememberAsset(mesh, (string)data["asset"]);
                m_Meshes[key] = mesh;
                return mesh;
            }

            private Material MaterialOf(string key)
            {
                if (key == null)
                    return null;
                if (m_Materials.TryGetValue(key, out Material material))
                    return material;
                var data = m_Data["materials"]?[key] as JObject ?? new JObject();
                string shaderName = (string)data["shader"] ?? "Standard";
                var textures = data["textures"] as JObject ?? new JObject();
                // Unity's Shader.Find gives null for a shader that is not in the project, and a
                // Material cannot be made from a null shader; here a missing shader, or any listed
                // "properties", makes a shader from the description instead: names that appear
                // under "textures" or end in Tex, Map or Texture become texture slots, the other
                // names become plain properties, and the pass count and render queue default to 1
                // and 2000.
                Shader shader = Shader.Find(shaderName);
                if (data["properties"] is JArray properties || shader == null)
                {
                    string[] names = (data["properties"] as JArray)?.Select(p => (string)p).ToArray() ?? new string[0];
                    string[] textureNames = names.Where(n => textures[n] != null || n.EndsWith("Tex") || n.EndsWith("Map") || n.EndsWith("Texture"))
                        .Concat(textures.Properties().Select(p => p.Name)).Distinct().ToArray();
                    shader = UnityEngine.StandIn.Assets.RegisterShader(shaderName, (int?)data["passCount"] ?? 1, (int?)data["renderQueue"] ?? 2000,
                        textureNames, names.Except(textureNames).ToArray());
                }
                material = new Material(shader) { name = (string)data["name"] ?? key };
                if (data["renderQueue"] != null)
                    material.renderQueue = (int)data["renderQueue"];
                foreach (JProperty p in textures.Properties())
                    material.SetTexture(p.Name, TextureOf((string)p.Value));
                RememberAsset(material, (string)data["asset"]);
                m_Materials[key] = material;
                return material;
            }

            private static Texture TextureOf(string path)
            {
                if (string.IsNullOrEmpty(path))
                    return null;
                string assetPath = AssetPath(path);
                // Unity's AssetDatabase.LoadMainAssetAtPath gives null when no asset is at the
                // path; here a missing texture becomes a blank 2x2 Texture2D named after the file
                // and recorded at that path, so a material's slot is never left empty just because
                // the image file is missing.
                if (AssetDatabase.LoadMainAssetAtPath(assetPath) is Texture texture)
                    return texture;
                var blank = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
                AssetDatabase.Remember(blank, assetPath);
                return blank;
            }

            private RuntimeAnimatorController ControllerOf(string key)
            {
                if (key == null)
                    return null;
                if (m_Controllers.TryGetValue(key, out RuntimeAnimatorController controller))
                    return controller;
                var data = m_Data["animators"]?[key] as JObject ?? new JObject();
                controller = new UnityEditor.Animations.AnimatorController { name = (string)data["name"] ?? key };
                var clips = new List<AnimationClip>();
                if (data["clips"] is JArray clipData)
                {
                    foreach (JToken c in clipData)
                    {
                        var clip = new AnimationClip { name = (string)c["name"] ?? "clip" };
                        // In Unity, AnimationClip.length comes from the clip's curves and cannot
                        // be set; here a clip has no curves, and its length is taken from the
                        // description, 1 second when none is given.
                        UnityEngine.StandIn.Assets.SetClipLength(clip, (float?)c["length"] ?? 1f);
                        UnityEngine.StandIn.Engine.MarkAsset(clip);
                        clips.Add(clip);
                    }
                }
                // Unity's RuntimeAnimatorController.animationClips lists the clips that the
                // controller's states use; this controller has no states or layers, only the flat
                // clip list read from the description.
                UnityEngine.StandIn.Assets.SetAnimationClips(controller, clips.ToArray());
                RememberAsset(controller, (string)data["asset"]);
                m_Controllers[key] = controller;
                return controller;
            }

            private static void RememberAsset(Object asset, string path)
            {
                if (string.IsNullOrEmpty(path))
                    UnityEngine.StandIn.Engine.MarkAsset(asset);
                else
                    AssetDatabase.Remember(asset, AssetPath(path));
            }
        }

        private static Type FindComponentType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var candidates = new[] { name, "UnityEngine." + name, "UnityEngine.UI." + name, "UnityEngine.EventSystems." + name };
            foreach (string candidate in candidates)
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = assembly.GetType(candidate, false);
                    if (t != null && typeof(Component).IsAssignableFrom(t))
                        return t;
                }
            return EditorHost.AllTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
        }

        private static void SetMember(object target, string name, JToken value, JsonSerializer serializer)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value.ToObject(field.FieldType, serializer));
                    return;
                }
                PropertyInfo property = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, value.ToObject(property.PropertyType, serializer), null);
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        private static Vector3 ReadVector3(JToken token, Vector3 fallback)
        {
            if (!(token is JArray a) || a.Count < 3)
                return fallback;
            return new Vector3((float)a[0], (float)a[1], (float)a[2]);
        }

        #endregion

        #region Saving

        /// <summary>The description of these roots (and of the meshes, materials and controllers they use).</summary>
        public static string Save(IEnumerable<GameObject> roots)
        {
            string json = new Writer().Run(roots.Where(r => r != null).ToList()).ToString(Formatting.Indented);
            // Number arrays (vectors, triangles) on one line.
            return Regex.Replace(json, @"\[[-+0-9.,Ee\s]*\]", m => Regex.Replace(m.Value, @"\s+", "").Replace(",", ", "));
        }

        private sealed class Writer
        {
            private readonly JObject m_Meshes = new JObject();
            private readonly JObject m_Materials = new JObject();
            private readonly JObject m_Controllers = new JObject();
            private readonly Dictionary<Object, string> m_Keys = new Dictionary<Object, string>();
            private JsonSerializer m_Serializer;

            public JObject Run(List<GameObject> roots)
            {
                m_Serializer = Serializer(null, this);
                var layers = new JObject();
                for (int i = 8; i < 32; i++)
                {
                    string layer = LayerMask.LayerToName(i);
                    if (!string.IsNullOrEmpty(layer))
                        layers[i.ToString(CultureInfo.InvariantCulture)] = layer;
                }
                var objects = new JArray(roots.Select(WriteObject));
                return new JObject
                {
                    ["layers"] = layers, ["objects"] = objects, ["meshes"] = m_Meshes, ["materials"] = m_Materials, ["animators"] = m_Controllers
                };
            }

            private JObject WriteObject(GameObject go)
            {
                Transform t = go.transform;
                var o = new JObject
                {
                    ["name"] = go.name, ["layer"] = go.layer, ["tag"] = go.tag, ["active"] = go.activeSelf,
                    ["position"] = Array(t.localPosition), ["rotation"] = Array(t.localEulerAngles), ["scale"] = Array(t.localScale)
                };
                if (PrefabUtility.s_Sources.TryGetValue(go, out string prefab))
                    o["prefab"] = prefab;
                var components = new JArray();
                foreach (Component c in go.GetComponents<Component>())
                    if (!(c is Transform))
                        components.Add(WriteComponent(c));
                o["components"] = components;
                o["children"] = new JArray(t.Cast<Transform>().Select(child => WriteObject(child.gameObject)));
                return o;
            }

            private JObject WriteComponent(Component c)
            {
                Type type = c.GetType();
                var o = new JObject { ["type"] = type.Namespace == "UnityEngine" ? type.Name : type.FullName };
                switch (c)
                {
                    case MeshFilter mf: o["mesh"] = Key(mf.sharedMesh); break;
                    case MeshCollider mc: o["mesh"] = Key(mc.sharedMesh); break;
                    case SkinnedMeshRenderer smr:
                        o["mesh"] = Key(smr.sharedMesh);
                        o["bones"] = new JArray(smr.bones.Select(b => b == null ? null : PathOf(b.gameObject)));
                        if (smr.rootBone != null)
                            o["rootBone"] = PathOf(smr.rootBone.gameObject);
                        break;
                    case Animator animator:
                        o["controller"] = Key(animator.runtimeAnimatorController);
                        var bones = new JObject();
                        for (HumanBodyBones b = 0; b < HumanBodyBones.LastBone; b++)
                        {
                            Transform bone = animator.GetBoneTransform(b);
                            if (bone != null)
                                bones[b.ToString()] = PathOf(bone.gameObject);
                        }
                        o["bones"] = bones;
                        break;
                }
                if (c is Renderer renderer)
                    o["materials"] = new JArray(renderer.sharedMaterials.Select(Key));
                var fields = new JObject();
                PropertyInfo enabled = type.GetProperty("enabled", typeof(bool));
                if (enabled != null && enabled.CanWrite)
                    fields["enabled"] = (bool)enabled.GetValue(c, null);
                foreach (KeyValuePair<string, JToken> kv in Members(c))
                    fields[kv.Key] = kv.Value;
                o["fields"] = fields;
                return o;
            }

            private IEnumerable<KeyValuePair<string, JToken>> Members(Component c)
            {
                bool unityType = c.GetType().Namespace?.StartsWith("UnityEngine") == true;
                for (Type t = c.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    var members = new List<KeyValuePair<string, Func<object>>>();
                    if (unityType)
                    {
                        foreach (PropertyInfo p in t.GetProperties(flags))
                            if (p.CanRead && p.CanWrite && p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                                && !s_SkippedProperties.Contains(p.Name) && IsSimple(p.PropertyType))
                                members.Add(new KeyValuePair<string, Func<object>>(p.Name, () => p.GetValue(c, null)));
                    }
                    else
                    {
                        foreach (FieldInfo f in t.GetFields(flags))
                            if (!f.IsInitOnly && !f.IsNotSerialized && !f.Name.Contains("<") && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                                members.Add(new KeyValuePair<string, Func<object>>(f.Name, () => f.GetValue(c)));
                    }
                    foreach (var member in members)
                    {
                        JToken token;
                        try
                        {
                            object value = member.Value();
                            token = value == null ? JValue.CreateNull() : JToken.FromObject(value, m_Serializer);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        yield return new KeyValuePair<string, JToken>(member.Key, token);
                    }
                }
            }

            private static bool IsSimple(Type type)
            {
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2) || type == typeof(Vector3)
                       || type == typeof(Vector4) || type == typeof(Quaternion) || type == typeof(Color) || type == typeof(Color32)
                       || typeof(Object).IsAssignableFrom(type);
            }

            /// <summary>The reference string of an object, adding meshes/materials/controllers to the description.</summary>
            internal string Reference(Object o)
            {
                if (o == null)
                    return null;
                if (o is GameObject go && !UnityEngine.StandIn.Engine.IsAsset(go))
                    return "@" + PathOf(go);
                if (o is Component c && !UnityEngine.StandIn.Engine.IsAsset(c))
                    return "@" + PathOf(c.gameObject);
                if (o is Mesh) return "mesh:" + Key(o);
                if (o is Material) return "material:" + Key(o);
                if (o is RuntimeAnimatorController) return "controller:" + Key(o);
                string path = AssetDatabase.GetAssetPath(o);
                return string.IsNullOrEmpty(path) ? null : "asset:" + path;
            }

            private string Key(Object o)
            {
                if (o == null)
                    return null;
                if (m_Keys.TryGetValue(o, out string key))
                    return key;
                JObject table = o is Mesh ? m_Meshes : o is Material ? m_Materials : m_Controllers;
                key = string.IsNullOrEmpty(o.name) ? "unnamed" : o.name;
                for (int i = 2; table[key] != null; i++)
                    key = o.name + " " + i;
                m_Keys[o] = key;
                table[key] = new JObject();
                var data = new JObject { ["name"] = o.name };
                string asset = AssetDatabase.GetAssetPath(o);
                switch (o)
                {
                    case Mesh mesh:
                        data["vertices"] = new JArray(mesh.vertices.Select(Array));
                        data["triangles"] = new JArray(mesh.triangles);
                        data["blendShapes"] = new JArray(Enumerable.Range(0, mesh.blendShapeCount).Select(mesh.GetBlendShapeName));
                        break;
                    case Material material:
                        data["shader"] = material.shader != null ? material.shader.name : "Standard";
                        data["passCount"] = material.passCount;
                        data["renderQueue"] = material.renderQueue;
                        var textures = new JObject();
                        foreach (string property in material.GetTexturePropertyNames())
                        {
                            Texture texture = material.GetTexture(property);
                            string path = texture != null ? AssetDatabase.GetAssetPath(texture) : "";
                            if (!string.IsNullOrEmpty(path))
                                textures[property] = path;
                        }
                        data["textures"] = textures;
                        break;
                    case RuntimeAnimatorController controller:
                        data["clips"] = new JArray((controller.animationClips ?? new AnimationClip[0]).Where(clip => clip != null)
                            .Select(clip => new JObject { ["name"] = clip.name, ["length"] = clip.length }));
                        break;
                }
                if (!string.IsNullOrEmpty(asset))
                    data["asset"] = asset;
                table[key] = data;
                return key;
            }

            private static JArray Array(Vector3 v)
            {
                return new JArray(v.x, v.y, v.z);
            }
        }

        #endregion

        #region Serializer

        private static JsonSerializer Serializer(Loader loader, Writer writer)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new FieldsOnlyResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Converters = { new StringEnumConverter(), new UnityValueConverter(), new UnityObjectConverter(loader, writer) }
            };
            return JsonSerializer.Create(settings);
        }

        /// <summary>Vector2/3/4, Quaternion, Color and Color32 as number arrays.</summary>
        private sealed class UnityValueConverter : JsonConverter
        {
            public override bool CanConvert(Type t)
            {
                return t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Color32);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                float[] n;
                switch (value)
                {
                    case Vector2 v: n = new[] { v.x, v.y }; break;
                    case Vector3 v: n = new[] { v.x, v.y, v.z }; break;
                    case Vector4 v: n = new[] { v.x, v.y, v.z, v.w }; break;
                    case Quaternion q: n = new[] { q.x, q.y, q.z, q.w }; break;
                    case Color c: n = new[] { c.r, c.g, c.b, c.a }; break;
                    case Color32 c: n = new float[] { c.r, c.g, c.b, c.a }; break;
                    default: n = new float[0]; break;
                }
                new JArray(n).WriteTo(writer);
            }

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                float[] n = token is JArray a
                    ? a.Select(x => (float)x).ToArray()
                    : new[] { "x", "y", "z", "w" }.Select((k, i) => (float?)token[k] ?? (float?)token["rgba"[i].ToString()] ?? 0f).ToArray();
                float Get(int i, float fallback) => i < n.Length ? n[i] : fallback;
                if (t == typeof(Vector2)) return new Vector2(Get(0, 0), Get(1, 0));
                if (t == typeof(Vector3)) return new Vector3(Get(0, 0), Get(1, 0), Get(2, 0));
                if (t == typeof(Vector4)) return new Vector4(Get(0, 0), Get(1, 0), Get(2, 0), Get(3, 0));
                if (t == typeof(Quaternion)) return n.Length == 3 ? Quaternion.Euler(n[0], n[1], n[2]) : new Quaternion(Get(0, 0), Get(1, 0), Get(2, 0), Get(3, 1));
                if (t == typeof(Color)) return new Color(Get(0, 0), Get(1, 0), Get(2, 0), Get(3, 1));
                return new Color32((byte)Get(0, 0), (byte)Get(1, 0), (byte)Get(2, 0), (byte)Get(3, 255));
            }
        }

        /// <summary>UnityEngine.Object references as "@path", "mesh:key", "material:key", "controller:key", "asset:path".</summary>
        private sealed class UnityObjectConverter : JsonConverter
        {
            private readonly Loader m_Loader;
            private readonly Writer m_Writer;

            public UnityObjectConverter(Loader loader, Writer writer)
            {
                m_Loader = loader;
                m_Writer = writer;
            }

            public override bool CanConvert(Type t)
            {
                return typeof(Object).IsAssignableFrom(t);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                string reference = m_Writer?.Reference(value as Object);
                if (reference == null)
                    writer.WriteNull();
                else
                    writer.WriteValue(reference);
            }

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type != JTokenType.String || m_Loader == null)
                    return null;
                return m_Loader.Resolve((string)token, t);
            }
        }

        #endregion
    }
}
