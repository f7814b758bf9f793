/*
 * Exercises the avatar, building item and world inspectors, plus the door and sitting interaction
 * editors, in the hosted editor. Each case loads a scene from a compact JSON string through Scene,
 * which swaps single quotes for double quotes and expands the BIG placeholder. It then sends host
 * commands such as select, click, choose, type, pick and answer, and checks screen text, component
 * state, transform rotations and printed output. Console output is teed into the same buffer as
 * log lines, so Printed can find both dialog text and logs. Private inspector methods are reached
 * through reflection when no UI path drives them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.BundleObject.BuildingInteraction;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.AssetBundleConfig;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;
using UnityEditor.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Xunit.Assert;
using B = UnityEngine.HumanBodyBones;
using BIO = RaldaVio.SDK.BundleObject.BuildingInteraction.BuildingInteractionObject;
using BIT = RaldaVio.SDK.BuildingInteractionType;

namespace RaldaVio.SDK.Tests
{
    // The inspectors of the avatar, building item and world configs and of the building interactions, in the editor host.
    [Collection("Backend")]
    public class InspectorTests : IDisposable
    {
        /// <summary>
        /// The avatar maps humanoid bones to child paths, with the head at height 1.6 and two
        /// left-hand fingers of two bones each. It has a body mesh with one blend shape, an eye
        /// mesh with no vertices, and a light child.
        /// </summary>
        private const string Avatar = @"{'objects':[{'name':'Avatar','components':[{'type':'Animator','bones':{'Head':'Avatar/Head','Jaw':'Avatar/Head/Jaw',
'LeftHand':'Avatar/H','LeftThumbProximal':'Avatar/H/T','LeftThumbIntermediate':'Avatar/H/T/T','LeftIndexProximal':'Avatar/H/I','LeftIndexIntermediate':'Avatar/H/I/I'}},
{'type':'RaldaVio.SDK.BundleObject.AvatarConfig'}],'children':[{'name':'Body','components':[{'type':'SkinnedMeshRenderer','mesh':'m','materials':['s']}]},
{'name':'Eyes','components':[{'type':'SkinnedMeshRenderer','mesh':'e'}]},{'name':'Head','position':[0,1.6,0.1],'children':[{'name':'Jaw'}]},
{'name':'H','children':[{'name':'T','children':[{'name':'T'}]},{'name':'I','children':[{'name':'I'}]}]},{'name':'Lamp','components':[{'type':'Light'}]}]}],
'meshes':{'e':{'vertices':[],'triangles':[]},'m':{'vertices':[[0,0,0],[1,0,0],[0,1,0],[1,1,0]],'triangles':[0,1,2,1,3,2],'blendShapes':['open'],'asset':'Assets/m.fbx'}},'materials':{'s':{'shader':'Standard'}}}";
        /// <summary>
        /// The door is rotated 30° and has a mesh, a collider and a handle child, while the seat is
        /// empty. BIG expands to 1001 triangles for the Big mesh, and the animator holds a 25-unit
        /// clip.
        /// </summary>
        private const string Item = @"{'objects':[{'name':'Item','components':[{'type':'RaldaVio.SDK.BundleObject.BuildingItemConfig'},{'type':'Animator','controller':'c'}],
'children':[{'name':'Door','rotation':[0,30,0],'components':[{'type':'MeshFilter','mesh':'q'},{'type':'MeshRenderer','materials':['u']},{'type':'BoxCollider'}],'children':[{'name':'Handle'}]},
{'name':'Seat'},{'name':'Big','components':[{'type':'MeshFilter','mesh':'b'},{'type':'MeshRenderer','materials':['u']}]}]}],
'meshes':{'q':{'vertices':[[0,0,0],[1,0,0],[0,1,0]],'triangles':[0,1,2],'asset':'Assets/m.fbx'},'b':{'vertices':[[0,0,0],[1,0,0],[0,1,0]],'triangles':[BIG]}},
'materials':{'u':{'shader':'Unlit/Color'}},'animators':{'c':{'clips':[{'name':'a','length':25}]}}}";
        private const string World = "{'objects':[{'name':'World','components':[{'type':'RaldaVio.SDK.BundleObject.WorldConfig'}]}]}";

        private readonly BackendFixture _backend;
        private readonly string _project = Path.Combine(Path.GetTempPath(), "raldavio-inspector-" + Guid.NewGuid().ToString("N"));
        private readonly StringBuilder _out = new StringBuilder();   // log lines and console (dialogs)
        /// <summary>
        /// Saved so Dispose can restore the real console after teeing.
        /// </summary>
        private readonly TextWriter _console = Console.Out;

        public InspectorTests(BackendFixture backend)
        {
            _backend = backend;
            Directory.CreateDirectory(Path.Combine(_project, "Assets"));
            // A 2048-byte file, so the body mesh's asset reports a model size of 2048.
            File.WriteAllBytes(Path.Combine(_project, "Assets", "m.fbx"), new byte[2048]);
            // Unlike the other classes, this one starts the host each time, with its own project
            // folder.
            EditorHost.Start(_project, typeof(AvatarConfig).Assembly);
            Console.SetOut(new Tee(_console, _out));
            Engine.LogWritten += Log;
            CloseWindows();
        }

        public void Dispose()
        {
            CloseWindows();
            Engine.LogWritten -= Log;
            Console.SetOut(_console);
            DataController.ClearRegistryKey();
            Directory.Delete(_project, true);
        }

        private void Log(string line) { lock (_out) _out.AppendLine(line); }
        private bool Printed(string text) { lock (_out) return _out.ToString().Contains(text); }
        private static void CloseWindows() { foreach (var w in Engine.AllObjects.OfType<Window>().ToList()) w.Close(); }
        private static bool IsOpen<T>() => Engine.AllObjects.OfType<T>().Any();
        private static Vector3 Rot(string path) => Obj(path).transform.localRotation.eulerAngles;

        private static string Do(params string[] actions)
        {
            // Runs every action in order but returns only the screen from the last one.
            string screen = "";
            foreach (string action in actions)
                screen = EditorHost.Do(action);
            return screen;
        }

        private void Scene(string json)
        {
            string file = Path.Combine(_project, "scene.json");
            // Repeating "0,1,2" 1001 times gives 3003 indices, one triangle more than the 1000 the
            // LOD check allows.
            File.WriteAllText(file, json.Replace('\'', '"').Replace("BIG", string.Join(",", Enumerable.Repeat("0,1,2", 1001))));
            Do("scene " + file);
        }

        private static GameObject Obj(string path)
        {
            string[] names = path.Split('/');
            // Takes the first root with the first name, then the first child with each following
            // name. It throws if any name is missing, and resolves repeated names such as "H/T/T"
            // level by level.
            Transform t = Engine.RootGameObjects.First(g => g.name == names[0]).transform;
            foreach (string name in names.Skip(1))
                t = Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.name == name);
            return t.gameObject;
        }

        private static T Inspect<T>(Component target) where T : Editor
        {
            var editor = ScriptableObject.CreateInstance<T>();
            editor.target = target;
            // GetMethod without binding flags finds OnEnable only if it is public. It is invoked
            // this way because the Editor constraint does not expose it.
            typeof(T).GetMethod("OnEnable").Invoke(editor, null);
            return editor;
        }

        [Fact]
        public void Avatar_ComputesInfoAndAttributes_EditsGenderCameraAndLipTracking()
        {
            Scene(Avatar);
            Contains("Camera View Position: [X : 0;  Y : 1.6;  Z : 0.1]", Do("select Avatar"));
            var cfg = Obj("Avatar").GetComponent<AvatarConfig>();
            Equal((BundleObjectType.AVATAR, AvatarGenderType.OTHER), (cfg.BundleType, cfg.Gender));
            // The figures are 2 triangles and 4 vertices from the body mesh, 2 meshes (body and
            // eyes), and the 2048-byte asset.
            Equal((2L, 4L, 2, 2048L), (cfg.GeneralInfo.TrisCount, cfg.GeneralInfo.VerticesCount, cfg.GeneralInfo.MeshCount, cfg.GeneralInfo.ModelSizeValue));
            Equal(new[] { false, false, false, true, false, true }, cfg.Attributes.Container.Select(a => a.GetValue()));   // Finger Tracking, Light Source

            // Press to Start Edit unlocks the camera field before a value is typed into it.
            Do("choose Gender FEMALE", "click Press to Start Edit", "type \"Camera View Position\" 0,1.7,0");
            Equal((AvatarGenderType.FEMALE, new Vector3(0, 1.7f, 0)), (cfg.Gender, cfg.CameraViewOffset));

            Do("click Lip Tracking:", "choose \"Lip Tracking Type\" JAW_BONE", "click Autodetect", "type \"Jaw bone Angle\" 30", "click Visualise:", "type \"Visualise Lip Sync Weigh\" 20");
            // A jaw angle of 30 at visualise weight 20 gives 30 × 0.2 = 6°.
            Equal(6f, Rot("Avatar/Head/Jaw").x, 2);
            Do("toggle \"Is Inverse Weigh\"");
            // Inverse weigh uses the rest of the range: 30 × (1 − 0.2) = 24°.
            Equal(24f, Rot("Avatar/Head/Jaw").x, 2);
            // Enabling lip tracking sets the third attribute.
            True(cfg.Attributes.Container[2].GetValue());
            Do("choose \"Lip Tracking Type\" MORPH", "pick \"Morph Mesh\" Avatar/Body", "type \"Visualise Lip Sync Weigh\" 80");
            Equal(80f, Obj("Avatar/Body").GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
            Equal(30f, Rot("Avatar/Head/Jaw").x, 2);   // the jaw is reset: inverse weigh rests open
        }

        [Fact]
        public void BuildingItem_SetsCategoryModeLod_AddsSelectsEditsAndRemovesInteractions()
        {
            Scene(Item);
            ((ModelImporter)AssetImporter.GetAtPath("Assets/m.fbx")).isReadable = false;
            Do("select Item", "choose \"Inventory Category\" Houses", "choose \"Validation mode\" ENABLE_4K_TEXTURES", "click Simplified LOD object:", "pick \"LOD object: None\" Item/Big");
            var cfg = Obj("Item").GetComponent<BuildingItemConfig>();
            // Big has 1001 triangles, so the LOD pick is refused and LODObject stays null.
            Equal((SDKInventoryCategory.Houses, BuildingItemValidationMode.ENABLE_4K_TEXTURES, null), (cfg.InventoryCategory, cfg.ValidationMode, cfg.LODObject));
            True(((ModelImporter)AssetImporter.GetAtPath("Assets/m.fbx")).isReadable);   // the model is made readable
            True(Printed("Error: You can't use more then 1000 poligons for LOD object"));

            // Adding an interaction before selecting its object only shows a message.
            Contains("Please select interaction object first.", Do("click Interactions:", "click Add Interaction", "choose \"Select interaction type:\" DOOR", "click Add Interaction"));
            Do("click Select", "click Door", "click Select");
            Equal(Obj("Item/Door"), cfg.InteractionsObj[0].InteractionObj);
            // Clicking the Interactions header with the door still unconfigured shows the setup
            // warning.
            Contains("Some interaction was not yet setup!", Do("click Interactions:"));

            Do("click Interactions:", "click Add Interaction", "choose \"Select interaction type:\" SITTING", "click Add Interaction", "click Select");
            // The door already has an interaction, so it cannot be chosen again.
            Contains("Can`t select this object, because it`s contains interaction.", Do("click Door"));
            Contains("You need to have collider on item with sitting config.", Do("type 1 Sea", "click Seat", "click Select"));
            IsType<SittingInteractionConfig>(cfg.InteractionsObj[1].InteractionConfig);

            Do("click Edit");
            Equal(30f, Rot("Item/Door").y, 2);   // the door keeps its own rotation while closed
            Do("choose \"Door Opening Type\" ROTATION", "click Setup:", "type \"Door Rotation Angle\" 90", "toggle \"Is door opened\"");
            // The opening angle adds to the door's own rotation: 30 + 90 = 120°.
            Equal(120f, Rot("Item/Door").y, 2);
            Do("click Select", "click Handle", "click Select");
            // Setup stays incomplete until the seat gets the collider its sitting config needs.
            False(cfg.IsAllInteractionSetupDone());
            Obj("Item/Seat").AddComponent<BoxCollider>();
            True(cfg.IsAllInteractionSetupDone());

            CloseWindows();
            Do("click X");
            True(cfg.InteractionsObj.Count == 1 && Obj("Item/Door").GetComponent<DoorInteractionConfig>() == null);
            Do("click X");   // the seat's interaction was never edited: it has no sitting position
            True(cfg.InteractionsObj.Count == 0 && Obj("Item/Seat").GetComponent<SittingInteractionConfig>() == null);
            Do("click Add Interaction", "choose \"Select interaction type:\" DOOR", "click Add Interaction", "click X");   // one without an object
            Empty(cfg.InteractionsObj);
        }

        [Fact]
        public void World_EditsSpawnAndPreviewCameraBehindTheirLocks()
        {
            Scene(World);
            Do("select World", "click Press to Start Edit", "type \"Player Spawn Position\" 1,2,3", "type \"Player Spawn Direction\" 45",
                "click 360 Preview:", "click Press to Start Edit", "type \"Camera Position\" 0,10,0", "click Press to End Edit");
            var cfg = Obj("World").GetComponent<WorldConfig>();
            // Spawn and preview positions were each typed only after their own Start Edit.
            Equal((BundleObjectType.DORRANIX_WORLD, new Vector3(1, 2, 3), new Vector3(0, 10, 0)), (cfg.BundleType, cfg.SpawnPointPos, cfg.World360PreviewPos));
            Equal(45f, cfg.SpawnPointDirection, 3);
            Contains("Player Spawn Position: [X : 1;  Y : 2;  Z : 3]", Do("click Press to End Edit"));
        }

        [Fact]
        public void BuildAndUpload_AsksAboutInteractionsMaterialsAndLongAnimations_ThenOpensTheBuildWindow()
        {
            _backend.LogIn("creator", "creator-pass");
            Scene(Item);
            Obj("Item").GetComponent<BuildingItemConfig>().InteractionsObj = new List<BIO> { new BIO(BIT.DOOR) };
            // The three queued answers confirm the dialogs about interactions, materials and long
            // animations, which are asked before Build & Upload opens the window.
            Do("select Item", "answer ok", "answer ok", "answer ok", "click Build & Upload");
            // Ticks up to 50 × 0.1 = 5 seconds for the window to appear.
            for (int i = 0; i < 50 && !IsOpen<BuildAndUploadWindow>(); i++)
                EditorHost.Tick(0.1f);
            True(IsOpen<BuildAndUploadWindow>() && Printed("Interactions are not setup correctly.") && Printed("building item with long animations"));
            // "u" is named twice because the door and Big both use that unlit material.
            True(Printed("Materials: \"u\", \"u\" using shaders which don't have properties like: \"_MainTex\", \"_Color\""));
        }

        [Fact]
        public void BundleLimit_LoggedOutWarns_NoTokensStop_AWorldAtItsLimitAsksToReplace_OthersStop()
        {
            Scene(World);
            Do("select World", "click Build & Upload");
            True(Printed("Warning: Please logged in!!!!!"));
            _backend.LogIn("newcomer", "newcomer-pass");
            // The newcomer account has no tokens for this bundle type, which is reported after one
            // tick.
            Do("click Build & Upload", "wait 1");
            True(Printed("You don't have available tokens with \"DORRANIX WORLD\" type."));

            var world = Inspect<WorldConfigEditor>(Obj("World").GetComponent<WorldConfig>());
            // Answers are queued before Limit runs. Cancel at 3 of 3 refuses the build, and ok
            // opens the window to replace an item.
            Do("answer cancel");
            Limit(world, 3, 3);
            True(Printed("you only can replace existing items.") && !IsOpen<BuildAndUploadWindow>());
            Do("answer ok");
            Limit(world, 3, 3);
            True(IsOpen<BuildAndUploadWindow>());

            CloseWindows();
            // At 1 of 1, an avatar stops with a message instead of asking.
            Limit(Inspect<AvatarConfigEditor>(new GameObject("A").AddComponent<AvatarConfig>()), 1, 1);
            True(Printed("You have 1 uploaded bundles with \"AVATAR\" type, when limit is 1.") && !IsOpen<BuildAndUploadWindow>());
        }

        /// <summary>
        /// Looks up the non-public instance overload that takes a BundleCountValidationDTO and
        /// calls it with the given count and maximum.
        /// </summary>
        private static void Limit(Editor editor, int count, int max) => editor.GetType()
            .GetMethod("CheckBundlesLimit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(BundleCountValidationDTO) }, null)
            .Invoke(editor, new object[] { new BundleCountValidationDTO { Count = count, MaxCount = max } });

        [Fact]
        public void DoorAndSittingInspectors_EditOpensTheBuildingInteractionWindow()
        {
            Scene(Item);
            var list = Obj("Item").GetComponent<BuildingItemConfig>().InteractionsObj = new List<BIO> { new BIO(BIT.DOOR), new BIO(BIT.SITTING) };
            list[0].SelectObj(Obj("Item/Door"));
            list[1].SelectObj(Obj("Item/Seat"));
            Contains("Door Opening Type", Do("select Item/Door", "click Edit"));
            UnityEngine.Object.DestroyImmediate(Obj("Item/Door").GetComponent<BoxCollider>());   // then a door mesh is to be chosen
            // Without a collider the door offers mesh choices, and numbered remove buttons appear
            // up to [8].
            Contains("[8] X", Do("choose \"Door Opening Type\" ROTATION"));
            Do("click 5", "click 8");   // remove the door mesh, then the door handle
            False(Printed("GUI Error"));
            Contains("Position: ", Do("select Item/Seat", "click Edit"));
            // Editing a sitting interaction creates a SittingPosition child under the seat.
            NotNull(Obj("Item/Seat/SittingPosition"));
        }

        [Fact]
        public void LipTrackingAndCustomAnimation_ShowTheirMessagesWhenNothingFits()
        {
            Scene(Avatar);
            string screen = Do("select Avatar", "click Lip Tracking:", "click Custom Animation:", "choose \"Lip Tracking Type\" JAW_BONE");
            True(screen.Contains("Please, select Transform Jaw bone!!!") && screen.Contains("Please, select Runtime Animator Controller from Project!!!"));
            Contains("Please, select Skinned Mesh Renderer with Blend Shapes!!!", Do("choose \"Lip Tracking Type\" MORPH"));
            Contains("This Skinned Mesh Renderer doesn't have Blend Shapes!!!!", Do("pick \"Morph Mesh\" Avatar/Eyes"));
            // Removing the eyes' mesh must still show the blend-shape message instead of failing.
            Obj("Avatar/Eyes").GetComponent<SkinnedMeshRenderer>().sharedMesh = null;
            Contains("This Skinned Mesh Renderer doesn't have Blend Shapes!!!!", Do("show"));
            var lip = Obj("Avatar").GetComponent<AvatarConfig>().LipSync;
            (lip.MorphMesh, lip.BlendShapeIdForMorph) = (Obj("Avatar/Body").GetComponent<SkinnedMeshRenderer>(), 1);
            False(lip.IsCanDoLipSyncProcess);   // the body has one blend shape
            // An empty controller with no clips triggers the clips message.
            Obj("Avatar").GetComponent<AvatarConfig>().CustomAnimation.AnimatorRef = new RuntimeAnimatorController();
            Contains("This Runtime Animator Controller doesn`t have animation clips!!!", Do("show"));
        }

        [Fact]
        public void FingerTracking_NeedsTwoFingersWithTwoBonesOnAHand()
        {
            var go = new GameObject("A");
            var anim = go.AddComponent<Animator>();
            void Bones(params B[] bones) { foreach (B b in bones) Assets.SetHumanBone(anim, b, new GameObject(b.ToString()).transform); }
            // The thumb has both bones, but index and middle each have only one, so only one
            // finger qualifies and finger tracking stays off.
            Bones(B.RightHand, B.RightThumbProximal, B.RightThumbIntermediate, B.RightIndexProximal, B.RightMiddleIntermediate);
            var cfg = go.AddComponent<AvatarConfig>();
            var editor = Inspect<AvatarConfigEditor>(cfg);
            False(cfg.Attributes.Container[3].GetValue());
            Bones(B.RightIndexIntermediate);
            // OnEnable recomputes the attributes once the second bone completes the index finger.
            editor.OnEnable();
            True(cfg.Attributes.Container[3].GetValue());
        }

        [Fact]
        public void LodObject_MustBeALeafWithOneRendererAndOneMaterial_ItsOtherComponentsGo()
        {
            var cfg = new GameObject("Item").AddComponent<BuildingItemConfig>();
            // Builds a leaf candidate with a one-triangle mesh and the given number of materials.
            Transform Lod(int materials)
            {
                var go = new GameObject("Lod");
                go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };
                go.AddComponent<MeshRenderer>().sharedMaterials = Enumerable.Range(0, materials).Select(_ => new Material("Standard")).ToArray();
                return go.transform;
            }
            var parent = Lod(1);
            new GameObject("Child").transform.SetParent(parent);
            cfg.SetupLodObject(parent);
            True(cfg.LODObject == null && Printed("You need to remove childs gamaobjects from LOD object"));
            cfg.SetupLodObject(Lod(2));
            True(cfg.LODObject == null && Printed("You need setup one mesh renderer and one material for LOD object"));
            var lod = Lod(1);
            lod.gameObject.AddComponent<BoxCollider>();
            cfg.SetupLodObject(lod);
            // A valid LOD is accepted and its collider is stripped.
            True(cfg.LODObject == lod && lod.GetComponent<BoxCollider>() == null && Printed("Forbidden scripts and components from LOD Object were removed"));
        }

        /// <summary>
        /// Writes each character or string both to the original console and to the shared buffer.
        /// The buffer is locked with the same object Log uses.
        /// </summary>
        private sealed class Tee : TextWriter
        {
            private readonly TextWriter _a;
            private readonly StringBuilder _b;
            public Tee(TextWriter a, StringBuilder b) { _a = a; _b = b; }
            public override Encoding Encoding => _a.Encoding;
            public override void Write(char c) { _a.Write(c); lock (_b) _b.Append(c); }
            public override void Write(string s) { _a.Write(s); lock (_b) _b.Append(s); }
        }
    }
}
