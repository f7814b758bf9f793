/*
 * Shows a price breakdown: a header row, one row per price parameter with its name and price, and
 * a Total row. SetupPricingData must run before the window is drawn, since DrawPriceInfo reads the
 * stored config without a null check. OnEnable calls Init, which builds the background textures
 * from colors and loads the font. OnGUI rebuilds the label styles on every call and then draws the
 * rows through DrawMessage.
 */
using System;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.Validation.Rules;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class PriceInfoWindow : Window
    {
        /// <summary>
        /// Set only through SetupPricingData; a null value here throws on the first OnGUI.
        /// </summary>
        private CalculatedPriceConfig _calculatedPriceConfig;

        private Texture2D _mainBg;
        private Texture2D _messageTitleBg;
        private Texture2D _messageBg;

        private GUIStyle _normalLabelStyle;
        private GUIStyle _valueLabelStyle;

        private Font _sourceSansPro_Regular;

        public void SetupPricingData(CalculatedPriceConfig priceConfig)
        {
            _calculatedPriceConfig = priceConfig;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            Init();
        }

        public override void Init()
        {
            // Dark page background; the orange texture below marks the header and Total rows and
            // the grey one marks parameter rows.
            _mainBg = GUIHelper.GetTextureWithColor(new Color32(18, 24, 31, 255));

            _messageTitleBg = GUIHelper.GetTextureWithColor(new Color32(239, 96, 0, 255));
            _messageBg = GUIHelper.GetTextureWithColor(new Color32(64, 69, 74, 255));

            _sourceSansPro_Regular = (Font) EditorGUIUtility.Load("Fonts/SourceSansPro-Regular.ttf");
        }

        public override void OnGUI()
        {
            InitStyles();
            DrawPriceInfo();
        }

        /// <summary>
        /// Styles are created here rather than in Init, and after it, because they reference the
        /// font that Init loads.
        /// </summary>
        public override void InitStyles()
        {
            _normalLabelStyle = new GUIStyle("label")
            {
                fontSize = 14,
                normal =
                {
                    textColor = Color.white
                },
                font = _sourceSansPro_Regular
            };

            _valueLabelStyle = new GUIStyle("label")
            {
                alignment = TextAnchor.MiddleCenter,
                fontSize = 14,
                normal =
                {
                    textColor = Color.white
                },
                font = _sourceSansPro_Regular
            };
        }

        private void DrawPriceInfo()
        {
            // The vertical group expands to fill the window, so its rect covers the whole area for
            // the page background.
            var background = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            if (_mainBg != null) GUI.DrawTexture(background, _mainBg);

            GUILayout.Space(30);

            DrawMessage("Rule", "Price", _messageTitleBg);
            GUILayout.Space(10);

            //Price rules
            foreach (var priceParam in _calculatedPriceConfig.PriceParameters)
            {
                // The parameter type is shown by its enum name in BuildingItemValidationRulesType,
                // and its price through the default ToString.
                DrawMessage(Enum.GetName(typeof(BuildingItemValidationRulesType), priceParam.ParameterType), priceParam.Price.ToString(), _messageBg);
                GUILayout.Space(10);
            }

            DrawMessage("Total", _calculatedPriceConfig.TotalPrice.ToString(), _messageTitleBg);
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Lays out one row: a 30px margin, a 150px-wide rule box, flexible space pushing a
        /// 50px-wide value box to the right edge, and another 30px margin. Each box is 30px tall,
        /// with its label centred vertically between flexible spaces.
        /// </summary>
        private void DrawMessage(string rule, string value, Texture2D backgroundTex)
        {
            EditorGUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
            GUILayout.Space(30);

            //Rule
            var backgroundRule = EditorGUILayout.BeginVertical(GUILayout.Height(30f), GUILayout.Width(150));
            // The last two arguments give no border and a 5px corner radius, so the box is drawn
            // with rounded corners.
            GUI.DrawTexture(backgroundRule, backgroundTex, ScaleMode.StretchToFill, true, 0, Color.white, 0f, 5f);

            //rule frammig
            EditorGUILayout.BeginHorizontal(GUILayout.Width(150));
            //Title
            EditorGUILayout.BeginVertical(GUILayout.Height(30f));
            GUILayout.FlexibleSpace();
            GUILayout.Label(rule, _normalLabelStyle, GUILayout.Width(150));
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndVertical();

            GUILayout.FlexibleSpace();

            //Value
            var backgroundValue = EditorGUILayout.BeginVertical(GUILayout.Height(30f), GUILayout.Width(50));
            GUI.DrawTexture(backgroundValue, backgroundTex, ScaleMode.StretchToFill, true, 0, Color.white, 0f, 5f);

            //value framing
            EditorGUILayout.BeginHorizontal(GUILayout.Width(50));
            //Title
            EditorGUILayout.BeginVertical(GUILayout.Height(30f));
            GUILayout.FlexibleSpace();
            // The value box is only 50px wide, so long price strings are clipped or wrapped by the
            // label style.
            GUILayout.Label(value, _valueLabelStyle, GUILayout.Width(50));
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndVertical();

            GUILayout.Space(30);

            EditorGUILayout.EndHorizontal();
        }
    }
}
