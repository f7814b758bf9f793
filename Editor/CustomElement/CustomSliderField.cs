/*
 * Draws a labelled float slider with EditorGUILayout and writes the value, clamped to min and max,
 * back through the ref parameter.
 */
using UnityEditor;

namespace RaldaVio.SDK.CustomElement
{
    public class CustomSliderField
    {
        #region Public Methods

        public void DrawSliderField(ref float value, string label, float min, float max)
        {
            value = EditorGUILayout.Slider(label, value, min, max);
        }

        #endregion
    }
}
