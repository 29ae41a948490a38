/*
 * Drives the character enhancement screen: the player picks a main character from the shared bag
 * and up to the number of material slots as materials, and the screen previews the resulting
 * enhance level, experience bar and gold cost. DisplayMaterialCard is the central refresh: it
 * totals material experience and cost, then feeds them to SetEnhanceCharacter and
 * SetEnhanceExperience, which read UpgradeAttributeData rows keyed by star count and enhance
 * level. Starting an enhancement runs CheckSatisfyEnhanceCondition, a confirm window, then
 * Server.Agent.ReqUpgradeChar. The server reply arrives in EnhanceStatusCallBack through the
 * handler set in Start, which plays the upgrade cutscenes and either shows the success screen or
 * reopens the screen to continue enhancing. Callbacks on the bag and info panel are wired on open
 * and enable, and cleared on hide and disable.
 */
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class CharacterEnhanceHandle : MonoBehaviour
{
    public UISprite PanelFunctionTitle;
    public UITweener MainInfo;
    public CharacterIncreaseInfoHandle CharacterIncreseInfo;
    public GameObject EnhanceMaterialArea;
    /// <summary>
    /// Material card slots, used index for index with PlaceCharacterCard; DisplayMaterialCard fills
    /// the first MaterialList.Count slots and shows the placeholder for the rest, so MaterialList
    /// must never hold more entries than this array and PlaceCharacterCard must be at least as
    /// long.
    /// </summary>
    public IconCardHandle[] MaterialCharacters = new IconCardHandle[5];
    /// <summary>
    /// Empty-slot placeholders; clicking any of them opens the material picker through
    /// PlaceCharacterCardOnClick.
    /// </summary>
    public GameObject[] PlaceCharacterCard = new GameObject[5];
    public UILabel EnhanceMaterialAreaTitle;
    public UILabel EnhanceExperienceTitle;
    public UILabel EnhanceExperienceComment;
    public UIProgressBarHandle EnhanceExperience;
    public UITweener MagicCirclepRotation;
    public TweenScale MagicCircleScale;
    public TweenAlpha MagicCircleAlpha;
    public GameObject RealExpGroup;
    public ExpCutsceneHandle CutsceneExp;

    /// <summary>
    /// The character being enhanced; SetEnhanceCharacter is the only writer, and the preview and
    /// cost methods dereference it, so it must be set before DisplayMaterialCard or
    /// SetEnhanceExperience run.
    /// </summary>
    private PlayerCharacter _enhancePlayerCharacter;
    public PlayerCharacter EnhancePlayerCharacter
    {
        get { return _enhancePlayerCharacter; }
        private set
        {
            this._enhancePlayerCharacter = value;
        }
    }

    /// <summary>
    /// True between opening the screen and hiding it, so OnDisable clears the callbacks only when
    /// they were actually wired.
    /// </summary>
    private bool _isTriggerHideUI = false;
    /// <summary>
    /// Cost of the current material selection, cached by DisplayMaterialCard for the gold check and
    /// the confirm window.
    /// </summary>
    private ulong _totalCost = 0;
    /// <summary>
    /// Experience span of the level being worked toward, and the progress inside it, both computed
    /// by SetEnhanceExperience for the bar.
    /// </summary>
    private ulong _nextLevelExperience = 0;
    private ulong _nowLevelExperience = 0;
    private ulong _necessaryExperience = 0;
    /// <summary>
    /// Set by SetEnhanceCharacter when the preview level is above the current level;
    /// EnhanceStatusCallBack reads it to choose between the success screen and continuing.
    /// </summary>
    private bool _isEnhanceLevelChange = false;
    /// <summary>
    /// Requirement flags are only ever set to true by SetEnhanceCharacter, so InitLabelContent and
    /// EnhanceCharacterDecided reset them to false before a new character is evaluated.
    /// </summary>
    private bool _isEnoughVIP = false;
    private bool _isEnoughLV = false;
    /// <summary>
    /// Character level and VIP level taken from the current level's upgrade row, used in the
    /// warning text when a requirement is not met.
    /// </summary>
    private int _needLV = 0;
    private int _needVIPLV = 0;

    private static CharacterEnhanceHandle _instance = null;
    /// <summary>
    /// Lazy singleton: on first access with no instance, asks UIManager to build the panel and then
    /// looks the component up in the scene; Awake also assigns it once the panel object wakes.
    /// </summary>
    public static CharacterEnhanceHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_CharacterEnhance);
                _instance = FindObjectOfType(typeof(CharacterEnhanceHandle)) as CharacterEnhanceHandle;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Materials chosen for the enhancement; this class only reads the list (to draw cards, total
    /// experience and build the request), while clearing and removal go through
    /// EnhanceMaterialHandle.
    /// </summary>
    private System.Collections.Generic.List<PlayerCharacter> _materialList = new System.Collections.Generic.List<PlayerCharacter>();
    public System.Collections.Generic.List<PlayerCharacter> MaterialList 
    { 
        get { return _materialList; } 
    }

    #region 初始化 
    /// <summary>
    /// 打開角色強化UI
    /// </summary>
    /// <param name="playerCharacter">Player character.</param>
    public void OpenCharacterEnhanceUI(PlayerCharacter playerCharacter)
    {
        // Titles and cached numbers are reset before any character data is computed, so stale cost
        // or requirement values from the previous character cannot leak in.
        InitLabelContent();
        EnhanceMaterialHandle.Instance.ClearMaterial();

        //設定強化角色
        if(playerCharacter.EnhanceLevel == UpgradeAttributeData.EnhanceLv((int)playerCharacter.Stars, UpgradeAttributeData.MaxEnhanceExp((int)playerCharacter.Stars)))
        {        
            ConfirmWindowsHandle.ContentFormat contentFormat_1 = new ConfirmWindowsHandle.ContentFormat(null, 
                                                                                                        UIUtil.GetUILocalizeMsg(2109), 
                                                                                                        null, 
                                                                                                        null, 
                                                                                                        null, 
                                                                                                        null, 
                                                                                                        null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, 
                                                               contentFormat_1,
                                                               EnhanceSuccessConfirmCallBack);
        }
        // Preview is first drawn with no materials (delta 0, zero extra experience) so the
        // cutscene start percentage captures the bar before materials are added.
        SetEnhanceCharacter(playerCharacter, 0);
        SetEnhanceExperience(0);
        CutsceneExp.SetStar(playerCharacter.Stars);
        CutsceneExp.SetStartPercentage(EnhanceExperience.Value);
        // DisplayMaterialCard calls SetEnhanceCharacter, which hides the common bag, so the bag is
        // opened only after these calls to leave it visible.
        DisplayMaterialCard();        

        CharacterIncreseInfo.BeforeCharCardOnClickCallBack = BeforeCharCardOnClick;
        CharacterIncreseInfo.StartIncreaseButtonOnClickCallBack = StartEnhanceButtonOnClick;        

        CommonBagHandle.Instance.OpenCommonBagUI(CommonBagHandle.BagType.CharacterBag, CommonBagHandle.BagFunctionType.CharEnhance);
        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = EnhanceCharacterDecided;
        MainInfo.PlayForward();
        _isEnhanceLevelChange = false;
        _isTriggerHideUI = true;
    }

    /// <summary>
    /// 關閉角色強化UI
    /// </summary>
    public void HideCharacterEnhanceUI()
    {
        CharacterIncreseInfo.BeforeCharCardOnClickCallBack = null;
        CharacterIncreseInfo.StartIncreaseButtonOnClickCallBack = null;
        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = null;
        MainInfo.ResetToBeginning();
        _isTriggerHideUI = false;
    }

    #endregion

    #region Unity Life Cycle

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// On re-enable with a character already chosen, re-wires the callbacks that OnDisable removed
    /// and redraws the cards, without resetting the selection.
    /// </summary>
    private void OnEnable()
    {
        if(this.EnhancePlayerCharacter != null)
        {
            DisplayMaterialCard();

            CharacterIncreseInfo.BeforeCharCardOnClickCallBack = BeforeCharCardOnClick;
            CharacterIncreseInfo.StartIncreaseButtonOnClickCallBack = StartEnhanceButtonOnClick;

            CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = EnhanceCharacterDecided;
            MainInfo.PlayForward();
            _isTriggerHideUI = true;
        }        
    }

    /// <summary>
    /// Click listeners are added once here and removed in OnDestroy, so each card keeps exactly one
    /// handler across enable and disable cycles.
    /// </summary>
    private void Start()
    {
        for(int i = 0; i < MaterialCharacters.Length; i++)
        {
            UIEventListener.Get(MaterialCharacters[i].OnClickCollider.gameObject).onClick += MaterialCharactersOnClick;
        }

        for(int i = 0; i < PlaceCharacterCard.Length; i++)
        {
            UIEventListener.Get(PlaceCharacterCard[i]).onClick += PlaceCharacterCardOnClick;
        }

        // 強化角色狀態接收
        Server.Agent.OnResUpgradeChar = EnhanceStatusCallBack;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Stops the magic circle tweens so they do not resume mid-animation, and the flag check keeps
    /// HideCharacterEnhanceUI from running when the screen was never opened.
    /// </summary>
    private void OnDisable()
    {
        MainInfo.ResetToBeginning();
        StopCutScene();

        if(_isTriggerHideUI)
        {
            HideCharacterEnhanceUI();
        }
        
    }

    private void OnDestroy()
    {
        for(int i = 0; i < MaterialCharacters.Length; i++)
        {
            UIEventListener.Get(MaterialCharacters[i].OnClickCollider.gameObject).onClick -= MaterialCharactersOnClick;
        }

        for(int i = 0; i < PlaceCharacterCard.Length; i++)
        {
            UIEventListener.Get(PlaceCharacterCard[i]).onClick -= PlaceCharacterCardOnClick;
        }

        Server.Agent.OnResUpgradeChar = null;
    }

    #endregion

    /// <summary>
    /// Returns to choosing a main character: hides the material area, drops the selected materials
    /// and shows the common bag in its plain bag mode.
    /// </summary>
    private void BeforeCharCardOnClick(GameObject gameObject)
    {
        EnhanceMaterialArea.gameObject.SetActive(false);
        EnhanceMaterialHandle.Instance.ClearMaterial();
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_CommonBag, true);
        CommonBagHandle.Instance.OpenCommonBagUI(CommonBagHandle.BagType.CharacterBag, CommonBagHandle.BagFunctionType.Bag);
    }


    /// <summary>
    /// Reports the click to EventCenter by hierarchy path, asks EnhanceMaterialHandle to remove the
    /// CharacterID of any slot whose OnClickCollider compares equal to the clicked object, then
    /// rebuilds cards, cost and preview.
    /// </summary>
    private void MaterialCharactersOnClick(GameObject gameObject)
    {
        EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(gameObject));

        for (int i = 0; i < this.MaterialCharacters.Length; i++)
        {
            if (gameObject == MaterialCharacters[i].OnClickCollider)
            {
                EnhanceMaterialHandle.Instance.RemoveMaterialFromList(MaterialCharacters[i].CharacterID);
            }
        }
        DisplayMaterialCard();
    }

    private void PlaceCharacterCardOnClick(GameObject gameObject)
    {
        EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(gameObject));

        // Opens the material picker panel and then initialises its contents.
        UIManager.Instance.OpenUI(UIManager.SystemUIType.EnhanceMaterial, true);
        EnhanceMaterialHandle.Instance.OpenEnhanceMaterialUI();
    }

    /// <summary>
    /// 開始強化按鈕的CallBack
    /// </summary>
    private void StartEnhanceButtonOnClick(GameObject gameObject)
    {
        // Validation shows its own warning on failure, so this method does nothing further in that
        // case.
        if(CheckSatisfyEnhanceCondition() == true)
        {            
            // The bar value now reflects the selected materials, so it becomes the end point of
            // the experience cutscene whose start was recorded when the character was chosen.
            CutsceneExp.SetEndPercentage(EnhanceExperience.Value);

            ConfirmWindowsHandle.ContentFormat contentFormat = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974), 
                                                                                                      UIUtil.GetUILocalizeMsg(2115), 
                                                                                                      null, 
                                                                                                      UIUtil.GetUILocalizeMsg(9973) + " : ", 
                                                                                                      null, 
                                                                                                      _totalCost.ToString(), 
                                                                                                      null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType, contentFormat, DecideEnhanceOrNotCallBack);
        }
    }

    /// <summary>
    /// 定案後的強化請求結果CallBack
    /// </summary>
    private void DecideEnhanceOrNotCallBack(bool isEnhance)
    {
        // Builds two arrays index for index with MaterialList: material CharacterIDs for the
        // server request and (Char, AttributeID) entries for the upgrade cutscene.
        if(isEnhance)
        {            
            CharUpgradeHandle.MaterialInfo[] a_MaterialInfos = new CharUpgradeHandle.MaterialInfo[MaterialList.Count];
            ulong[] materials = new ulong[MaterialList.Count];

            //材料訊息
            for(int i = 0; i < materials.Length; i++)
            {
                materials[i] = _materialList[i].CharacterID;
                a_MaterialInfos[i] = new CharUpgradeHandle.MaterialInfo(ItemType.Char, _materialList[i].AttributeID);
            }
            // The same AttributeID is passed twice, as the before and after character of the
            // cutscene.
            CharUpgradeHandle.Instance.SetData(EnhancePlayerCharacter.AttributeID, EnhancePlayerCharacter.AttributeID, a_MaterialInfos);
            Server.Agent.ReqUpgradeChar(EnhancePlayerCharacter.CharacterID, materials);
        }
        // The confirm window is closed whether the player accepted or declined.
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }


    /// <summary>
    /// 角色強化UI的選擇強化角色
    /// </summary>
    /// <param name="charID">Char I.</param>
    private void EnhanceCharacterDecided(ulong charID)
    {
        // An ID of 0 is ignored, leaving the current selection unchanged.
        if(charID == 0)
        {
            return;
        }
            
        // Reset first because SetEnhanceCharacter only raises these flags and never lowers them.
        this._isEnoughVIP = false;
        this._isEnoughLV = false;
        this._needLV = 0;
        this._needVIPLV = 0;
        EnhanceMaterialHandle.Instance.ClearMaterial();
        PlayerCharacter playerCharacter = GameNetwork.LocalPlayer.GetCharacter(charID);
        // Also makes the chosen character the main character of CharacterInfoHandle.
        CharacterInfoHandle.Instance.MainChar = playerCharacter;
        ChangeMainEnhanceChar(playerCharacter);
        _isEnhanceLevelChange = false;
        DisplayMaterialCard();
    }

    /// <summary>
    /// 檢查是否可以強化
    /// 1.有放需求材料
    /// 2.足夠金錢
    /// </summary>
    private bool CheckSatisfyEnhanceCondition()
    {
        if(_materialList.Count <= 0)
        {
            ConfirmWindowsHandle.ContentFormat contentFormat_1 = new ConfirmWindowsHandle.ContentFormat(null, UIUtil.GetUILocalizeMsg(2113), null, null, null, null, null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, contentFormat_1);
            return false;
        }

        // Gold shortage uses a confirm window whose accept jumps to the mall instead of a plain
        // warning.
        if(_totalCost > Server.Agent.GamePoint)
        {
            ConfirmWindowsHandle.ContentFormat contentFormat_2 = new ConfirmWindowsHandle.ContentFormat(null, 
                                                                                                        UIUtil.GetUILocalizeMsg(2103), 
                                                                                                        null, 
                                                                                                        UIUtil.GetUILocalizeMsg(9973) + " : ", 
                                                                                                        null, 
                                                                                                        this._totalCost.ToString(), 
                                                                                                        null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType, 
                                                               contentFormat_2,
                                                               JumpToMall);
            return false;
        }

        if(!_isEnoughLV)
        {
            string content="";
            content = string.Format(UIUtil.GetUILocalizeMsg(2110), this._needLV);
            ConfirmWindowsHandle.ContentFormat contentFormat_3 = new ConfirmWindowsHandle.ContentFormat(null, 
                                                                                                        content, 
                                                                                                        null, 
                                                                                                        null, 
                                                                                                        null, 
                                                                                                        null, 
                                                                                                        null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, contentFormat_3);
            return false;
        }
        
        if(!_isEnoughVIP)
        {
            string content="";
            content = string.Format(UIUtil.GetUILocalizeMsg(2111), this._needVIPLV);
            ConfirmWindowsHandle.ContentFormat contentFormat_3 = new ConfirmWindowsHandle.ContentFormat(null, content, null, null, null, null, null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, contentFormat_3);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 跳轉到拜金女
    /// </summary>
    private void JumpToMall(bool isConfirm)
    {
        if(isConfirm)
        {
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
            UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
            ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.GamePointID);
        }
        else
        {
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        }
    }

    #region 顯示資料

    /// <summary>
    /// 換主要的強化角色
    /// </summary>
    /// <param name="playerCharacter"></param>
    private void ChangeMainEnhanceChar(PlayerCharacter playerCharacter)
    {
        SetEnhanceCharacter(playerCharacter, 0);
        SetEnhanceExperience(0);
        CutsceneExp.SetStartPercentage(EnhanceExperience.Value);
    }

    /// <summary>
    /// 強化角色與材料卡片顯示
    /// </summary>
    private void DisplayMaterialCard()
    {
        int index = 0;
        ulong totalProvideExp = 0;
        ulong everyCost = 0;
        ulong totalCost = 0;

        for(index = 0; index < MaterialList.Count; index++)
        {
            MaterialCharacters[index].SetCharacterCardConstantData(MaterialList[index].CharactersAttribute);
            MaterialCharacters[index].CharacterID = MaterialList[index].CharacterID;
            MaterialCharacters[index].gameObject.SetActive(true);
            PlaceCharacterCard[index].gameObject.SetActive(false);

            UpgradeAttributeData upgradeAttributeData = null;
            // Materials whose star and enhance level have no upgrade row contribute no experience.
            if(UpgradeAttributeData.TryGetData((int)MaterialList[index].Stars, MaterialList[index].EnhanceLevel, out upgradeAttributeData))
            {
                // A material with the same AttributeID as the main character adds its PlusEXP
                // twice; for example PlusEXP 100 gives 200 for a matching material and 100
                // otherwise.
                if(MaterialList[index].AttributeID == EnhancePlayerCharacter.AttributeID)
                {
                    totalProvideExp += upgradeAttributeData.PlusEXP;
                }
                totalProvideExp += upgradeAttributeData.PlusEXP;
            }
        }

        // Cost per material depends on the main character's stars and current EnhanceExp, times
        // the material count; for example 3 materials at 500 each give 1500. _totalCost is only
        // updated when the lookup succeeds.
        if(UpgradeAttributeData.GetUpgradeSpendMoney((int)_enhancePlayerCharacter.Stars, _enhancePlayerCharacter.EnhanceExp, out everyCost))
        {
            totalCost = everyCost * (ulong)MaterialList.Count;
            _totalCost = totalCost;
        }

        // Continues from the first unused slot, hiding its card and showing its placeholder.
        for(; index < MaterialCharacters.Length; index++)
        {
            MaterialCharacters[index].gameObject.SetActive(false);
            PlaceCharacterCard[index].gameObject.SetActive(true);
        }

        //只要有材料就可以播放動畫
        if(MaterialList.Count > 0)
        {
            PlayCutScene();
        }
        else
        {
            StopCutScene();
        }

        // Passes the level gain, not the target level: for example current level 2 and a resulting
        // level of 4 gives 2.
        int afterLevel = UpgradeAttributeData.EnhanceLv((int)EnhancePlayerCharacter.Stars, EnhancePlayerCharacter.EnhanceExp + totalProvideExp);
        SetEnhanceCharacter(EnhancePlayerCharacter, afterLevel - EnhancePlayerCharacter.EnhanceLevel);
        SetEnhanceExperience(totalProvideExp);

        //消耗金額
        CharacterIncreseInfo.DisplayMoney(totalCost.ToString());
    }

    /// <summary>
    /// 初始化Label內容 
    /// </summary>
    private void InitLabelContent()
    {
        CharacterIncreseInfo.SetIncreaseTitle(UIUtil.GetUILocalizeMsg(2119));
        CharacterIncreseInfo.SetLevelTitle(UIUtil.GetUILocalizeMsg(1717));
        CharacterIncreseInfo.InitLabelContent();
        CharacterIncreseInfo.SetStartIncreaseTitle(UIUtil.GetUILocalizeMsg(2121));
        EnhanceExperienceTitle.text = UIUtil.GetUILocalizeMsg(2122) + " : " + UIUtil.GetUILocalizeMsg(2123);

        _totalCost = 0;
        _nextLevelExperience = 0;
        _nowLevelExperience = 0;
        _necessaryExperience = 0;
        _isEnoughVIP = false;
        _isEnoughLV = false;
        _needLV = 0;
        _needVIPLV = 0;
    }

    /// <summary>
    /// 顯示前後Character資料
    /// </summary>
    private void SetEnhanceCharacter(PlayerCharacter playerCharacter, int afterLevel)
    {
        this.EnhancePlayerCharacter = playerCharacter;
        CharacterIncreseInfo.SetEnhanceBeforeCharacter(playerCharacter);

        ulong tempTotalExp = 0;
        UpgradeAttributeData upgradeAttributeData = null;
        if(UpgradeAttributeData.TryGetData((int)playerCharacter.Stars, playerCharacter.EnhanceLevel, out upgradeAttributeData))
        {
            tempTotalExp = upgradeAttributeData.TotalEXP;
            // Requirements come from the row for the current enhance level, and only a passing
            // check changes the flags.
            if(upgradeAttributeData.CharLV <= playerCharacter.LV)
            {
                _isEnoughLV = true;
            }

            if(upgradeAttributeData.VIPLV <= GameNetwork.LocalPlayer.VIPLv)
            {
                _isEnoughVIP = true;
            }
            _needLV = upgradeAttributeData.CharLV;
            _needVIPLV = upgradeAttributeData.VIPLV;
        }
        
        EnhanceMaterialArea.gameObject.SetActive(true);
        // Showing the material area and hiding the bag here means every call path that sets a
        // character ends on the material view.
        CommonBagHandle.Instance.HideCommonBagUI();        

        //計算強化後
        UpgradeAttributeData upgradeAttributeData_2 = null;
        // The preview lookup fails when current level plus gain has no row, which sends control to
        // the logging branch below.
        if(UpgradeAttributeData.TryGetData((int)playerCharacter.Stars, playerCharacter.EnhanceLevel + afterLevel, out upgradeAttributeData_2))
        {           
            // Preview copy of the character that takes the target row's TotalEXP as its fifth
            // constructor argument, so its EnhanceLevel shows the level after enhancement.
            PlayerCharacter previewPlayerCharacter = new PlayerCharacter(playerCharacter.CharacterID, 
                                                                         playerCharacter.MemberID, 
                                                                         playerCharacter.AttributeID, 
                                                                         playerCharacter.TagID, 
                                                                         upgradeAttributeData_2.TotalEXP, 
                                                                         playerCharacter.Exp, 
                                                                         playerCharacter.EquipIDs);

            CharacterIncreseInfo.SetEnhanceAfterCharacter(previewPlayerCharacter, playerCharacter);            
            // Shows "LV preview / max" and colours the preview level green with NGUI colour tags
            // when the gain is positive.
            EnhanceExperienceComment.text = "LV " + (afterLevel > 0 ? "[00FF00]" +  previewPlayerCharacter.EnhanceLevel + "[-]" : previewPlayerCharacter.EnhanceLevel.ToString()) + " / " + 
                                            UpgradeAttributeData.EnhanceLv((int)playerCharacter.Stars, UpgradeAttributeData.MaxEnhanceExp((int)playerCharacter.Stars));

            // The cutscene's end level is clamped to the max enhance level for the star count.
            if(playerCharacter.EnhanceLevel + afterLevel > UpgradeAttributeData.EnhanceLv((int)playerCharacter.Stars, UpgradeAttributeData.MaxEnhanceExp((int)playerCharacter.Stars)))
            {
                CutsceneExp.SetLvData(playerCharacter.EnhanceLevel, UpgradeAttributeData.EnhanceLv((int)playerCharacter.Stars, UpgradeAttributeData.MaxEnhanceExp((int)playerCharacter.Stars)));
            }
            else
            {
                CutsceneExp.SetLvData(playerCharacter.EnhanceLevel, playerCharacter.EnhanceLevel + afterLevel);
            }

            // Compares the preview with the real level rather than trusting the gain argument.
            if(previewPlayerCharacter.EnhanceLevel > playerCharacter.EnhanceLevel)
            {
                _isEnhanceLevelChange = true;
            }
            else
            {
                _isEnhanceLevelChange = false;
            }
        }
        else
        {
            // Without a row for the target, the after side shows the unchanged character and the
            // bar is reset to no material experience.
            CommonLogger.Debug("[CharacterEnhanceHandle.SetEnhanceCharacter] can't find UpgradeAttributeData " + playerCharacter.Name + " " + playerCharacter.CharacterID);
            CharacterIncreseInfo.SetEnhanceAfterCharacter(playerCharacter, playerCharacter);
            SetEnhanceExperience(0);
        }
    }

    /// <summary>
    /// 設置強化經驗值
    /// </summary>
    private void SetEnhanceExperience(ulong materialsProvideExp)
    {
        ulong maxEnhanceExp = UpgradeAttributeData.MaxEnhanceExp((int)EnhancePlayerCharacter.Stars);
        int maxEnhanceLv = UpgradeAttributeData.EnhanceLv((int)EnhancePlayerCharacter.Stars, maxEnhanceExp);

        //強化材料的經驗值
        int afterLevel = UpgradeAttributeData.EnhanceLv((int)EnhancePlayerCharacter.Stars, EnhancePlayerCharacter.EnhanceExp + materialsProvideExp) + 1;

        if(afterLevel > maxEnhanceLv)
        {
            afterLevel = maxEnhanceLv;
        }

        //算強化後
        UpgradeAttributeData upgradeAttributeData_1 = null;
        if(UpgradeAttributeData.TryGetData((int)EnhancePlayerCharacter.Stars, afterLevel, out upgradeAttributeData_1))
        {
            PlayerCharacter previewPlayerCharacter = new PlayerCharacter(EnhancePlayerCharacter.CharacterID, 
                                                                         EnhancePlayerCharacter.MemberID, 
                                                                         EnhancePlayerCharacter.AttributeID, 
                                                                         EnhancePlayerCharacter.TagID, 
                                                                         upgradeAttributeData_1.TotalEXP, 
                                                                         EnhancePlayerCharacter.Exp, 
                                                                         EnhancePlayerCharacter.EquipIDs);
            ulong totalExpForBetweenNowAndAfter = 0;

            UpgradeAttributeData upgradeAttributeData_2 = null;
            // Cumulative threshold of the level before the target; it stays 0 when that row is
            // missing, so progress is then measured from zero.
            if(UpgradeAttributeData.TryGetData((int)EnhancePlayerCharacter.Stars, afterLevel - 1, out upgradeAttributeData_2))
            {
                totalExpForBetweenNowAndAfter = upgradeAttributeData_2.TotalEXP;
            }
                
            // TotalEXP is cumulative, so subtracting the previous threshold turns both values into
            // amounts inside the target level. If the target row is missing, the previous values
            // are kept.
            _nextLevelExperience = upgradeAttributeData_1.TotalEXP - totalExpForBetweenNowAndAfter;
            _nowLevelExperience = EnhancePlayerCharacter.EnhanceExp - totalExpForBetweenNowAndAfter + materialsProvideExp;
            _necessaryExperience = _nextLevelExperience - _nowLevelExperience;
        }

        // At the clamped max level, progress can pass the span, so the bar is pinned full and the
        // text shows span / span.
        if(_nowLevelExperience > _nextLevelExperience)
        {
            EnhanceExperience.SetRatio((float)_nextLevelExperience, (float)_nextLevelExperience);
            EnhanceExperience.SetText(string.Format("{0} / {1}", materialsProvideExp > 0 ? "[00FF00]" + _nextLevelExperience + "[-]" : _nextLevelExperience.ToString(), _nextLevelExperience));
        }
        else
        {
            EnhanceExperience.SetRatio((float)_nowLevelExperience, (float)_nextLevelExperience);
            // The progress number turns green with NGUI colour tags whenever materials add
            // experience.
            EnhanceExperience.SetText(string.Format("{0} / {1}", materialsProvideExp > 0 ? "[00FF00]" + _nowLevelExperience + "[-]" : _nowLevelExperience.ToString(), _nextLevelExperience));
        }
    }

    #endregion

    #region 播放強化相關動畫

    /// <summary>
    /// Starts the info panel's cutscene and plays the magic circle rotation, scale and alpha tweens
    /// forward; DisplayMaterialCard calls this whenever at least one material is selected.
    /// </summary>
    private void PlayCutScene()
    {
        CharacterIncreseInfo.CutSceneStrat();
        MagicCirclepRotation.PlayForward();
        MagicCircleScale.gameObject.SetActive(true);
        MagicCircleScale.PlayForward();
        MagicCircleAlpha.PlayForward();
    }

    /// <summary>
    /// Each tween is disabled and rewound so the next PlayForward starts from the beginning, and
    /// the scale object is hidden.
    /// </summary>
    private void StopCutScene()
    {
        MagicCirclepRotation.enabled = false;
        MagicCirclepRotation.ResetToBeginning();
        MagicCircleScale.gameObject.SetActive(false);
        MagicCircleScale.enabled = false;
        MagicCircleScale.ResetToBeginning();
        MagicCircleAlpha.enabled = false;
        MagicCircleAlpha.ResetToBeginning();
        CharacterIncreseInfo.CutSceneStop();
    }

    #endregion

    /// <summary>
    /// 強化狀態Callback
    /// </summary>
    /// <param name="isSuccess">是否成功</param>
    /// <param name="isPerfect">是否是大成功</param>
    private void EnhanceStatusCallBack(bool isSuccess, bool isPerfect, CharInfoData mainChar)
    {
        if(isSuccess)
        {
            ItemManager.GetEquipsFromServer(null);
            EnhanceSuccessHandle.Instance.SetBeforeCharInfo(EnhancePlayerCharacter);

            if(!isPerfect)
            {                
                CharUpgradeHandle.Instance.SetComment(UIUtil.GetUILocalizeMsg(2116));
            }
            else
            {                
                CharUpgradeHandle.Instance.SetComment(UIUtil.GetUILocalizeMsg(2117));
            }

            // The nested callbacks run in order: character reload, upgrade cutscene, then
            // experience cutscene; the real bar is hidden only while the experience cutscene
            // plays.
            CharacterManager.GetLocalPlayerCharactersFromServer(()=>
            {
                UIManager.Instance.OpenUI(UIManager.SystemUIType.UpgradeCutscene, false);
                CharUpgradeHandle.Instance.PlayCutscene(()=>
                {
                    RealExpGroup.SetActive(false);
                    CutsceneExp.gameObject.SetActive(true);
                    
                    CutsceneExp.PlayCutscene(()=>
                    {
                        RealExpGroup.SetActive(true);
                        
                        // The flag comes from the last preview, taken before the request was sent.
                        if(_isEnhanceLevelChange)
                        {
                            EnhanceSuccessHandle.Instance.SetAfterCharInfo(EnhancePlayerCharacter);
                            UIManager.Instance.OpenUI(UIManager.SystemUIType.EnhanceSuccess, false);
                            EnhanceMaterialHandle.Instance.ClearMaterial();

                            ParameterAttributeData parameterAttributeData;
                            // Parameter rows 23 and 24 pick the star count and enhance level that
                            // trigger a marquee broadcast; row 23 needs an exact star match, and
                            // row 24 accepts that star count or more and is checked only when row
                            // 23 exists and does not match.
                            if(ParameterAttributeData.TryGetParameterAttribute(23, out parameterAttributeData))
                            {
                                if(EnhancePlayerCharacter.Stars == parameterAttributeData.Parameter1 && EnhancePlayerCharacter.EnhanceLevel == parameterAttributeData.Parameter2)
                                {
                                    string[] message = new string[3] { GameNetwork.LocalPlayer.Name, EnhancePlayerCharacter.Name, EnhancePlayerCharacter.EnhanceLevel.ToString() };
                                    GameNetwork.SendMarqueeToServer(MarqueeTypes.DynamicMarquee, message);
                                }
                                else if(ParameterAttributeData.TryGetParameterAttribute(24, out parameterAttributeData))
                                {
                                    if(EnhancePlayerCharacter.Stars >= parameterAttributeData.Parameter1 && EnhancePlayerCharacter.EnhanceLevel == parameterAttributeData.Parameter2)
                                    {
                                        string[] message = new string[3] { GameNetwork.LocalPlayer.Name, EnhancePlayerCharacter.Name, EnhancePlayerCharacter.EnhanceLevel.ToString() };
                                        GameNetwork.SendMarqueeToServer(MarqueeTypes.DynamicMarquee, message);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //更新強化經驗質
                            EnhancePlayerCharacter.EnhanceExp = mainChar.EnhanceExp;
                            //繼續強化
                            OpenCharacterEnhanceUI(EnhancePlayerCharacter);
                        }
                    });
                });
            });
        }
        else
        {           
            ConfirmWindowsHandle.ContentFormat contentFormat = new ConfirmWindowsHandle.ContentFormat(null, 
                                                                                                      "歐喔 強化失敗了!! ", 
                                                                                                      null, 
                                                                                                      null, 
                                                                                                      null, 
                                                                                                      null, 
                                                                                                      null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, contentFormat, EnhanceSuccessConfirmCallBack);
        }

        // These run as soon as the reply is handled, not from inside the cutscene callbacks, so
        // the cards are redrawn and the magic circle stopped for both success and failure.
        DisplayMaterialCard();
        StopCutScene();
    }
       
    /// <summary>
    /// Ignores isConfirm and always opens team edit; it is used for the max-level warning and the
    /// failure warning.
    /// </summary>
    private void EnhanceSuccessConfirmCallBack(bool isConfirm)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
    }
}
