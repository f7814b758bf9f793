/*
 * Runs an in-play-mode form for uploading a built asset bundle. For world bundles, Start fetches
 * the wallet's owned tokens from the OpenSea assets API and then a world list from the import
 * server, in that order. It gathers both into _worldAssets and then initialises the blockchain
 * selector. Picking a blockchain fills the token-size selector, and picking a size enables the
 * replace selector. The upload button validates the form and asks the preview camera for a
 * preview. The camera's OnPreviewMaking callback validates again, fills the DTO stored in
 * PlayerPrefs and passes it to UploadBundleController. UploadProgressView shows progress as an
 * image fill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject.Additional;
using RaldaVio.SDK.DTO.OpenSea;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.MonoBehaviours.Controllers.PreviewCamera;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;


namespace RaldaVio.SDK.MonoBehaviours.Controllers {
    /// <summary>
    /// OnEnable and OnDisable use all five buttons, PreviewCameraRef, BlockchainTypeSelector,
    /// TokenSizeUiSelector and ReplaceItemSelector without null checks, so these must be assigned,
    /// even though other methods guard some of them.
    /// </summary>
    public class UploadBundleUIController : MonoBehaviour {

       [Space(10)]
       [SerializeField] private Button _readTermsAndConditionsBtn;
       [SerializeField] private Button _uploadBtn;
       [SerializeField] private Button _makeCustomPreviewBtn;
       [SerializeField] private Button _cancelCustomPreviewBtn;
       [SerializeField] private Button _reloadBlockchainTypesBtn;

       [SerializeField] private InputField _modelNameInputField;
       [SerializeField] private InputField _modelDescriptionInputField;
       
       [SerializeField] private Toggle _termsAndConditionsToggle;
       [SerializeField] private Toggle _isPublicToggle;

       [SerializeField] private GameObject _loadOpenSeaInfo;
      
       public UploadBundleController UploadControllerRef;
       [Space(10)]
       public PreviewCameraController PreviewCameraRef;
       public MoveCameraControl MoveCameraRef;
       [Space(10)]
       public UploadResponseView UploadResponseRef;
       [Space(10)]
       public BlockchainTypeSelectControl BlockchainTypeSelector;
       public TokenSize.TokenSizeUiSelectControl TokenSizeUiSelector;
       public TokenSize.ReplaceItemController ReplaceItemSelector;
       
       private List<EtheriumWorldType> _allowedWorlds = new List<EtheriumWorldType>();
       /// <summary>
       /// GetWorldsInfoSuccess replaces this list with the OpenSea assets, and
       /// GetSolanaWorldsInfoSuccess then appends to it. BlockchainTypeIsChanged drops repeated
       /// world types, so an entry that appears in both sources is offered only once.
       /// </summary>
       private List<WorldAsset> _worldAssets = new List<WorldAsset>();
       
       private EventSystem _system;

       /// <summary>
       /// Set by ReplaceItemSelector events. While it is true, IsValid rejects the form until
       /// _replacedItemId is non-zero.
       /// </summary>
       private bool _isReplacedStateActive;
       /// <summary>
       /// Zero means no item was chosen. PreviewMaking writes this value into the DTO Id for every
       /// world upload, whatever the replace state.
       /// </summary>
       private int _replacedItemId;
       

       #region GETTERS

       /// <summary>
       /// Read from PlayerPrefs on every access. A missing key makes GetInt return 0, which is then
       /// cast to the enum.
       /// </summary>
       public BundleObjectType BundleType => (BundleObjectType) PlayerPrefs.GetInt(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.BUNDLE_TYPE_KEY));
       public EtheriumWorldType WorldBundleSize => BuildAndUploadHelper.GetWorldBundleSize();
       public BlockchainType SelectedBlockchainType => BlockchainTypeSelector.SelectedBlockchainType;
       public BaseWorldType SelectedBaseWorldType => TokenSizeUiSelector.SelectedTokenSize;
       /// <summary>
       /// Maps the chain-neutral token size to the selected chain's own enum by member name and
       /// returns that member's integer. IsValid reports this integer in MB. If the chain has no
       /// member with that name, or the chain is not one of the three, the result is 0.
       /// </summary>
       public int SelectedWorldSize => SelectedBlockchainType switch 
       {
           BlockchainType.Ethereum when Enum.TryParse(TokenSizeUiSelector.SelectedTokenSize.ToString(), out EtheriumWorldType worldType) => (int)worldType,
           BlockchainType.Solana when Enum.TryParse(TokenSizeUiSelector.SelectedTokenSize.ToString(), out SolanaWorldType worldType) => (int)worldType,
           BlockchainType.FTX when Enum.TryParse(TokenSizeUiSelector.SelectedTokenSize.ToString(), out FTXWorldType worldType) => (int)worldType,
           _ => 0
       };

       /// <summary>
       /// Deserialises a new instance on every access, so changes made to the returned object are
       /// never written back. A missing or empty key gives a default DTO.
       /// </summary>
       public UploadedAssetBundleDTO AssetBundleDTO
       {
           get
           {
               string assetBundleDTOJson = PlayerPrefs.GetString(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.BUNDLE_DTO_KEY));

               if (string.IsNullOrEmpty(assetBundleDTOJson)) return new UploadedAssetBundleDTO();

               return JsonConvert.DeserializeObject<UploadedAssetBundleDTO>(assetBundleDTOJson);
           }
       }

       /// <summary>
       /// Hash stored alongside the built bundle. IsValid compares it with a fresh hash of the file
       /// on disk.
       /// </summary>
       public string GetAssetBundleMD5Hash => PlayerPrefs.GetString(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.ASSET_BUNDLE_MD5_HASH));

       /// <summary>
       /// Expects text in the form "x|y|z". For example, "1.5|2|-3" gives (1.5, 2, -3). An empty
       /// value, or fewer than three parts, gives Vector3.zero. float.Parse throws on a part it
       /// cannot read.
       /// </summary>
       public Vector3 PreviewWorldCameraPos
       {
           get
           {
               string previewPosAsString = PlayerPrefs.GetString(SDKPrefsKeyHelper.ToKey(SDKPrefsKey.WORLD_PREVIEW_CAM_POS));

               if (string.IsNullOrEmpty(previewPosAsString)) return Vector3.zero;

               string[] pos = previewPosAsString.Split(new char[]{'|'});

               if (pos == null || pos.Length < 3) return Vector3.zero;

               return new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), float.Parse(pos[2]));
           }
       } 

       #endregion

       #region UNITY MONOBEHAVIOUR

       /// <summary>
       /// OnEnable has already subscribed to the selector events by the time this runs, so the
       /// network chain started by SetupWorldTokens can deliver its results. MoveCameraRef.Init
       /// needs the transform to have a grandparent.
       /// </summary>
       private void Start()
       {
           _system = EventSystem.current;
           if (BundleType == BundleObjectType.DORRANIX_WORLD)
           {
               SetupWorldTokens();
           }

           if (MoveCameraRef != null)
           {
               if (BundleType == BundleObjectType.DORRANIX_WORLD) MoveCameraRef.Init(transform.parent.parent, PreviewWorldCameraPos, false);
               else MoveCameraRef.Init(transform.parent.parent, new Vector3(0, 1, -101),  true);
           }
           if (BlockchainTypeSelector != null) BlockchainTypeSelector.Enable(BundleType == BundleObjectType.DORRANIX_WORLD);
           if (TokenSizeUiSelector != null) TokenSizeUiSelector.Enable(BundleType == BundleObjectType.DORRANIX_WORLD);
       }

        /// <summary>
        /// Also run by the reload button. It shows the loading indicator and restarts the fetch
        /// chain, whose last step initialises BlockchainTypeSelector.
        /// </summary>
        private void SetupWorldTokens() 
        {
            if (_loadOpenSeaInfo != null) _loadOpenSeaInfo.SetActive(true);

            _allowedWorlds.Clear();

            GetWorldsInfo();
        }

        private void GetWorldsInfo()
        {
            // Asks for at most 50 assets held by the connected wallet under one fixed contract,
            // newest first, starting from the first page.
            string openSeaWorldURLRequest = $"{URLContainer.OPEN_SEA_API}/assets?owner={DataController.GetWallet}&asset_contract_address=0xf980759616a795b2d692a5c0a0f1bad651984bc1&order_direction=desc&offset=0&limit=50";

            NetworkManager.CreateGetRequest(openSeaWorldURLRequest, GetWorldsInfoSuccess, GetWorldsInfoError, URLContainer.OPEN_SEA_KEY_HEADER, URLContainer.OPEN_SEA_KEY);
        }

        /// <summary>
        /// A null parse result, or a missing TokenSizeUiSelector, ends the chain here. In that case
        /// the Solana request and BlockchainTypeSelector.Init never run. The pop-up uses the
        /// default flag, so pressing OK leaves play mode.
        /// </summary>
        private void GetWorldsInfoSuccess(string successResponse)
        {
            if (_loadOpenSeaInfo != null) _loadOpenSeaInfo.SetActive(false);

            AssetRootObjectDTO assetRootObjectDTO = JsonConvert.DeserializeObject<AssetRootObjectDTO>(successResponse);

            if (assetRootObjectDTO == null) 
            {
                ShowPopUp("You are not able to upload this \"World\".\nYour wallet does`t have the \"World\" item.");
                return;
            }

            if (TokenSizeUiSelector == null) return;
            _worldAssets = assetRootObjectDTO.GetWorldAssets();
            
            GetSolanaWorldsInfo();
        }

        /// <summary>
        /// A failed OpenSea request does not stop the chain. The Solana request still runs, so the
        /// selectors are built from whatever _worldAssets already holds.
        /// </summary>
        private void GetWorldsInfoError(string errorResponse)
        {
            if (_loadOpenSeaInfo != null) _loadOpenSeaInfo.SetActive(false);

            Debug.LogError($"Can`t get info about Open Sea assets. {errorResponse}");
            
            GetSolanaWorldsInfo();
        }

        /// <summary>
        /// Polls the keyboard every frame so Tab can move focus between input fields.
        /// </summary>
        private void Update()
        {
            NavigateToNextInputField();
        }
        
        private void OnEnable()
        {
            SubscribeOnEvents();

            // Reset on every enable, so users cannot change this toggle. PreviewMaking still
            // copies its isOn value into the DTO.
            _isPublicToggle.interactable = false;
        }
        
        private void OnDisable()
        {
            UnsubscribeFromEvent();
        }

        #endregion

        /// <summary>
        /// Each listener added here has a matching removal in UnsubscribeFromEvent. Adding one
        /// without the other would make its handler run more than once after the object is
        /// re-enabled.
        /// </summary>
        private void SubscribeOnEvents()
        {
            _readTermsAndConditionsBtn.onClick.AddListener(OnReadTermsAndConditionsBtnClick);
            _uploadBtn.onClick.AddListener(OnUploadBtnClick);
            _makeCustomPreviewBtn.onClick.AddListener(OnMakeCustomPreviewBtnClick);
            _cancelCustomPreviewBtn.onClick.AddListener(OnCancelCustomPreviewBtnClick);
            _reloadBlockchainTypesBtn.onClick.AddListener(OnReloadWorldBlockchainsBtnClick);

            PreviewCameraRef.OnPreviewMaking += PreviewMaking;
            PreviewCameraRef.OnSwitchCustomPreviewMode += ChangePreviewModeButtonsState;

            BlockchainTypeSelector.OnSelect += BlockchainTypeIsChanged;
            TokenSizeUiSelector.OnSelect += TokenSizeIsChanged;
            ReplaceItemSelector.OnReplaceStateChanged += ReplacedStateIsChanged;
            ReplaceItemSelector.OnReplaceItemSelected += OnReplaceItemChanged;
        }

        private void UnsubscribeFromEvent()
        {
            _readTermsAndConditionsBtn.onClick.RemoveListener(OnReadTermsAndConditionsBtnClick);
            _uploadBtn.onClick.RemoveListener(OnUploadBtnClick);
            _makeCustomPreviewBtn.onClick.RemoveListener(OnMakeCustomPreviewBtnClick);
            _cancelCustomPreviewBtn.onClick.RemoveListener(OnCancelCustomPreviewBtnClick);
            _reloadBlockchainTypesBtn.onClick.RemoveListener(OnReloadWorldBlockchainsBtnClick);

            PreviewCameraRef.OnPreviewMaking -= PreviewMaking;
            PreviewCameraRef.OnSwitchCustomPreviewMode -= ChangePreviewModeButtonsState;

            BlockchainTypeSelector.OnSelect -= BlockchainTypeIsChanged;
            TokenSizeUiSelector.OnSelect -= TokenSizeIsChanged;
            ReplaceItemSelector.OnReplaceStateChanged -= ReplacedStateIsChanged;
            ReplaceItemSelector.OnReplaceItemSelected -= OnReplaceItemChanged;
        }

        /// <summary>
        /// Exactly one of the two preview buttons is visible at a time.
        /// </summary>
        private void ChangePreviewModeButtonsState(bool customPreviewIsSelected)
        {
            _makeCustomPreviewBtn.gameObject.SetActive(!customPreviewIsSelected);
            _cancelCustomPreviewBtn.gameObject.SetActive(customPreviewIsSelected);
        }

        /// <summary>
        /// isExitFromPlayMode defaults to true, so UploadResponseView.OkBtn ends play mode for any
        /// pop-up that does not pass false. Problems the user can correct in the form pass false.
        /// </summary>
        public void ShowPopUp(string message, bool isExitFromPlayMode = true)
        {
            if (UploadResponseRef == null) return;
            
            UploadResponseRef.SetResponse(message);
            UploadResponseRef.Enable(true, isExitFromPlayMode);
        }
        
        private void OnReadTermsAndConditionsBtnClick ()
        {
        }

        private void OnReloadWorldBlockchainsBtnClick()
        {
            SetupWorldTokens();
        }

        /// <summary>
        /// This does not upload directly. It starts the preview, and the upload happens in
        /// PreviewMaking once PreviewCameraRef raises OnPreviewMaking.
        /// </summary>
        private void OnUploadBtnClick()
        {
            if (!IsValid()) return;
            if (PreviewCameraRef == null) return;
            
            PreviewCameraRef.MakePreview(BundleType, PreviewWorldCameraPos, SelectedBlockchainType, SelectedBaseWorldType);
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing a pop-up and returning
        /// false. The order is: name, terms, file present, file hash unchanged, and then, for world
        /// bundles only, the size cap, connected wallet, a selected token, a chosen replace item
        /// and the token size.
        /// </summary>
        private bool IsValid()
        {
            if (string.IsNullOrEmpty(_modelNameInputField.text))
            {
                ShowPopUp("Please, enter the name of your bundle first.", false);
                return false;
            }

            if (!_termsAndConditionsToggle.isOn)
            {
                ShowPopUp("Please, agree with Terms and Conditions.", false);
                return false;
            }

            if (!BuildAndUploadHelper.IsExistBundleFile())
            {
                Debug.Log($"Bundle is not able to be uploaded. Bundle file not found in the path [{BuildAndUploadHelper.PathToBundle}]");
                ShowPopUp($"Bundle is not able to be uploaded.\nBundle file not found in the path [{BuildAndUploadHelper.PathToBundle}]", true);
                return false;
            }

            string fileHash = MD5Helper.GetFileHash(BuildAndUploadHelper.PathToBundle);
            // The comparison is exact and case-sensitive. Any rebuild or edit of the file after
            // the hash was stored blocks the upload and, on OK, leaves play mode.
            if (!fileHash.Equals(GetAssetBundleMD5Hash))
            {
                Debug.Log("Bundle is not able to be uploaded. You replaced or changed the original file.");
                ShowPopUp("Bundle is not able to be uploaded.\nYou replaced or changed the original file.", true);
                return false;
            }

            if (BundleType == BundleObjectType.DORRANIX_WORLD)
            {
                long bundleFileSize = BuildAndUploadHelper.GetBundleFileInfo().Length;
                long maximumBundleSize = new SizeConverterValue(WorldSizeTypeHelper.WORLD_BUNDLE_MAX_SIZE).Length; // max file size 750 MB
                // Uses SelectedWorldSize, so a token name that the selected chain's enum does not
                // know is converted from 0.
                long endUserSelectedBundleSize = new SizeConverterValue(SelectedWorldSize).Length;
                
                if (bundleFileSize > maximumBundleSize)
                {
                    ShowPopUp("You are not able to upload this \"World\".\nBecause the size of your \"World\" is too large.");
                    return false;
                }

                string usersWalletAddress = DataController.GetWallet;
                if (string.IsNullOrEmpty(usersWalletAddress))
                {
                    ShowPopUp("You are not able to upload Asset Bundle of this type.\nBecause your wallet is not connected to your RaldaVio account.");
                    return false;
                }

                // NONE means the token-size selector had no world type to offer for the chosen
                // chain.
                if (SelectedBaseWorldType == BaseWorldType.NONE)
                {
                    //User don`t have selected world 
                    ShowPopUp("You are not able to upload this \"World\".\nYour wallet does`t have the \"World\" item.", false);
                    return false;
                }

                if (_isReplacedStateActive && _replacedItemId.Equals(0))
                {
                    //User don`t have selected item for replace
                    ShowPopUp("You don't have available items for replace.", false);
                    return false;
                }
                
                // The file info is read a second time only to format the size for the message.
                // SizeConverter may give null, and then the size prints as empty.
                if (endUserSelectedBundleSize < bundleFileSize)
                {
                    FileInfo bundleFileInfo = BuildAndUploadHelper.GetBundleFileInfo();
                    string bundleSize = bundleFileInfo == null ? null : SizeConverter.GetSize(bundleFileInfo)?.ToString();
                    ShowPopUp($"You are trying to upload the bundle with bigger size ({bundleSize}) then your token allows ({SelectedWorldSize} MB).", false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates again because the form can change while the preview is being made. For world
        /// bundles the size, a fixed 0 and the chain go into WorldAdditionalData. The preview data
        /// is read from PreviewCameraRef when the upload starts.
        /// </summary>
        private void PreviewMaking()
        {
            if (!IsValid()) return;

            UploadedAssetBundleDTO assetBundleDTO = AssetBundleDTO;

            if (BundleType == BundleObjectType.DORRANIX_WORLD)
            {
                assetBundleDTO.Id = _replacedItemId;

                WorldAdditionalData worldAdditionalData = new WorldAdditionalData(SelectedWorldSize, 0, SelectedBlockchainType);
                assetBundleDTO.UpdateData(worldAdditionalData);
            }

            assetBundleDTO.Name = _modelNameInputField.text;
            assetBundleDTO.Description = _modelDescriptionInputField.text;
            assetBundleDTO.IsPublic = _isPublicToggle.isOn;
            assetBundleDTO.Author = DataController.GetAuthor; // Set User Name

            if (UploadControllerRef != null) UploadControllerRef.UploadBundle(assetBundleDTO, BuildAndUploadHelper.PathToBundle, PreviewCameraRef.PreviewData, PreviewCameraRef.Preview360Data);
        }
        #region SOLANA TOKENS

        private void GetSolanaWorldsInfo()
        {
            string solWorldURLRequest = URLContainer.BASE_IMPORT_ADDRESS + URLContainer.GET_SOLANA_WORLDS;

            // This request is sent without the OpenSea key header.
            NetworkManager.CreateGetRequest(solWorldURLRequest, GetSolanaWorldsInfoSuccess, GetSolanaWorldsInfoError, null, null);
        }

        /// <summary>
        /// Expects a JSON object whose keys are BlockchainType names and whose values are lists of
        /// world-type strings. Each pair becomes one WorldAsset, so a key with three strings adds
        /// three entries.
        /// </summary>
        private void GetSolanaWorldsInfoSuccess(string successResponse)
        {
            var data = JsonConvert.DeserializeObject<Dictionary<BlockchainType, List<string>>>(successResponse);
            foreach (var pair in data)
            {
                var blockchainType = pair.Key;
                
                foreach (var worldType in pair.Value)
                {
                    var item = new WorldAsset(blockchainType, worldType);
                    _worldAssets.Add(item);
                }
            }
            // Runs only after both requests have finished, on this path or the error path, so the
            // selector sees the combined list.
            BlockchainTypeSelector.Init();
        }

        private void GetSolanaWorldsInfoError(string errorResponse)
        {
            BlockchainTypeSelector.Init();
        }
        #endregion
        
        #region Tokens Select Listeners
        /// <summary>
        /// Example: for the assets (Ethereum, A), (Solana, B), (Ethereum, A), choosing Ethereum
        /// passes [A] to the token-size selector.
        /// </summary>
        private void BlockchainTypeIsChanged(BlockchainType blockchainType)
        {
            var list = new List<BaseWorldType>();
            foreach (var item in _worldAssets)
            {
                if (!item.BlockchainType.Equals(blockchainType))
                {
                    continue;
                }
                
                if (!list.Contains(item.WorldType)) list.Add(item.WorldType);
            }
            TokenSizeUiSelector.Init(list);
        }

        private void TokenSizeIsChanged(BaseWorldType baseWorldType)
        {
            if (TokenSizeUiSelector == null) return;

            // A replacement is only offered once an actual token size is selected.
            if (baseWorldType.Equals(BaseWorldType.NONE)) ReplaceItemSelector.Enable(false);
            else ReplaceItemSelector.Enable(true);
        }

        /// <summary>
        /// While replace mode is on, the chain, size and reload controls are locked. This keeps the
        /// values passed to ReplaceItemSelector.Init matching what IsValid and PreviewMaking later
        /// read.
        /// </summary>
        private void ReplacedStateIsChanged(bool isActive)
        {
            _isReplacedStateActive = isActive;

            _reloadBlockchainTypesBtn.interactable = !isActive;
            BlockchainTypeSelector.SetInteractableState(!isActive);
            TokenSizeUiSelector.SetInteractableState(!isActive);

            if (isActive) ReplaceItemSelector.Init(SelectedBlockchainType, SelectedWorldSize);
        }

        private void OnReplaceItemChanged(int replacedItemId)
        {
            _replacedItemId = replacedItemId;
        }
        

        #endregion
        private void OnMakeCustomPreviewBtnClick()
        {
            if (PreviewCameraRef == null) return;
            
            PreviewCameraRef.LoadCustomPreview();
        }
        
        private void OnCancelCustomPreviewBtnClick()
        {
            if (PreviewCameraRef == null) return;
            
            PreviewCameraRef.CancelCustomPreview();
        }

        /// <summary>
        /// Moves focus to the selectable below the current one, and only when that target has an
        /// InputField. Other targets, or no current selection, leave focus unchanged.
        /// </summary>
        private void NavigateToNextInputField()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (_system == null || _system.currentSelectedGameObject == null) return;

                var selected = _system.currentSelectedGameObject.GetComponent<Selectable>();
                if (selected == null) return;
                var next = selected.FindSelectableOnDown();
                if (next == null) return;
                var inputField = next.GetComponent<InputField>();

                if (inputField != null)
                {
                    inputField.OnPointerClick(new PointerEventData(_system)); //if it's an input field, also set the text caret
                    _system.SetSelectedGameObject(next.gameObject, new BaseEventData(_system));
                    
                }
            }
        }
    }

    /// <summary>
    /// Shows upload progress as an Image fill, which Unity clamps to the 0–1 range. Both Show and
    /// Hide reset the fill to 0, so a new upload starts empty.
    /// </summary>
    public class UploadProgressView : MonoBehaviour 
    {
        public Image ProgressView;
        
        public void Show()
        {
            gameObject.SetActive(true);
            SetValue(0);            
        }
        
        public void Hide()
        {
            gameObject.SetActive(false);
            SetValue(0);
        }

        public void SetValue(float value)
        {
            if (ProgressView == null) return;
            
            ProgressView.fillAmount = value;
        }
    }
}
