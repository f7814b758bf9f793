/*
 * Strips every character other than ASCII letters, digits and spaces from the InputField on the
 * same GameObject as the user types. The field is fetched in Awake, which Unity runs before
 * OnEnable. So the listener added in OnEnable and removed in OnDisable always has a field to
 * attach to.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.MonoBehaviours.Controllers
{
    public class InputModelNameController : MonoBehaviour
    {
        private InputField _modelInputField;
        
        private void Awake()
        {
            Initialize();
        }
        
        private void Initialize()
        {
            _modelInputField = GetComponent<InputField>();
        }
       
        private void OnEnable()
        {
            SubscribeOnEvents();
        }
        
        private void OnDisable()
        {
            UnsubscribeFromEvent();
        }
        
        private void SubscribeOnEvents()
        {
            _modelInputField.onValueChanged.AddListener(OnModelInputFieldValueChange);
        }
        
        private void UnsubscribeFromEvent()
        {
            _modelInputField.onValueChanged.RemoveListener(OnModelInputFieldValueChange);
        }
        
        private void OnModelInputFieldValueChange(string value)
        {
            if (!IsValidName(value))
            {
                // Setting text fires onValueChanged again, but the cleaned text passes
                // IsValidName, so the second call stops there; "ab-c!" becomes "abc".
                _modelInputField.text = Regex.Replace(value, "[^a-zA-Z0-9 ]", "");
            }
        }
        
        private bool IsValidName(string value)
        {
            return Regex.IsMatch(value, "^[a-zA-Z0-9 ]*$");
        }
    }
}
