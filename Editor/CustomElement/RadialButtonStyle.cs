using UnityEngine;

namespace RaldaVio.SDK.CustomElement
{
    /// <summary>
    /// Colors and text styles of a <see cref="RadialButton"/>: normal look and the look under the mouse.
    /// </summary>
    public class RadialButtonStyle
    {
        #region Fields

        /// <summary>
        /// Plain public fields. GUIStyle is a class, so the constructor keeps the caller's style
        /// objects rather than copies.
        /// </summary>
        public Color BackgroundColor;
        public Color TextColor;
        public GUIStyle PressedState;
        public GUIStyle DisableState;

        #endregion

        public RadialButtonStyle(Color backgroundColor, Color textColor, GUIStyle pressedState, GUIStyle disableState)
        {
            BackgroundColor = backgroundColor;
            TextColor = textColor;
            PressedState = pressedState;
            DisableState = disableState;
        }
    }
}
