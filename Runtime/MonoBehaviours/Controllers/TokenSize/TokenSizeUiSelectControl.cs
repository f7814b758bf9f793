using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.BundleObject;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.MonoBehaviours.Controllers.TokenSize
{
    /// <summary>
    /// The size of the world token (a dropdown of the sizes the user owns on the chosen blockchain, NONE when none);
    /// choosing one raises OnSelect.
    /// </summary>
    public class TokenSizeUiSelectControl : MonoBehaviour
    {
        [SerializeField] private Dropdown _tokenSizeDropdown;

        private List<BaseWorldType> _tokenSizes = new List<BaseWorldType>();

        public event Action<BaseWorldType> OnSelect;

        #region GETTERS

        public BaseWorldType SelectedTokenSize { get; private set; }

        #endregion

        #region UNITY MONOBEHAVIOUR

        private void OnEnable()
        {
            _tokenSizeDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        private void OnDisable()
        {
            _tokenSizeDropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }

        #endregion

        /// <summary>
        /// Offers the given sizes (smallest first) and selects the first one.
        /// </summary>
        public void Init(List<BaseWorldType> tokenSizes)
        {
            // Drops duplicates and sorts the sizes by enum value. tokenSizes must not be null.
            _tokenSizes = tokenSizes.Distinct().OrderBy(size => size).ToList();
            // With no sizes the only entry is NONE, so index 0 stays valid and listeners see that
            // no token is owned.
            if (_tokenSizes.Count == 0) _tokenSizes.Add(BaseWorldType.NONE);

            _tokenSizeDropdown.ClearOptions();
            _tokenSizeDropdown.AddOptions(_tokenSizes.Select(size => size.ToString()).ToList());
            _tokenSizeDropdown.RefreshShownValue();

            // Filling the options raises no change event, so the first entry is applied here to
            // set SelectedTokenSize and raise OnSelect.
            OnDropdownValueChanged(0);
        }

        public void Enable(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void SetInteractableState(bool isInteractable)
        {
            _tokenSizeDropdown.interactable = isInteractable;
        }

        private void OnDropdownValueChanged(int index)
        {
            SelectedTokenSize = _tokenSizes[index];

            OnSelect?.Invoke(SelectedTokenSize);
        }
    }
}
