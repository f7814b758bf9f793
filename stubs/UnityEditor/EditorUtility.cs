// Stand-in for Unity's UnityEditor.EditorUtility, Undo and UnityEditorInternal.InternalEditorUtility (the Unity Editor is not available here).
// Dialogs print themselves and take the answer the user queued with the host's `answer` action.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEditor.StandIn;

namespace UnityEditor
{
    public sealed class EditorUtility
    {
        public static bool DisplayDialog(string title, string message, string ok)
        {
            return DisplayDialog(title, message, ok, "");
        }

        public static bool DisplayDialog(string title, string message, string ok, string cancel)
        {
            Console.WriteLine("Dialog: " + title + ": " + message + " [" + ok + "]" + (string.IsNullOrEmpty(cancel) ? "" : " [" + cancel + "]"));
            string answer = EditorHost.TakeAnswer();
            bool result = answer == null || !answer.Equals("cancel", StringComparison.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(cancel))
                result = true;
            Console.WriteLine("Dialog answer: " + (result ? ok : cancel));
            return result;
        }

        public static string OpenFolderPanel(string title, string folder, string defaultName)
        {
            Console.WriteLine("Folder panel: " + title + " (" + folder + ")");
            string answer = EditorHost.TakeAnswer();
            string result;
            if (answer == null || answer.Equals("cancel", StringComparison.OrdinalIgnoreCase))
                result = "";
            else if (answer.Equals("ok", StringComparison.OrdinalIgnoreCase))
                result = folder ?? "";
            else
                result = Path.GetFullPath(Path.IsPathRooted(answer) ? answer : Path.Combine(EditorHost.ProjectFolder, answer));
            result = result.Replace('\\', '/').TrimEnd('/');
            Console.WriteLine("Folder panel answer: " + (result.Length == 0 ? "cancel" : result));
            return result;
        }

        public static void FocusProjectWindow()
        {
            EditorHost.ProjectBrowserWindow?.Focus();
        }

        /// <summary>
        /// Does nothing here; Unity marks the object as changed so that it gets saved.
        /// </summary>
        public static void SetDirty(UnityEngine.Object target)
        {
        }
    }

    public class Undo
    {
        /// <summary>
        /// Records nothing here, so no undo step exists; Unity snapshots the object for Undo.
        /// </summary>
        public static void RecordObject(UnityEngine.Object objectToUndo, string name)
        {
        }
    }
}

namespace UnityEditorInternal
{
    public class InternalEditorUtility
    {
        public static void RepaintAllViews()
        {
        }
    }
}
