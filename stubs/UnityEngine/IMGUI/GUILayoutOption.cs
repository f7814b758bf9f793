// Stand-in for Unity's UnityEngine.GUILayoutOption (the Unity Editor is not available here).
// The one-dimensional layout of the stand-in keeps the options but does not size rows by them.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string kind, object value)
        {
            Kind = kind;
            Value = value;
        }

        internal string Kind { get; }

        internal object Value { get; }

        public override string ToString()
        {
            return Kind + "(" + Value + ")";
        }
    }
}
