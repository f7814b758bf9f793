/*
 * Fills a uGUI dropdown with every BlockchainType value and reports the one chosen. Dropdown
 * indices map to the enum list because Init builds the options from that same list, in the same
 * order. The change listener is attached only while the component is enabled, so user choices
 * raise OnSelect only then. Init raises OnSelect directly for the first value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.MonoBehaviours.Controllers
{
    /// <summary>
    /// The blockchain of the world token (a dropdown); choosing one raises OnSelect.
    /// </summary>
    public class BlockchainTypeSelectControl : MonoBehaviour
    {
        [SerializeField] private Dropdown _blockchainDropdown;

        /// <summary>
        /// All enum values in declaration order, read once per instance.
        /// </summary>
        private readonly List<BlockchainType> _blockchainTypes = Enum.GetValues(typeof(BlockchainType)).Cast<BlockchainType>().ToList();

        public event Action<BlockchainType> OnSelect;

        #region GETTERS

        public BlockchainType SelectedBlockchainType { get; private set; }

        #endregion

        #region UNITY MONOBEHAVIOUR

        private void OnEnable()
        {
            _blockchainDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        private void OnDisable()
        {
            _blockchainDropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }

        #endregion

        /// <summary>
        /// Offers the blockchains and selects the first one.
        /// </summary>
        public void Init()
        {
            _blockchainDropdown.ClearOptions();
            _blockchainDropdown.AddOptions(_blockchainTypes.Select(type => type.ToString()).ToList());
            _blockchainDropdown.RefreshShownValue();

            // Selects the first type and raises OnSelect without any change coming from the
            // dropdown.
            OnDropdownValueChanged(0);
        }

        public void Enable(bool enable)
        {
            // Deactivating the object also runs OnDisable, which removes the listener.
            gameObject.SetActive(enable);
        }

        public void SetInteractableState(bool isInteractable)
        {
            _blockchainDropdown.interactable = isInteractable;
        }

        private void OnDropdownValueChanged(int index)
        {
            // The index comes from the dropdown and matches this list only after Init has set the
            // options.
            SelectedBlockchainType = _blockchainTypes[index];

            OnSelect?.Invoke(SelectedBlockchainType);
        }
    }
}
