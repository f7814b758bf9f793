/*
 * Draws a clickable button with rounded corners inside a given rect using IMGUI. Two one-pixel
 * textures, made from the style's BackgroundColor and TextColor, are swapped depending on whether
 * the mouse is over the rect. The label style switches between PressedState and DisableState in
 * the same way. A mouse-down inside the rect runs the click action and consumes the event.
 */
using System;
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.CustomElement
{
    /// <summary>
    /// Rounded IMGUI button drawn in the rect it is given.
    /// </summary>
    public class RadialButton
    {
        #region Fields

        /// <summary>
        /// Corner radius in pixels, passed to GUI.DrawTexture.
        /// </summary>
        private const float BorderRadius = 10;

        private readonly string _text;
        private readonly int _padding;
        private readonly RadialButtonStyle _style;
        private readonly Action _onClick;

        private Texture2D _background;
        private Texture2D _hoverBackground;

        #endregion

        public RadialButton(string text, int padding, RadialButtonStyle style, Action onClick)
        {
            _text = text;
            _padding = padding;
            _style = style;
            _onClick = onClick;

            Init();
        }

        /// <summary>
        /// Creates only the textures that are null, so calling it again keeps the existing ones. A
        /// texture Unity has destroyed compares equal to null and is made again.
        /// </summary>
        public void Init()
        {
            if (_background == null)
                _background = GUIHelper.GetTextureWithColor(_style.BackgroundColor);

            if (_hoverBackground == null)
                _hoverBackground = GUIHelper.GetTextureWithColor(_style.TextColor);
        }

        public bool DrawButton(Rect rect)
        {
            return Draw(rect, _text);
        }

        public bool DrawButton(Rect rect, GUIContent content)
        {
            // Only the content's text is drawn.
            return Draw(rect, content.text);
        }

        private bool Draw(Rect rect, string text)
        {
            var current = Event.current;
            var isHover = current != null && rect.Contains(current.mousePosition);

            // Padding narrows the button on the left and right only. For example, a 100-wide rect
            // with padding 5 is drawn 90 wide, starting 5 in, while hover and clicks still test
            // the full rect.
            var inner = new Rect(rect.x + _padding, rect.y, rect.width - _padding * 2, rect.height);

            GUI.DrawTexture(inner, isHover ? _hoverBackground : _background, ScaleMode.StretchToFill, true, 0, Color.white, 0, BorderRadius);
            GUI.Label(inner, text, isHover ? _style.DisableState : _style.PressedState);

            if (current != null && current.type == EventType.MouseDown && rect.Contains(current.mousePosition))
            {
                _onClick?.Invoke();
                // Marking the event as used stops controls drawn later in this pass from reacting
                // to the same click.
                current.Use();
                return true;
            }

            return false;
        }
    }
}
