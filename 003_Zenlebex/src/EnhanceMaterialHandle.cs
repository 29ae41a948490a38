/*
 * Lets the player pick up to five characters from the bag as material for enhancing the character
 * held by CharacterEnhanceHandle. Selections are kept twice: in _materialDictionary keyed by
 * CharacterID, and in CharacterEnhanceHandle.Instance.MaterialList. Every add, remove and clear
 * here updates both. OpenEnhanceMaterialUI hooks CharacterCardOnClick into the bag, where a click
 * toggles a card in or out of the selection and refreshes the highlights. HideEnhanceMaterialUI
 * unhooks it, and runs either from the choice button or when the panel is disabled after being
 * opened.
 */
using Zenlebex.Sqs;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using System.Collections.Generic;
using UnityEngine;

public class EnhanceMaterialHandle : MonoBehaviour
{
    public UIButtonHandle CharacterChoiceButtonHandle;
    public UILabel CharacterChoiceButtonContent;

    private Dictionary<ulong, PlayerCharacter> _materialDictionary =
        new Dictionary<ulong, PlayerCharacter>();

    private GameObject _characteModel;
    private EffectController _characterEffectController;
    private EffectController _elementEffectController;
    /// <summary>
    /// True between OpenEnhanceMaterialUI and HideEnhanceMaterialUI, so OnDisable tears down the UI
    /// only if it was opened.
    /// </summary>
    private bool _isTriggerHideUI;

    private static EnhanceMaterialHandle _instance;
    public static EnhanceMaterialHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // Creates the panel without searching the scene first, then deactivates it until
                // it is opened.
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_EnhanceMaterial);
                _instance = FindObjectOfType(typeof(EnhanceMaterialHandle)) as EnhanceMaterialHandle;
                _instance.gameObject.SetActive(false);
            }
            return _instance;
        }
    }

    public Dictionary<ulong, PlayerCharacter> MaterialDictionary
    {
        get{return _materialDictionary;}
    }

    public void OpenEnhanceMaterialUI()
    {
        GameObject panel3DCharInfo = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_3DCharacterInfo);
        panel3DCharInfo.transform.localPosition = new Vector3(-225.0f, -78.5f, 0.0f);
        Simple3DCharacterInfoHandle.Instance.SetDataType(Simple3DCharacterInfoHandle.DataType.BaseData);
        Simple3DCharacterInfoHandle.Instance.ShowEmptyInfo();
        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = CharacterCardOnClick;
        
        // Shows the most recently added material, if any, in place of the empty info.
        if (CharacterEnhanceHandle.Instance.MaterialList.Count != 0)
        {
            DisplayCharInfo(CharacterEnhanceHandle.Instance.MaterialList[CharacterEnhanceHandle.Instance.MaterialList.Count - 1]);
        }

        CommonBagHandle.Instance.OpenCommonBagUI(CommonBagHandle.BagType.CharacterBag, CommonBagHandle.BagFunctionType.CharEnhance);
        // Highlights the chosen materials together with the character being enhanced.
        CommonBagHandle.Instance.HighLightCharacterCard(_materialDictionary.Keys, CharacterEnhanceHandle.Instance.EnhancePlayerCharacter.CharacterID);
        _isTriggerHideUI = true;
    }

    public void HideEnhanceMaterialUI()
    {
        UIManager.Instance.HideCharacterTexture();
        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = null;
        _isTriggerHideUI = false;
    }

    public void ClearMaterial()
    {
        CharacterEnhanceHandle.Instance.MaterialList.Clear();
        _materialDictionary.Clear();
    }

    public void AddMaterialInList(PlayerCharacter playerCharacter)
    {
        // Caps the selection at five; a sixth add shows a warning instead. Dictionary.Add throws
        // on a duplicate id, which CharacterCardOnClick avoids by checking membership first.
        if (_materialDictionary.Count < 5)
        {
            _materialDictionary.Add(playerCharacter.CharacterID, playerCharacter);
            CharacterEnhanceHandle.Instance.MaterialList.Add(playerCharacter);
        }
        else
        {
            ConfirmWindowsHandle.ContentFormat contentFormat = new ConfirmWindowsHandle.ContentFormat(
                null,
                UIUtil.GetUILocalizeMsg(2114), //Max number is Five
                null,
                null,
                null,
                null,
                null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, contentFormat, null);
        }
    }

    public void RemoveMaterialFromList(ulong characterID)
    {
        PlayerCharacter playerCharacter;
        // An id that is not in the selection is ignored.
        if (_materialDictionary.TryGetValue(characterID, out playerCharacter))
        {
            CharacterEnhanceHandle.Instance.MaterialList.Remove(playerCharacter);
            _materialDictionary.Remove(characterID);
        }
        else
        {
            //Remove Error
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(CharacterChoiceButtonHandle.gameObject).onClick += CharacterChoiceButtonOnClick;
    }

    void OnDisable()
    {
        if (_isTriggerHideUI)
        {
            HideEnhanceMaterialUI();
        }
    }

    void OnDestroy()
    {
        UIEventListener.Get(CharacterChoiceButtonHandle.gameObject).onClick -= CharacterChoiceButtonOnClick;
    }

    void Update()
    {

    }

    private void CharacterCardOnClick(ulong charID)
    {
        // A card id of 0 is ignored.
        if (charID == 0)
        {
            return;
        }

        PlayerCharacter playerCharacter;
        if (!_materialDictionary.TryGetValue(charID, out playerCharacter))
        {
            // Displays the clicked character before trying to add it. At the five-material cap the
            // shown info still changes even though the add is refused.
            SetCharacterInformation(GameNetwork.LocalPlayer.GetCharacter(charID));
        }
        else
        {
            RemoveMaterialFromList(playerCharacter.CharacterID);
        }

        CommonBagHandle.Instance.HighLightCharacterCard(_materialDictionary.Keys,
            CharacterEnhanceHandle.Instance.EnhancePlayerCharacter.CharacterID);

    }

    private void CharacterChoiceButtonOnClick(GameObject gameObject)
    {
        HideEnhanceMaterialUI();
        // Returns to the UI recorded in UIManager.LastUI.
        UIManager.Instance.OpenUI(UIManager.Instance.LastUI,true);
    }

    private void ErrorMsgCallBack()
    {

    }

    private void SetCharacterInformation(PlayerCharacter playerCharacter)
    {
        DisplayCharInfo(playerCharacter);
        AddMaterialInList(playerCharacter);
    }

    private void DisplayCharInfo(PlayerCharacter playerCharacter)
    {
        Simple3DCharacterInfoHandle.Instance.DisplayCharInfo(playerCharacter);
    }
}
