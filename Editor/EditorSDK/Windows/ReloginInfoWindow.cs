/*
 * Shows one centred message asking the user to log in again before uploading, over a dark
 * background that fills the window. OnEnable calls Init to build the background texture and load
 * the font, and OnGUI rebuilds the label style on every call before drawing.
 */
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class ReloginInfoWindow : Window
    {
        private Texture2D _mainBg;

        private GUIStyle _normalLabelStyle;

        private Font _sourceSansPro_Regular;

        public override void OnEnable()
        {
            base.OnEnable();

            Init();
        }

        public override void Init()
        {
            // Same dark background color as the price info window.
            _mainBg = GUIHelper.GetTextureWithColor(new Color32(18, 24, 31, 255));
            _sourceSansPro_Regular = (Font) EditorGUIUtility.Load("Fonts/SourceSansPro-Regular.ttf");
        }

        public override void InitStyles()
        {
            _normalLabelStyle = new GUIStyle("label")
            {
                alignment = TextAnchor.MiddleCenter,
                fontSize = 13,
                normal =
                {
                    textColor = Color.white
                },
                font = _sourceSansPro_Regular
            };
        }

        public override void OnGUI()
        {
            InitStyles();

            var background = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            if (_mainBg != null) GUI.DrawTexture(background, _mainBg);

            // The flexible spaces above and below the label centre it vertically in the window.
            GUILayout.FlexibleSpace();

            EditorGUILayout.BeginVertical(GUILayout.Height(30f));
            GUILayout.Label("For security measures, please relogin again before uploading", _normalLabelStyle);
            EditorGUILayout.EndVertical();

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
        }
    }
}
