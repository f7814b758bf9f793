// Stand-in for the Unity Editor's own loop around editor scripts (the Unity Editor is not available here):
// loads the SDK, runs [InitializeOnLoad], ticks EditorApplication.update, draws windows and inspectors,
// dispatches [MenuItem]s, enters and leaves play mode, and takes the user's actions (DESIGN.md), one line each.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace UnityEditor.StandIn
{
    public static class EditorHost
    {
        /// <summary>
        /// Each step advances time by a fixed 0.1 s, unlike Unity, where Time.deltaTime is the
        /// measured length of the last frame and varies from frame to frame.
        /// </summary>
        private const float Step = 0.1f;
        private const int DragTicks = 30;

        private static readonly Dictionary<string, MethodInfo> s_Menus = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, MethodInfo> s_MenuChecks = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<KeyValuePair<CustomEditor, Type>> s_EditorTypes = new List<KeyValuePair<CustomEditor, Type>>();
        private static readonly Queue<string> s_Answers = new Queue<string>();
        private static readonly Dictionary<EditorWindow, List<GuiLine>> s_Screens = new Dictionary<EditorWindow, List<GuiLine>>(new SameObject<EditorWindow>());
        private static readonly List<Editor> s_Editors = new List<Editor>();
        private static readonly HashSet<string> s_InspectorErrors = new HashSet<string>();
        private static readonly HashSet<MonoBehaviour> s_Awoken = new HashSet<MonoBehaviour>(new SameObject<MonoBehaviour>());
        private static readonly HashSet<MonoBehaviour> s_Started = new HashSet<MonoBehaviour>(new SameObject<MonoBehaviour>());
        private static readonly Stopwatch s_Clock = new Stopwatch();
        private static List<Type> s_AllTypes;
        private static GameObject s_Inspected;
        private static List<GuiLine> s_InspectorLines;
        private static string s_InspectorTitle;
        private static SceneView s_SceneView;
        private static InspectorWindow s_InspectorWindow;
        private static SceneHierarchyWindow s_HierarchyWindow;
        private static string s_PlaySnapshot;
        private static string s_PlaySelection;
        private static string[] s_DraggedPaths;
        private static int s_DragAge;
        private static bool s_Started_;
        private static Vector2? s_HoverPoint;

        /// <summary>True while a scene description is being loaded (no Awake for its components until it is whole).</summary>
        internal static bool s_Loading;

        public static string ProjectFolder { get; private set; }

        internal static EditorWindow ProjectBrowserWindow { get; private set; }

        #region Start

        public static void Start(string projectFolder, Assembly sdk)
        {
            SynchronizationContext.SetSynchronizationContext(new MainLoop.Context());
            ProjectFolder = Path.GetFullPath(projectFolder).TrimEnd('/', '\\');
            string assets = Path.Combine(ProjectFolder, "Assets");
            Directory.CreateDirectory(assets);
            Engine.dataPath = assets.Replace('\\', '/');
            Engine.deltaTime = Step;
            if (!s_Started_)
            {
                AppDomain.CurrentDomain.AssemblyResolve += ResolveUnityEditor;
                Engine.ComponentAdded += OnComponentAdded;
            }
            s_AllTypes = null;
            s_Menus.Clear();
            s_MenuChecks.Clear();
            s_EditorTypes.Clear();
            AssetDatabase.ResetTypes();
            if (sdk != null)
                AllTypes();

            if (s_SceneView == null)
            {
                CreateInternalWindow<GameView>("Game");
                ProjectBrowserWindow = CreateInternalWindow<ProjectBrowser>("Project");
                CreateInternalWindow<AnimationWindow>("Animation");
                s_InspectorWindow = CreateInternalWindow<InspectorWindow>("Inspector");
                s_HierarchyWindow = CreateInternalWindow<SceneHierarchyWindow>("Hierarchy");
                s_SceneView = CreateInternalWindow<SceneView>("Scene");
            }

            foreach (Type type in AllTypes())
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (MenuItem item in m.GetCustomAttributes(typeof(MenuItem), false))
                        (item.validate ? s_MenuChecks : s_Menus)[MenuPath(item.menuItem)] = m;
                if (typeof(Editor).IsAssignableFrom(type) && !type.IsAbstract)
                    foreach (CustomEditor attribute in type.GetCustomAttributes(typeof(CustomEditor), false))
                        s_EditorTypes.Add(new KeyValuePair<CustomEditor, Type>(attribute, type));
            }
            foreach (Type type in AllTypes().Where(t => t.IsDefined(typeof(InitializeOnLoadAttribute), false)))
            {
                try
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                }
                catch (TypeInitializationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            AssetDatabase.Refresh();
            s_Clock.Restart();
            s_Started_ = true;
        }

        private static Assembly ResolveUnityEditor(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            return name == "UnityEditor" || name == "UnityEditor.dll" ? typeof(EditorHost).Assembly : null;
        }

        private static T CreateInternalWindow<T>(string title) where T : EditorWindow
        {
            var window = (T)ScriptableObject.CreateInstance(typeof(T));
            window.titleContent = new GUIContent(title);
            window.position = new Rect(0, 0, 800, 600);
            return window;
        }

        /// <summary>Every type of the loaded assemblies (the SDK's included).</summary>
        internal static List<Type> AllTypes()
        {
            if (s_AllTypes != null)
                return s_AllTypes;
            var types = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                try
                {
                    types.AddRange(assembly.GetTypes());
                }
                catch (ReflectionTypeLoadException e)
                {
                    types.AddRange(e.Types.Where(t => t != null));
                }
            }
            s_AllTypes = types;
            return types;
        }

        private static string MenuPath(string item)
        {
            // "Tools/Build %#b" → "Tools/Build" (Unity's hotkey suffix).
            string path = (item ?? "").Trim();
            int space = path.LastIndexOf(' ');
            // The hotkey suffix is only stripped so the path matches the typed menu command; it is
            // not bound to any key, as Unity would bind it as a shortcut.
            if (space > 0 && "%#&_".IndexOf(path[space + 1]) >= 0)
                path = path.Substring(0, space);
            return path;
        }

        #endregion

        #region Ticks

        /// <summary>Runs the editor for that many seconds, in real time, in steps of 0.1 s; then draws every window.</summary>
        public static void Tick(float seconds)
        {
            SynchronizationContext.SetSynchronizationContext(new MainLoop.Context());
            int steps = Math.Max(1, (int)Math.Round(seconds / Step));
            for (int i = 0; i < steps; i++)
                RunStep();
            DrawAll();
        }

        private static void RunStep()
        {
            long wait = (long)(Step * 1000) - s_Clock.ElapsedMilliseconds;
            if (wait > 0)
                Thread.Sleep((int)wait);
            s_Clock.Restart();
            Engine.deltaTime = Step;

            if (EditorApplication.update != null)
                foreach (Delegate d in EditorApplication.update.GetInvocationList())
                    Guard(() => ((EditorApplication.CallbackFunction)d)());
            Guard(MainLoop.Tick);
            SwitchPlayMode();
            if (Engine.isPlaying)
                UpdateBehaviours();
            foreach (EditorWindow window in EditorWindow.s_Open.ToList())
                if (window != null)
                    Send(window, "OnInspectorUpdate");

            if (DragAndDrop.paths != null && DragAndDrop.paths.Length > 0)
            {
                if (!ReferenceEquals(DragAndDrop.paths, s_DraggedPaths))
                {
                    s_DraggedPaths = DragAndDrop.paths;
                    s_DragAge = 0;
                }
                if (++s_DragAge > DragTicks)
                    DragAndDrop.paths = new string[0];
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Debug.LogException(e);
            }
        }

        /// <summary>Invokes a Unity message (parameterless, any access) by reflection; exceptions are logged.</summary>
        internal static void Send(Object target, string method)
        {
            Engine.SendMessage(target, method);
        }

        #endregion

        #region Play mode

        private static void SwitchPlayMode()
        {
            bool? requested = EditorApplication.s_RequestedPlaying;
            if (requested == true && !Engine.isPlaying)
            {
                RaisePlayModeState(PlayModeStateChange.ExitingEditMode);
                if (EditorApplication.s_RequestedPlaying != true)
                    return;
                EditorApplication.s_RequestedPlaying = null;
                s_PlaySnapshot = SceneFile.Save(Engine.RootGameObjects);
                s_PlaySelection = Selection.activeGameObject != null ? SceneFile.PathOf(Selection.activeGameObject) : null;
                Engine.isPlaying = true;
                Console.WriteLine("Play mode: entered");
                AwakeNew();
                RaisePlayModeState(PlayModeStateChange.EnteredPlayMode);
            }
            else if (requested == false && Engine.isPlaying)
            {
                EditorApplication.s_RequestedPlaying = null;
                RaisePlayModeState(PlayModeStateChange.ExitingPlayMode);
                foreach (MonoBehaviour b in s_Awoken.ToList())
                    if (b != null && b.isActiveAndEnabled)
                        Send(b, "OnDisable");
                foreach (MonoBehaviour b in s_Awoken.ToList())
                    if (b != null)
                        Send(b, "OnDestroy");
                foreach (MonoBehaviour b in s_Awoken)
                    MainLoop.StopCoroutines(b);
                s_Awoken.Clear();
                s_Started.Clear();
                Engine.isPlaying = false;
                foreach (GameObject root in Engine.RootGameObjects.ToList())
                    Object.DestroyImmediate(root);
                if (s_PlaySnapshot != null)
                    SceneFile.Load(s_PlaySnapshot);
                Selection.activeGameObject = SceneFile.Find(s_PlaySelection, Engine.RootGameObjects);
                s_PlaySnapshot = null;
                Console.WriteLine("Play mode: exited");
                RaisePlayModeState(PlayModeStateChange.EnteredEditMode);
            }
            else
                EditorApplication.s_RequestedPlaying = null;
        }

        private static void RaisePlayModeState(PlayModeStateChange state)
        {
            Guard(() => EditorApplication.RaisePlayModeStateChanged(state));
        }

        private static IEnumerable<MonoBehaviour> SceneBehaviours()
        {
            return Engine.RootGameObjects.ToList().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true));
        }

        /// <summary>Awake then OnEnable for active behaviours that have not had them yet, object by object.</summary>
        private static void AwakeNew()
        {
            foreach (MonoBehaviour b in SceneBehaviours().ToList())
                Awake(b);
        }

        private static void Awake(MonoBehaviour b)
        {
            if (b == null || s_Awoken.Contains(b) || b.gameObject == null || !b.gameObject.activeInHierarchy)
                return;
            s_Awoken.Add(b);
            Send(b, "Awake");
            if (b != null && b.isActiveAndEnabled)
                Send(b, "OnEnable");
        }

        private static void OnComponentAdded(Component component)
        {
            if (Engine.isPlaying && !s_Loading && component is MonoBehaviour b && !Engine.IsAsset(b))
                Awake(b);
        }

        /// <summary>
        /// Only Start and Update are sent to behaviours in play mode. Unity also calls FixedUpdate,
        /// LateUpdate and OnGUI on them each frame, and this loop never does.
        /// </summary>
        private static void UpdateBehaviours()
        {
            AwakeNew();
            List<MonoBehaviour> active = SceneBehaviours().Where(b => s_Awoken.Contains(b)).ToList();
            foreach (MonoBehaviour b in active)
                if (b != null && b.isActiveAndEnabled && s_Started.Add(b))
                    Send(b, "Start");
            foreach (MonoBehaviour b in active)
                if (b != null && b.isActiveAndEnabled && s_Started.Contains(b))
                    Send(b, "Update");
        }

        #endregion

        #region Drawing

        private static void DrawAll()
        {
            foreach (EditorWindow window in EditorWindow.s_Open.ToList())
            {
                if (window == null || !EditorWindow.s_Open.Contains(window))
                    continue;
                // Dragging over a window repaints it as the mouse comes in: one repaint to enter, one to show.
                if (window == EditorWindow.s_Focused && DragAndDrop.paths != null && DragAndDrop.paths.Length > 0)
                    DrawWindow(window, null);
                if (EditorWindow.s_Open.Contains(window))
                    DrawWindow(window, null);
            }
            foreach (EditorWindow gone in s_Screens.Keys.Where(w => w == null || !EditorWindow.s_Open.Contains(w)).ToList())
                s_Screens.Remove(gone);
            DrawInspector(null);
            DrawScene();
        }

        private static string Title(EditorWindow window)
        {
            string title = window.titleContent?.text;
            return string.IsNullOrEmpty(title) ? window.GetType().Name : title;
        }

        private static void DrawWindow(EditorWindow window, GuiAction action)
        {
            MethodInfo onGui = FindMessage(window.GetType(), "OnGUI");
            // While files are dragged, the mouse is over the focused window (the one they are dragged onto).
            bool hover = window == EditorWindow.s_Focused && DragAndDrop.paths != null && DragAndDrop.paths.Length > 0;
            float width = window.position.width;
            List<GuiLine> lines = Gui.Draw(Title(window), width, () =>
            {
                if (hover && Event.current != null && Event.current.mousePosition.x < 0
                    && (Event.current.type == EventType.Layout || Event.current.type == EventType.Repaint))
                    Event.current.mousePosition = s_HoverPoint ?? new Vector2(width / 2f, 1f);
                onGui?.Invoke(window, null);
            }, action);
            if (window != null && EditorWindow.s_Open.Contains(window))
                s_Screens[window] = lines;
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        /// <summary>Creates the custom editors of the selected object's components (the previous ones get OnDisable/OnDestroy).</summary>
        private static void Inspect(GameObject go)
        {
            foreach (Editor old in s_Editors)
            {
                if (old == null)
                    continue;
                Send(old, "OnDisable");
                Send(old, "OnDestroy");
                Object.DestroyImmediate(old);
            }
            s_Editors.Clear();
            s_InspectorErrors.Clear();
            s_Inspected = go;
            s_InspectorLines = null;
            if (go == null)
                return;
            foreach (Component c in go.GetComponents<Component>())
            {
                Type editorType = EditorTypeFor(c.GetType());
                // A component with no matching custom editor gets no Editor here and appears only
                // as its type name in DrawInspector. Unity draws a default inspector of its
                // serialized fields instead.
                if (editorType == null)
                    continue;
                var editor = (Editor)ScriptableObject.CreateInstance(editorType);
                editor.m_Targets = new Object[] { c };
                s_Editors.Add(editor);
                Send(editor, "OnEnable");
            }
        }

        /// <summary>
        /// Any custom editor whose inspected type is the component's type or one of its bases
        /// matches, and the most derived one wins. Unity applies an editor to subclasses only when
        /// its CustomEditor attribute sets editorForChildClasses.
        /// </summary>
        private static Type EditorTypeFor(Type componentType)
        {
            int Depth(Type t)
            {
                int d = 0;
                for (; t != null; t = t.BaseType)
                    d++;
                return d;
            }
            return s_EditorTypes
                .Where(kv => kv.Key.m_InspectedType != null && kv.Key.m_InspectedType.IsAssignableFrom(componentType))
                .OrderByDescending(kv => Depth(kv.Key.m_InspectedType))
                .Select(kv => kv.Value)
                .FirstOrDefault();
        }

        private static void DrawInspector(GuiAction action)
        {
            GameObject go = Selection.activeGameObject;
            if (!ReferenceEquals(go, s_Inspected) || (go == null && !ReferenceEquals(s_Inspected, null)))
                Inspect(go);
            if (go == null)
                return;
            s_InspectorTitle = "Inspector: " + go.name;
            List<Editor> editors = s_Editors.ToList();
            s_InspectorLines = Gui.Draw(s_InspectorTitle, s_InspectorWindow.position.width, () =>
            {
                GUILayout.Label(go.name);
                foreach (Component c in go.GetComponents<Component>())
                    GUILayout.Label(c.GetType().Name);
                foreach (Editor editor in editors)
                {
                    if (editor == null || editor.target == null)
                        continue;
                    try
                    {
                        editor.OnInspectorGUI();
                    }
                    catch (Exception e) when (!Gui.IsLayoutPass)
                    {
                        GUILayout.Label("Exception: " + e.Message);
                        if (s_InspectorErrors.Add(e.GetType().Name + e.Message))
                            Debug.LogException(e);
                    }
                    catch (Exception)
                    {
                    }
                }
            }, action);
        }

        private static void DrawScene()
        {
            List<Editor> editors = s_Editors.ToList();
            Gui.Draw("Scene", s_SceneView.position.width, () =>
            {
                SceneView.RaiseDuringSceneGui(s_SceneView);
                // Only OnDrawGizmosSelected is sent, and only to the selected object's active
                // behaviours. Unity also calls OnDrawGizmos on every object's scripts when the
                // Scene view draws gizmos.
                if (Selection.activeGameObject != null)
                    foreach (MonoBehaviour b in Selection.activeGameObject.GetComponentsInChildren<MonoBehaviour>())
                        Send(b, "OnDrawGizmosSelected");
                foreach (Editor editor in editors)
                {
                    MethodInfo m = editor != null ? FindMessage(editor.GetType(), "OnSceneGUI") : null;
                    m?.Invoke(editor, null);
                }
            });
        }

        /// <summary>Every open window's last screen, then the inspector of the selected object.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (EditorWindow window in EditorWindow.s_Open)
                if (window != null && s_Screens.TryGetValue(window, out List<GuiLine> lines))
                    sb.Append(Gui.Render(Title(window), lines));
            if (Selection.activeGameObject != null && s_InspectorLines != null)
                sb.Append(Gui.Render(s_InspectorTitle, s_InspectorLines));
            if (Engine.isPlaying)
                sb.Append(GameView());
            return sb.ToString();
        }

        // The Game view in play mode: the active uGUI controls, by object path, in hierarchy order.
        private static string GameView()
        {
            var sb = new StringBuilder("=== Game ===\n");
            foreach (Transform t in Engine.RootGameObjects.Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<Transform>()))
            {
                string path = t.name;
                for (Transform p = t.parent; p != null; p = p.parent)
                    path = p.name + "/" + path;
                if (t.GetComponent<Text>() is Text text) sb.AppendLine(path + ": " + text.text);
                if (t.GetComponent<InputField>() is InputField field) sb.AppendLine("[input] " + path + ": " + field.text);
                if (t.GetComponent<Toggle>() is Toggle toggle) sb.AppendLine((toggle.isOn ? "[x] " : "[ ] ") + path);
                if (t.GetComponent<Button>() is Button button) sb.AppendLine("[button] " + path + (button.interactable ? "" : " (disabled)"));
                if (t.GetComponent<Dropdown>() is Dropdown dropdown)
                    sb.AppendLine("[dropdown] " + path + ": " + (dropdown.options.Count > 0 ? dropdown.options[dropdown.value].text : "")
                                  + " (options: " + string.Join("|", dropdown.options.Select(o => o.text)) + ")");
                if (t.GetComponent<Image>() is Image image) sb.AppendLine("[image] " + path + ": " + Math.Round(image.fillAmount * 100) + "%");
            }
            return sb.ToString();
        }

        #endregion

        #region Actions

        /// <summary>Runs one user action (DESIGN.md), ticks 0.1 s and returns the screens ("" after quit).</summary>
        public static string Do(string line)
        {
            if (!s_Started_)
                throw new InvalidOperationException("EditorHost.Start first.");
            SynchronizationContext.SetSynchronizationContext(new MainLoop.Context());
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return "";
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            Console.WriteLine("> " + line);
            switch (verb)
            {
                case "menu":
                    RunMenu(rest);
                    break;
                case "wait":
                    float seconds;
                    if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                        seconds = 1f;
                    Tick(seconds);
                    return Screen();
                case "show":
                    break;
                case "select":
                    GameObject go = SceneFile.Find(Unquote(rest), Engine.RootGameObjects);
                    if (go == null && rest.Length > 0)
                        Console.WriteLine("No object: " + rest);
                    Selection.activeGameObject = go;
                    s_HierarchyWindow.Focus();   // the object is clicked in the Hierarchy, which takes the focus
                    Inspect(go);
                    break;
                case "click":
                case "toggle":
                case "drop":
                    Act(verb, Unquote(rest), null);
                    break;
                case "type":
                case "choose":
                case "pick":
                    string target = FirstToken(rest, out string value);
                    Act(verb, target, Unquote(value));
                    break;
                case "answer":
                    s_Answers.Enqueue(Unquote(rest));
                    break;
                case "drag":
                    DragAndDrop.paths = Tokens(rest).Select(p => Path.GetFullPath(Path.IsPathRooted(p) ? p : Path.Combine(Environment.CurrentDirectory, p)).Replace('\\', '/')).ToArray();
                    break;
                case "scene":
                    LoadScene(Unquote(rest));
                    break;
                case "play":
                    EditorApplication.isPlaying = true;
                    break;
                case "stop":
                    EditorApplication.isPlaying = false;
                    break;
                case "quit":
                    Quit();
                    return "";
                default:
                    Console.WriteLine("Unknown action: " + line);
                    return "";
            }
            Tick(Step);
            return Screen();
        }

        private static void RunMenu(string path)
        {
            path = MenuPath(Unquote(path));
            if (!s_Menus.TryGetValue(path, out MethodInfo method))
            {
                Console.WriteLine("No menu item: " + path + (s_Menus.Count > 0 ? " (menu: " + string.Join(", ", s_Menus.Keys) + ")" : ""));
                return;
            }
            if (s_MenuChecks.TryGetValue(path, out MethodInfo check))
            {
                bool enabled = true;
                Guard(() => enabled = !(check.Invoke(null, null) is bool b) || b);
                if (!enabled)
                {
                    Console.WriteLine("Menu item disabled: " + path);
                    return;
                }
            }
            // A menu method that takes parameters is called with nulls for all of them. Unity
            // instead passes a MenuCommand to a menu method declared with one.
            Guard(() => method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[method.GetParameters().Length]));
        }

        private static void LoadScene(string file)
        {
            string full = Path.IsPathRooted(file) ? file : File.Exists(Path.Combine(ProjectFolder, file)) ? Path.Combine(ProjectFolder, file) : Path.GetFullPath(file);
            if (!File.Exists(full))
            {
                Console.WriteLine("No scene file: " + file);
                return;
            }
            Inspect(null);
            Selection.activeGameObject = null;
            foreach (GameObject root in Engine.RootGameObjects.ToList())
                Object.DestroyImmediate(root);
            try
            {
                SceneFile.Load(File.ReadAllText(full));
            }
            catch (Exception e)
            {
                Console.WriteLine("Scene error: " + e.Message);
            }
            Scenes.ActiveScenePath = AssetDatabase.Normalize(full) ?? "";
            Console.WriteLine("Scene loaded: " + file + " (" + string.Join(", ", Engine.RootGameObjects.Select(r => r.name)) + ")");
        }

        /// <summary>click/type/toggle/choose/pick/drop: uGUI controls in play mode (click/type/toggle/choose), else the window whose screen shows the target.</summary>
        private static void Act(string verb, string target, string value)
        {
            if (Engine.isPlaying && (verb == "click" || verb == "type" || verb == "toggle" || verb == "choose") && ActOnUi(verb, target, value))
                return;
            var action = new GuiAction { Verb = verb, Target = target, Value = value };
            if (verb == "pick")
            {
                action.PickedObject = SceneFile.Find(value, Engine.RootGameObjects);
                if (action.PickedObject == null && !string.IsNullOrEmpty(value) && value != "none")
                    Console.WriteLine("No object: " + value);
            }
            bool wantsInput = verb != "click" && verb != "drop";

            var places = new List<KeyValuePair<EditorWindow, List<GuiLine>>>();
            EditorWindow focused = EditorWindow.s_Focused;
            if (focused != null && s_Screens.TryGetValue(focused, out List<GuiLine> focusedLines))
                places.Add(new KeyValuePair<EditorWindow, List<GuiLine>>(focused, focusedLines));
            foreach (EditorWindow window in EditorWindow.s_Open)
                if (window != null && window != focused && s_Screens.TryGetValue(window, out List<GuiLine> lines))
                    places.Add(new KeyValuePair<EditorWindow, List<GuiLine>>(window, lines));
            if (s_InspectorLines != null && Selection.activeGameObject != null)
                places.Add(new KeyValuePair<EditorWindow, List<GuiLine>>(null, s_InspectorLines));

            int found = places.FindIndex(p => Gui.FindTarget(p.Value, target, wantsInput) != null);
            if (found < 0)
            {
                Console.WriteLine("Not on screen: " + target);
                return;
            }
            EditorWindow place = places[found].Key;
            if (place != null)
            {
                place.Focus();
                GuiLine line = Gui.FindTarget(places[found].Value, target, wantsInput);
                if (verb == "drop" && line != null && EditorWindow.s_Open.Contains(place))
                {
                    // The mouse moves onto the drop target before the files are let go.
                    s_HoverPoint = new Vector2(line.Rect.x + line.Rect.width / 2f, line.Rect.y + line.Rect.height / 2f);
                    DrawWindow(place, null);
                    s_HoverPoint = null;
                }
                if (place != null && EditorWindow.s_Open.Contains(place))
                    DrawWindow(place, action);
            }
            else
            {
                s_InspectorWindow.Focus();
                DrawInspector(action);
            }
            if (!Gui.LastActionResolved)
                Console.WriteLine("No effect: " + verb + " " + target);
            if (verb == "drop")
                DragAndDrop.paths = new string[0];
        }

        private static bool ActOnUi(string verb, string target, string value)
        {
            GameObject go = SceneFile.Find(target, Engine.RootGameObjects);
            if (go == null)
            {
                go = Engine.RootGameObjects.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject)
                    .FirstOrDefault(g => g.activeInHierarchy && (g.name == target || g.GetComponentsInChildren<Text>().Any(t => t.text == target)));
            }
            if (go == null)
                return false;
            switch (verb)
            {
                case "click":
                    if (go.GetComponentInChildren<Button>() is Button button) button.OnPointerClick(null);
                    else if (go.GetComponentInChildren<Toggle>() is Toggle toggle) toggle.OnPointerClick(null);
                    else if (go.GetComponentInChildren<InputField>() is InputField field) field.OnPointerClick(null);
                    else return false;
                    return true;
                case "type":
                    if (!(go.GetComponentInChildren<InputField>() is InputField input))
                        return false;
                    input.ActivateInputField();
                    input.text = "";
                    foreach (char c in value ?? "")
                        input.text += c;
                    return true;
                case "choose":
                    if (!(go.GetComponentInChildren<Dropdown>() is Dropdown dropdown))
                        return false;
                    int index = dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
                    if (index >= 0)
                        dropdown.value = index;
                    return true;
                default:
                    if (!(go.GetComponentInChildren<Toggle>() is Toggle t))
                        return false;
                    if (string.Equals(value, "on", StringComparison.OrdinalIgnoreCase)) t.isOn = true;
                    else if (string.Equals(value, "off", StringComparison.OrdinalIgnoreCase)) t.isOn = false;
                    else t.OnPointerClick(null);
                    return true;
            }
        }

        /// <summary>The next queued answer for a dialog or folder panel (null when none is queued).</summary>
        internal static string TakeAnswer()
        {
            return s_Answers.Count > 0 ? s_Answers.Dequeue() : null;
        }

        public static void Quit()
        {
            Guard(EditorApplication.RaiseQuitting);
            foreach (EditorWindow window in EditorWindow.s_Open.ToList())
                if (window != null)
                    window.Close();
            Inspect(null);
        }

        #endregion

        #region Parsing

        private static string Unquote(string s)
        {
            s = (s ?? "").Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        /// <summary>The first token (a word, or a "quoted text") and the rest of the line (as written).</summary>
        private static string FirstToken(string s, out string rest)
        {
            s = (s ?? "").Trim();
            int end;
            string token;
            if (s.StartsWith("\""))
            {
                end = s.IndexOf('"', 1);
                if (end < 0)
                    end = s.Length;
                token = s.Substring(1, Math.Max(0, end - 1));
                end = Math.Min(s.Length, end + 1);
            }
            else
            {
                end = s.IndexOf(' ');
                if (end < 0)
                    end = s.Length;
                token = s.Substring(0, end);
            }
            rest = s.Substring(end).Trim();
            return token;
        }

        private static List<string> Tokens(string s)
        {
            var tokens = new List<string>();
            while (!string.IsNullOrWhiteSpace(s))
            {
                tokens.Add(FirstToken(s, out string rest));
                s = rest;
            }
            return tokens;
        }

        #endregion
    }

    /// <summary>Identity comparison (UnityEngine.Object's == treats all destroyed objects as equal).</summary>
    internal sealed class SameObject<T> : IEqualityComparer<T> where T : class
    {
        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
