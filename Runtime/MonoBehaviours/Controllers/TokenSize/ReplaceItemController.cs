using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO.BundleObject.Additional;
using RaldaVio.SDK.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.MonoBehaviours.Controllers.TokenSize
{
    /// <summary>
    /// Replace an uploaded world instead of adding one: a toggle, and a dropdown of the user's uploaded worlds
    /// of the chosen token (blockchain and size). The chosen world's id is raised by OnReplaceItemSelected (0 = none).
    /// </summary>
    public class ReplaceItemController : MonoBehaviour
    {
        [SerializeField] private Toggle _replaceToggle;
        [SerializeField] private Dropdown _replaceItemDropdown;

        private List<UploadedWorld> _worlds = new List<UploadedWorld>();
        private int _worldsRequest;

        public event Action<bool> OnReplaceStateChanged;
        public event Action<int> OnReplaceItemSelected;

        /// <summary>One row of the uploaded worlds list (GetBundleInfoListByContentType).</summary>
        private class UploadedWorld
        {
            public int id;
            public string name;
            public string data;
        }

        #region UNITY MONOBEHAVIOUR

        private void OnEnable()
        {
            _replaceToggle.onValueChanged.AddListener(OnReplaceToggleValueChanged);
            _replaceItemDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        private void OnDisable()
        {
            _replaceToggle.onValueChanged.RemoveListener(OnReplaceToggleValueChanged);
            _replaceItemDropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }

        #endregion

        public void Enable(bool enable)
        {
            // The toggle is cleared while the object is still active, so its listener runs: the
            // list is emptied and OnReplaceStateChanged(false) is raised before hiding.
            if (!enable) _replaceToggle.isOn = false;

            gameObject.SetActive(enable);
        }

        /// <summary>
        /// Lists the user's uploaded worlds of this blockchain and size and selects the first one.
        /// </summary>
        public void Init(BlockchainType blockchainType, int worldSize)
        {
            // The list is emptied first, so the selected id is 0 until the answer arrives.
            SetWorlds(new List<UploadedWorld>());

            string url = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_BUNDLE_INFO_LIST_BY_CONTENT_TYPE + BundleObjectType.DORRANIX_WORLD;
            int request = ++_worldsRequest;   // only the latest request's answer is listed
            NetworkManager.CreateGetRequest(url, response => { if (request == _worldsRequest) GetWorldsSuccess(response, blockchainType, worldSize); }, GetWorldsError);
        }

        private void GetWorldsSuccess(string response, BlockchainType blockchainType, int worldSize)
        {
            // An answer that arrives after the toggle was turned off is dropped.
            if (!_replaceToggle.isOn) return;

            // A "null" body gives an empty list.
            List<UploadedWorld> worlds = JsonConvert.DeserializeObject<List<UploadedWorld>>(response) ?? new List<UploadedWorld>();
            SetWorlds(worlds.Where(world => IsWorldOfToken(world, blockchainType, worldSize)).ToList());
        }

        private void GetWorldsError(string errorResponse)
        {
            Debug.LogError($"Can`t get your uploaded worlds. {errorResponse}");
        }

        private static bool IsWorldOfToken(UploadedWorld world, BlockchainType blockchainType, int worldSize)
        {
            // Worlds without additional data never match.
            if (string.IsNullOrEmpty(world.data)) return false;

            WorldAdditionalData worldData = JsonConvert.DeserializeObject<WorldAdditionalData>(world.data);
            // Both the blockchain and the size must match the token chosen when the request was
            // made.
            return worldData != null && worldData.BlockchainType == blockchainType && worldData.WorldSize == worldSize;
        }

        private void SetWorlds(List<UploadedWorld> worlds)
        {
            _worlds = worlds;

            _replaceItemDropdown.ClearOptions();
            _replaceItemDropdown.AddOptions(_worlds.Select(world => world.name).ToList());
            _replaceItemDropdown.RefreshShownValue();

            // Applies the first entry directly. With an empty list this raises 0.
            OnDropdownValueChanged(0);
        }

        private void OnReplaceToggleValueChanged(bool isOn)
        {
            if (!isOn) SetWorlds(new List<UploadedWorld>());

            OnReplaceStateChanged?.Invoke(isOn);
        }

        private void OnDropdownValueChanged(int index)
        {
            // Any index past the list, including index 0 of an empty list, means there is no world
            // to replace (0).
            OnReplaceItemSelected?.Invoke(index < _worlds.Count ? _worlds[index].id : 0);
        }
    }
}
