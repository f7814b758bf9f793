/*
 * Loads the server's validation rules for one bundle config and turns them into messages that an
 * editor window lists and filters. The constructor requests the rules only when a config is given
 * and the user is logged in. When the rules arrive they are kept and the config is validated at
 * once. CanBuild re-runs validation on each call, which also clears the selected message. The
 * message groups shown form a bit mask that is toggled per type.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO.Validation;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation.Message;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Controllers
{
    /// <summary>
    /// Validates one bundle config against the server rules and keeps its messages for the Build & Upload window
    /// </summary>
    public class ValidationController
    {
        #region Vars

        private readonly BundleObjectConfig _config;
        private RulesObject _rules;
        private bool _isValid;
        private readonly List<ValidationMessage> _messages = new List<ValidationMessage>();
        private ValidationMessage _selectedMessage;

        #endregion

        #region Getters

        /// <summary>
        /// True once the rules have arrived. Validate dereferences _rules, so it runs only after
        /// this is set.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Bit flags of the message types shown; all three types start visible.
        /// </summary>
        public ValidationMessageType SelectedMessages { get; private set; } =
            ValidationMessageType.ERROR | ValidationMessageType.EXCEPTION | ValidationMessageType.INFO;

        /// <summary>
        /// A selected message hidden by the filter counts as no selection.
        /// </summary>
        public bool IsSelectedMsg => _selectedMessage != null && IsShown(_selectedMessage.MsgType);

        public ValidationMessage GetSelectedMessage => _selectedMessage;

        #endregion

        public ValidationController(BundleObjectConfig config)
        {
            _config = config;
            // IsLoggedIn can clear an expired session and open the relogin window. In that case no
            // rules are requested and IsLoaded stays false.
            if (_config == null || !LoginController.IsLoggedIn) return;

            NetworkManager.GetRules(RulesLoaded, RulesFailed);
        }

        #region Validation

        private void RulesLoaded(string json)
        {
            if (_config == null) return;

            _rules = JsonConvert.DeserializeObject<RulesObject>(json);
            IsLoaded = true;
            Validate();
        }

        private void RulesFailed(string error)
        {
            Debug.LogError("Can't load the validation rules: " + error);
        }

        private void Validate()
        {
            _messages.Clear();
            _selectedMessage = null;

            _isValid = _config.Validate(_rules);
            _messages.AddRange(_config.CheckRules(_rules.GetRulesByBundleType(_config.BundleType)));
        }

        /// <summary>
        /// No blocking error: the config's Validate passes and no rule gives an ERROR.
        /// Until the rules have come nothing is known to block; the build asks again.
        /// </summary>
        public bool CanBuild()
        {
            if (_config == null) return false;
            if (!IsLoaded) return true;

            Validate();
            // Both the config's own check and the rule messages must pass. EXCEPTION and INFO
            // messages never block the build.
            return _isValid && GetCountMessageByType(ValidationMessageType.ERROR) == 0;
        }

        #endregion

        #region Messages

        public int GetCountMessageByType(ValidationMessageType type)
        {
            return _messages.Count(x => x.MsgType == type);
        }

        public void SelectMsgGroup(ValidationMessageType type)
        {
            // XOR toggles one group. For example, with all three groups shown, toggling INFO
            // leaves ERROR | EXCEPTION.
            SelectedMessages ^= type;
        }

        private bool IsShown(ValidationMessageType type)
        {
            // A zero type is never shown. A type carrying several flags is shown only when all of
            // them are selected.
            return type != 0 && (SelectedMessages & type) == type;
        }

        public void ShowMessages()
        {
            var style = new GUIStyle("label");
            style.normal.textColor = Color.white;
            style.wordWrap = true;

            var selectedStyle = new GUIStyle(style);
            selectedStyle.fontStyle = FontStyle.Bold;

            foreach (var message in _messages.ToList())
            {
                if (!IsShown(message.MsgType)) continue;

                EditorGUILayout.BeginHorizontal();
                var icon = GetMessageIconByType(message.MsgType);
                if (icon != null)
                    GUILayout.Label(icon, GUILayout.Width(16), GUILayout.Height(16));

                if (GUILayout.Button(message.Title, message == _selectedMessage ? selectedStyle : style))
                    _selectedMessage = message == _selectedMessage ? null : message;

                EditorGUILayout.EndHorizontal();
            }
        }

        public Texture2D GetMessageIconByType(ValidationMessageType type)
        {
            // Loads a built-in editor icon on each call. Any other type gives null, and
            // ShowMessages then draws no icon.
            switch (type)
            {
                case ValidationMessageType.ERROR: return EditorGUIUtility.Load("Error@2x.png") as Texture2D;
                case ValidationMessageType.EXCEPTION: return EditorGUIUtility.Load("Warning@2x.png") as Texture2D;
                case ValidationMessageType.INFO: return EditorGUIUtility.Load("Accepted@2x.png") as Texture2D;
            }

            return null;
        }

        #endregion
    }
}
