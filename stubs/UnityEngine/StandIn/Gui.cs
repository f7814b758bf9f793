// Stand-in plumbing: the IMGUI engine behind the stand-in's GUI, GUILayout, EditorGUI and EditorGUILayout
// (Unity's own IMGUI is not available here).
//
// A one-dimensional layout: every layout control takes one row (RowHeight px high, the window's full width,
// x = 0) in drawing order; GUILayout.Space moves the cursor; FlexibleSpace and the size options do nothing.
// A group's Rect spans the rows of what it holds; a group that holds no rows takes one row itself, so the
// rects it gives for GUI.* drawing (buttons drawn into a Begin*() rect) are distinct and clickable.
// Each OnGUI runs twice, a Layout pass then the event pass, as Unity does; Begin* returns in the event pass
// the rect its group got in the Layout pass (same group index).
// The screen is the list of lines of the event pass. Input controls get a number (1, 2, 3... per pass).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine.StandIn
{
    // One line of a window's screen.
    public class GuiLine
    {
        public string Text;
        public Rect Rect;
        public int Number;      // 0 if the line takes no input
        public string Kind;     // label, button, text, password, float, vector3, toggle, popup, enum, object, slider, help, image, progress, exception

        public override string ToString()
        {
            return Text;
        }
    }

    // One user action on a window: click, type, toggle, choose, pick, drop.
    public class GuiAction
    {
        public string Verb;
        public string Target;           // a line's text, or an input control's number
        public string Value;            // typed text, chosen option, "on"/"off" for toggle (none: flip)
        public Object PickedObject;     // pick: the object (resolved by the host)
    }

    public static class Gui
    {
        public const float RowHeight = 20f;

        private static readonly Vector2 s_OffScreen = new Vector2(-1f, -1f);
        private static readonly Regex s_RichText = new Regex(@"</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        // The last screen drawn per title: the target of the next action is looked up in it.
        private static readonly Dictionary<string, List<GuiLine>> s_Screens = new Dictionary<string, List<GuiLine>>();

        // The state of the pass running now (a dummy pass outside Draw, so stray calls do no harm).
        private static Pass s_Pass = new Pass { Width = 400f };
        private static int s_Depth;

        private sealed class Group
        {
            public int Index;
            public float StartY;
            public bool HasRows;
        }

        private sealed class Pass
        {
            public float Width;
            public float Y;
            public bool Layout;
            public int Number;
            public int GroupCount;
            public Rect LastRect;
            public List<GuiLine> Lines = new List<GuiLine>();
            public List<Group> Stack = new List<Group>();
            public Dictionary<int, Rect> Rects = new Dictionary<int, Rect>();
            public Dictionary<int, Rect> LayoutRects = new Dictionary<int, Rect>();
            public List<bool> EnabledStack = new List<bool>();
            public GuiAction Action;
            public int TargetNumber;
            public bool ActionTaken;
        }

        #region Drawing a window

        // True when the last Draw's action found its target (and, for type/toggle/choose/pick, the control took it).
        public static bool LastActionResolved { get; private set; }

        // Runs onGui as Unity does: a Layout pass, then the event pass (Repaint, or the action's event).
        // Returns the lines of the event pass and remembers them per title for the next action's target.
        public static List<GuiLine> Draw(string title, float width, Action onGui, GuiAction action = null)
        {
            title = title ?? string.Empty;
            Pass saved = s_Pass;
            bool savedChanged = GUI.changed, savedEnabled = GUI.enabled;
            Color savedBackground = GUI.backgroundColor;
            Event savedEvent = Event.current;
            s_Depth++;
            try
            {
                var evt = new Event { type = EventType.Repaint, mousePosition = s_OffScreen };
                GuiAction input = null;
                int targetNumber = 0;
                LastActionResolved = true;
                if (action != null)
                {
                    string verb = (action.Verb ?? string.Empty).Trim().ToLowerInvariant();
                    bool wantsInput = verb != "click" && verb != "drop";
                    s_Screens.TryGetValue(title, out List<GuiLine> previous);
                    int number;
                    bool byNumber = int.TryParse((action.Target ?? string.Empty).Trim(), out number);
                    if (previous == null && !(wantsInput && byNumber))
                        previous = Draw(title, width, onGui);

                    GuiLine line = FindTarget(previous, action.Target, wantsInput);
                    if (!wantsInput)
                    {
                        if (line != null)
                        {
                            // A drop is one DragExited event; Unity sends DragUpdated and
                            // DragPerform before it.
                            evt.type = verb == "drop" ? EventType.DragExited : EventType.MouseDown;
                            evt.mousePosition = new Vector2(line.Rect.x + line.Rect.width / 2f, line.Rect.y + line.Rect.height / 2f);
                        }
                        LastActionResolved = line != null;
                    }
                    else
                    {
                        targetNumber = line != null ? line.Number : (byNumber ? number : 0);
                        if (targetNumber > 0)
                        {
                            input = action;
                            evt.type = EventType.Used;
                        }
                        else
                        {
                            LastActionResolved = false;
                        }
                    }
                }

                var errors = new List<string>();
                var layout = RunPass(width, onGui, new Event { type = EventType.Layout, mousePosition = evt.mousePosition }, true, null, 0, errors, null);
                // With an action, its event takes the place of Repaint and no Repaint pass
                // follows, where Unity repaints after input.
                var pass = RunPass(width, onGui, evt, false, input, targetNumber, errors, layout.Rects);
                if (input != null)
                    LastActionResolved = pass.ActionTaken;
                s_Screens[title] = pass.Lines;
                return pass.Lines;
            }
            finally
            {
                s_Pass = saved;
                GUI.changed = savedChanged;
                GUI.enabled = savedEnabled;
                GUI.backgroundColor = savedBackground;
                s_Depth--;
                // Outside OnGUI Event.current is null in Unity; here it is left as an off-screen
                // Repaint event.
                Event.current = s_Depth > 0 && savedEvent != null
                    ? savedEvent
                    : new Event { type = EventType.Repaint, mousePosition = s_OffScreen };
            }
        }

        // Forgets the screen of a title (e.g. a closed window).
        public static void Forget(string title)
        {
            s_Screens.Remove(title ?? string.Empty);
        }

        // "=== title ===" then one line per GuiLine with text.
        public static string Render(string title, List<GuiLine> lines)
        {
            var sb = new StringBuilder();
            sb.Append("=== ").Append(title).Append(" ===\n");
            if (lines != null)
            {
                foreach (GuiLine line in lines)
                {
                    if (!string.IsNullOrEmpty(line.Text))
                        sb.Append(line.Text).Append('\n');
                }
            }
            return sb.ToString();
        }

        // Target resolution: a number is the input control with that number; a text is the first line whose text
        // (with or without its "[N] " prefix) equals it, else equals it ignoring case, else contains it ignoring case;
        // at each step input controls come first. When an input control is wanted and a label matched, the first
        // input control after that label is taken (a label naming the unlabelled field below it).
        public static GuiLine FindTarget(List<GuiLine> lines, string target, bool wantsInput)
        {
            if (lines == null || string.IsNullOrWhiteSpace(target))
                return null;
            target = target.Trim();
            if (int.TryParse(target, out int number))
            {
                GuiLine numbered = lines.FirstOrDefault(l => l.Number == number);
                if (numbered != null)
                    return numbered;
            }

            var tests = new Func<GuiLine, bool>[]
            {
                l => l.Text == target || Body(l) == target,
                l => string.Equals(l.Text, target, StringComparison.OrdinalIgnoreCase) || string.Equals(Body(l), target, StringComparison.OrdinalIgnoreCase),
                l => (l.Text ?? string.Empty).IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0
            };
            foreach (var test in tests)
            {
                GuiLine found = lines.FirstOrDefault(l => l.Number > 0 && test(l)) ?? lines.FirstOrDefault(test);
                if (found == null)
                    continue;
                if (wantsInput && found.Number == 0)
                    return lines.Skip(lines.IndexOf(found) + 1).FirstOrDefault(l => l.Number > 0);
                return found;
            }
            return null;
        }

        private static string Body(GuiLine line)
        {
            string text = line.Text ?? string.Empty;
            if (line.Number > 0)
            {
                string prefix = "[" + line.Number + "] ";
                if (text.StartsWith(prefix, StringComparison.Ordinal))
                    text = text.Substring(prefix.Length);
                if (text.EndsWith(" (disabled)", StringComparison.Ordinal))
                    text = text.Substring(0, text.Length - " (disabled)".Length);
            }
            return text;
        }

        private static Pass RunPass(float width, Action onGui, Event evt, bool layout, GuiAction action, int targetNumber,
            List<string> errors, Dictionary<int, Rect> layoutRects)
        {
            var pass = new Pass
            {
                Width = width,
                Layout = layout,
                Action = action,
                TargetNumber = targetNumber,
                LayoutRects = layoutRects ?? new Dictionary<int, Rect>()
            };
            s_Pass = pass;
            Event.current = evt;
            GUI.ResetState();
            try
            {
                onGui?.Invoke();
            }
            catch (Exception e)
            {
                while ((e is TargetInvocationException || e is TypeInitializationException) && e.InnerException != null)
                    e = e.InnerException;
                // An exception from onGui ends the pass and shows as an "Exception:" line on the
                // screen, where Unity only logs it.
                string message = "Exception: " + e.Message;
                if (!layout)
                    pass.Lines.Add(new GuiLine { Text = message, Rect = new Rect(0f, pass.Y, width, RowHeight), Kind = "exception" });
                if (!errors.Contains(message))
                {
                    errors.Add(message);
                    Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
                    foreach (string frame in (e.StackTrace ?? string.Empty).Split('\n').Take(5))
                        Console.WriteLine(frame.TrimEnd());
                }
            }

            // An OnGUI that returns with layout groups open is an error in Unity too (one that threw is reported as such).
            if (!layout && pass.Stack.Count > 0 && !pass.Lines.Any(l => (l.Text ?? "").StartsWith("Exception: ")))
                Debug.LogError("GUI Error: Invalid GUILayout state in view. Verify that all layout Begin/End calls match");
            while (pass.Stack.Count > 0)
                EndGroup();
            pass.EnabledStack.Clear();
            GUI.ResetState();
            return pass;
        }

        #endregion

        #region Layout

        public static bool IsLayoutPass
        {
            get { return s_Pass.Layout; }
        }

        public static Rect LastRect
        {
            get { return s_Pass.LastRect; }
        }

        // Takes the next row.
        public static Rect NextRow()
        {
            Pass p = s_Pass;
            var rect = new Rect(0f, p.Y, p.Width, RowHeight);
            p.Y += RowHeight;
            if (p.Stack.Count > 0)
                p.Stack[p.Stack.Count - 1].HasRows = true;
            p.LastRect = rect;
            return rect;
        }

        public static void Space(float pixels)
        {
            // Always moves down, also inside a horizontal group, where Unity's GUILayout.Space
            // adds width.
            s_Pass.Y += pixels;
        }

        // Begins a group; returns its rect from the Layout pass (a dummy rect in the Layout pass itself).
        public static Rect BeginGroup()
        {
            Pass p = s_Pass;
            int index = p.GroupCount++;
            p.Stack.Add(new Group { Index = index, StartY = p.Y });
            if (p.Layout)
                return new Rect(0f, 0f, 1f, 1f);
            return p.LayoutRects.TryGetValue(index, out Rect rect) ? rect : new Rect(0f, p.Y, p.Width, 0f);
        }

        // Ends the top group, whatever kind began it; no-op without one.
        public static void EndGroup()
        {
            Pass p = s_Pass;
            if (p.Stack.Count == 0)
                return;
            Group group = p.Stack[p.Stack.Count - 1];
            p.Stack.RemoveAt(p.Stack.Count - 1);
            if (!group.HasRows)
                p.Y += RowHeight;
            var rect = new Rect(0f, group.StartY, p.Width, Math.Max(0f, p.Y - group.StartY));
            p.Rects[group.Index] = rect;
            if (p.Stack.Count > 0)
                p.Stack[p.Stack.Count - 1].HasRows = true;
            p.LastRect = rect;
        }

        public static void BeginDisabled(bool disabled)
        {
            s_Pass.EnabledStack.Add(GUI.enabled);
            GUI.enabled = GUI.enabled && !disabled;
        }

        public static void EndDisabled()
        {
            List<bool> stack = s_Pass.EnabledStack;
            if (stack.Count == 0)
                return;
            GUI.enabled = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
        }

        #endregion

        #region Lines and input

        public static int NextNumber()
        {
            return ++s_Pass.Number;
        }

        // Adds a screen line (rich-text tags stripped; input controls get "[N] " and, when disabled, " (disabled)").
        public static GuiLine AddLine(Rect rect, string text, string kind, int number = 0)
        {
            // Tags are stripped whatever the style's richText setting, where Unity shows them as
            // text when richText is off.
            text = Plain(text);
            if (number > 0)
            {
                text = "[" + number + "] " + text;
                if (!GUI.enabled)
                    text += " (disabled)";
            }
            var line = new GuiLine { Text = text, Rect = rect, Number = number, Kind = kind };
            s_Pass.Lines.Add(line);
            return line;
        }

        public static GuiLine Row(string text, string kind, int number = 0)
        {
            return AddLine(NextRow(), text, kind, number);
        }

        // The action for input control `number` in the event pass (type/toggle/choose/pick), once; null when
        // there is none or the control is disabled.
        public static GuiAction TakeInput(int number)
        {
            Pass p = s_Pass;
            if (p.Layout || p.Action == null || p.TargetNumber != number || !GUI.enabled)
                return null;
            GuiAction action = p.Action;
            p.Action = null;
            p.ActionTaken = true;
            return action;
        }

        // True (and the event used) when the event is a MouseDown inside rect and GUI is enabled.
        public static bool Clicked(Rect rect)
        {
            Event e = Event.current;
            // Buttons and toggles react to the MouseDown alone; Unity's GUI.Button returns true on
            // the MouseUp that follows a MouseDown on it.
            if (s_Pass.Layout || e == null || e.type != EventType.MouseDown || !GUI.enabled)
                return false;
            Vector2 p = e.mousePosition;
            if (p.x >= rect.x && p.x < rect.x + rect.width && p.y >= rect.y && p.y < rect.y + rect.height)
            {
                e.Use();
                return true;
            }
            return false;
        }

        public static string Plain(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : s_RichText.Replace(text, string.Empty);
        }

        public static string ContentText(GUIContent content)
        {
            if (content == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(content.text))
                return content.text;
            if (!string.IsNullOrEmpty(content.tooltip))
                return content.tooltip;
            return ImageText(content.image);
        }

        public static string ImageText(Texture image)
        {
            return image == null ? string.Empty : "[image " + (string.IsNullOrEmpty(image.name) ? image.width + "x" + image.height : image.name) + "]";
        }

        public static string FormatFloat(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        public static string FormatVector3(Vector3 v)
        {
            return "(" + FormatFloat(v.x) + ", " + FormatFloat(v.y) + ", " + FormatFloat(v.z) + ")";
        }

        #endregion

        #region Controls (used by GUI, GUILayout, EditorGUI, EditorGUILayout)

        public static void Label(string text, GUIStyle style = null)
        {
            // An empty label in the horizontalslider style, which shows no text in Unity, is shown
            // here as dashes.
            if (string.IsNullOrEmpty(text) && style != null && string.Equals(style.name, "horizontalslider", StringComparison.OrdinalIgnoreCase))
                text = "----------------";
            Row(text, "label");
        }

        public static bool Button(string text)
        {
            int number = NextNumber();
            Rect rect = NextRow();
            bool clicked = Clicked(rect);
            AddLine(rect, text, "button", number);
            return clicked;
        }

        public static bool Button(Rect rect, string text)
        {
            int number = NextNumber();
            bool clicked = Clicked(rect);
            AddLine(rect, text, "button", number);
            return clicked;
        }

        public static bool Toggle(string label, bool value)
        {
            int number = NextNumber();
            Rect rect = NextRow();
            bool result = value;
            GuiAction input = TakeInput(number);
            if (input != null)
                result = ParseBool(input.Value, !value);
            else if (Clicked(rect))
                result = !value;
            if (result != value)
                GUI.changed = true;
            AddLine(rect, ((result ? "[x] " : "[ ] ") + Plain(label)).TrimEnd(), "toggle", number);
            return result;
        }

        // kind: "text", "password" or "textarea"
        public static string TextField(string label, string value, string kind)
        {
            int number = NextNumber();
            Rect rect = NextRow();
            string result = value;
            GuiAction input = TakeInput(number);
            if (input != null)
            {
                // The typed text replaces the whole value in one event; Unity's TextField edits it
                // keystroke by keystroke.
                result = input.Value ?? string.Empty;
                if (result != (value ?? string.Empty))
                    GUI.changed = true;
            }
            string shown = kind == "password" ? new string('*', (result ?? string.Empty).Length) : result ?? string.Empty;
            string name = !string.IsNullOrEmpty(label) ? Prefix(label).TrimEnd() : kind == "password" ? "(password field)" : kind == "textarea" ? "(text area)" : "(text field)";
            AddLine(rect, (name + " " + shown).TrimEnd(), kind, number);
            return result;
        }

        public static float FloatField(string label, float value)
        {
            int number = NextNumber();
            Rect rect = NextRow();
            float result = value;
            GuiAction input = TakeInput(number);
            if (input != null && float.TryParse((input.Value ?? string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed) && parsed != value)
            {
                result = parsed;
                GUI.changed = true;
            }
            AddLine(rect, Prefix(label) + FormatFloat(result), "float", number);
            return result;
        }

        public static float Slider(string label, float value, float min, float max)
        {
            int number = NextNumber();
            Rect rect = NextRow();
            float result = value;
            GuiAction input = TakeInput(number);
            if (input != null && float.TryParse((input.Value ?? string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed))
            {
                parsed = Math.Max(Math.Min(min, max), Math.Min(Math.Max(min, max), parsed));
                if (parsed != value)
                {
                    result = parsed;
                    GUI.changed = true;
                }
            }
            AddLine(rect, Prefix(label) + FormatFloat(result) + " (" + FormatFloat(min) + ".." + FormatFloat(max) + ")", "slider", number);
            return result;
        }

        // Typed as "x y z", "x,y,z" or "(x, y, z)".
        public static Vector3 Vector3Field(string label, Vector3 value)
        {
            int number = NextNumber();
            Rect rect = NextRow();
            Vector3 result = value;
            GuiAction input = TakeInput(number);
            if (input != null)
            {
                // One control takes all three numbers; Unity's Vector3Field has a separate field
                // per axis.
                string[] parts = (input.Value ?? string.Empty).Trim('(', ')', ' ').Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                var numbers = new float[3];
                if (parts.Length == 3 && Enumerable.Range(0, 3).All(i => float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])))
                {
                    var parsed = new Vector3(numbers[0], numbers[1], numbers[2]);
                    if (parsed.x != value.x || parsed.y != value.y || parsed.z != value.z)
                    {
                        result = parsed;
                        GUI.changed = true;
                    }
                }
            }
            AddLine(rect, Prefix(label) + FormatVector3(result), "vector3", number);
            return result;
        }

        // Options are chosen by text (exact, ignoring case, then contained) or by index.
        public static int Popup(string label, int selected, string[] options, string kind = "popup")
        {
            options = options ?? new string[0];
            int number = NextNumber();
            Rect rect = NextRow();
            int result = selected;
            GuiAction input = TakeInput(number);
            if (input != null)
            {
                // The option is applied in this same pass; Unity's popup opens a menu and reports
                // the choice on a later event.
                int index = MatchOption(options, input.Value);
                if (index >= 0 && index != selected)
                {
                    result = index;
                    GUI.changed = true;
                }
            }
            string current = result >= 0 && result < options.Length ? options[result] : string.Empty;
            AddLine(rect, Prefix(label) + current + " (options: " + string.Join("|", options) + ")", kind, number);
            return result;
        }

        public static Enum EnumPopup(string label, Enum selected)
        {
            if (selected == null)
            {
                Row(Prefix(label), "enum");
                return null;
            }
            Type type = selected.GetType();
            string[] names = Enum.GetNames(type);
            int index = Array.IndexOf(names, Enum.GetName(type, selected));
            int result = Popup(label, index, names, "enum");
            return result == index || result < 0 ? selected : (Enum)Enum.Parse(type, names[result]);
        }

        // pick: the picked object if it is of the type (for a component type, the picked GameObject's component
        // of that type; for GameObject, a picked component's GameObject), else the value passed in.
        public static Object ObjectField(string label, Object value, Type type)
        {
            int number = NextNumber();
            Rect rect = NextRow();
            Object result = value;
            GuiAction input = TakeInput(number);
            if (input != null)
            {
                Object fit = Fit(input.PickedObject, type);
                bool none = input.PickedObject == null && (string.IsNullOrEmpty(input.Value) || string.Equals(input.Value.Trim(), "none", StringComparison.OrdinalIgnoreCase));
                if (fit != null || none)
                {
                    if (!ReferenceEquals(fit, value))
                        GUI.changed = true;
                    result = fit;
                }
            }
            string name = result == null ? "None" : result.name;
            AddLine(rect, Prefix(label) + name + " (" + (type != null ? type.Name : "Object") + ")", "object", number);
            return result;
        }

        private static Object Fit(Object picked, Type type)
        {
            if (picked == null)
                return null;
            if (type == null || type.IsInstanceOfType(picked))
                return picked;
            GameObject go = picked as GameObject;
            if (go == null && picked is Component component)
                go = component.gameObject;
            if (go == null)
                return null;
            if (type == typeof(GameObject))
                return go;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component found = go.GetComponent(type);
                return found == null ? null : found;
            }
            return null;
        }

        // "label: " (no second colon when the label ends with one), or nothing for an empty label.
        public static string Prefix(string label)
        {
            if (string.IsNullOrEmpty(label))
                return string.Empty;
            label = Plain(label).TrimEnd();
            return label.EndsWith(":", StringComparison.Ordinal) ? label + " " : label + ": ";
        }

        private static int MatchOption(string[] options, string value)
        {
            if (value == null)
                return -1;
            value = value.Trim();
            int index = Array.IndexOf(options, value);
            if (index < 0)
                index = Array.FindIndex(options, o => string.Equals(o, value, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && value.Length > 0)
                index = Array.FindIndex(options, o => o != null && o.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0 && int.TryParse(value, out int i) && i >= 0 && i < options.Length)
                index = i;
            return index;
        }

        private static bool ParseBool(string value, bool otherwise)
        {
            switch ((value ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "on":
                case "true":
                case "yes":
                case "1":
                case "x":
                    return true;
                case "off":
                case "false":
                case "no":
                case "0":
                    return false;
                default:
                    return otherwise;
            }
        }

        #endregion
    }
}
