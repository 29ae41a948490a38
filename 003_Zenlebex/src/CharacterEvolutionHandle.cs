/*
 * Drives the character evolution panel: it shows a chosen character's stats before and after
 * evolution, the evolution materials, the level and cost requirements, and it sends the evolution
 * request to the server. Opening the panel resets the requirement flags and labels.
 * SetEvolutionCharacter then looks up the current and evolved attribute tables, and
 * SetEvolutionData fills the material slots, the cost and the level, enhance and VIP flags that
 * the start button checks later. Picking another character from the shared bag runs the same path
 * again, through a callback that is wired on open and cleared on hide. A confirmed request goes to
 * Server.Agent, and a successful reply refreshes equips, materials and characters in turn before a
 * cutscene and the success panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// 角色進化 與 開啟進化成功面板
/// </summary>
/// <remarks>
/// 面板開啟時用。MainUI -> UIManager.OpenUI -> OpenCharacterEvolutionUI。<br/>
/// 關閉時用。MainUI -> UIManager.HideUI -> HideCharacterEvolutionUI。
/// </remarks>
public class CharacterEvolutionHandle : MonoBehaviour
{
    #region 參考視窗物件
    /// <summary>
    /// Tween on the main info block; SetMaterialsItemNumber plays it forward each time a character
    /// is shown, and OnDisable rewinds it so the next opening animates again.
    /// </summary>
    public UITweener MainInfo;
    public CharacterIncreaseInfoHandle CharacterIncreseInfo;
    public GameObject EvolutionMaterialArea;
    #endregion

    #region Cache物件
    /// <summary>
    /// The three material cards are index-aligned with MaterialsItemNumber and with _materialItems,
    /// so slot i of each array describes the same material.
    /// </summary>
    public SimpleIconCardHandle[] MaterialsItemCardHandle = new SimpleIconCardHandle[3];

    public UILabel[] MaterialsItemNumber = new UILabel[3];

    public UILabel StandardLevelTitle;
    public UILabel StandardLevelValue;
    public UILabel StandardEnhanceTitle;
    public UILabel StandardEnhanceValue;
    #endregion

    #region private fields
    /// <summary>
    /// 即將被進化的角色
    /// </summary>
    private PlayerCharacter _evolutionPlayerCharacter;

    /// <summary>
    /// 進化所需材料列表
    /// </summary>
    private EvolutionStuff[] _materialItems = new EvolutionStuff[3];

    /// <summary>
    /// 判定材料是否足夠
    /// </summary>
    private bool _isMaterialEnough = true;

    /// <summary>
    /// 進化所需遊戲點數
    /// </summary>
    private ulong _totalCost;

    /// <summary>
    /// 判定玩家角色等級是否足夠
    /// </summary>
    private bool _isEnoughLV = false;

    /// <summary>
    /// 判定角色強化等級是否足夠
    /// </summary>
    private bool _isEnoughEnhanceLV = false;

    /// <summary>
    /// 判定是否有足夠的VIP等級
    /// </summary>
    private bool _isEnoughVIP = false;

    /// <summary>
    /// 進化所需角色等級
    /// </summary>
    private int _needLV;

    /// <summary>
    /// 進化所需強化等級
    /// </summary>
    private int _needEnhanceLV;

    /// <summary>
    /// 進化所需VIP等級
    /// </summary>
    private int _needVIPLV;
    #endregion

    #region property fields
    /// <summary>
    /// Only SetEvolutionCharacter assigns this, so it always refers to the character most recently
    /// shown on the panel.
    /// </summary>
    public PlayerCharacter EvolutionPlayerCharacter
    {
        get { return _evolutionPlayerCharacter; }
        private set { _evolutionPlayerCharacter = value; }
    }
    #endregion

    #region Singleton setting
    private static CharacterEvolutionHandle _instance;
    /// <summary>
    /// When no instance exists yet, the panel is created through UIManager first, and the component
    /// is then located in the scene; Awake on the new object also assigns _instance during that
    /// creation.
    /// </summary>
    public static CharacterEvolutionHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_CharacterEvolution);
                _instance = GameObject.FindObjectOfType(typeof(CharacterEvolutionHandle)) as CharacterEvolutionHandle;
            }

            return _instance;
        }
    }
    #endregion

    #region public methods
    #region UI-related methods
    /// <summary>
    ///  開啟角色進化介面時用。
    /// </summary>
    /// <param name="playerCharacter">欲進化的玩家角色</param>
    public void OpenCharacterEvolutionUI(PlayerCharacter playerCharacter)
    {
        // Labels and requirement flags are reset before the character is set, because
        // SetEvolutionData only ever turns the level, enhance and VIP flags to true and
        // SetMaterialsItemNumber only turns the material flag to false; without the reset, results
        // from the previous character would carry over.
        InitLabelContent();
        SetEvolutionCharacter(playerCharacter);

        CharacterIncreseInfo.BeforeCharCardOnClickCallBack = BeforeCharCardOnClick;
        CharacterIncreseInfo.StartIncreaseButtonOnClickCallBack = StartEvolutionButtonOnClick;
        // Bag selections made while this panel is open are routed to EvolutionCharacterDecided,
        // which re-runs the same setup for the newly picked character.
        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = EvolutionCharacterDecided;
    }

    /// <summary>
    /// 關閉角色進化介面時用。
    /// </summary>
    public void HideCharacterEvolutionUI()
    {
        // All three callbacks are cleared so that the shared bag and info widget stop calling into
        // this panel after it closes.
        CharacterIncreseInfo.BeforeCharCardOnClickCallBack = null;
        CharacterIncreseInfo.StartIncreaseButtonOnClickCallBack = null;
        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = null;
    }
    #endregion
    #endregion

    #region MonoBehaviour text
    private void Awake()
    {
        _instance = this;
    }

    private void OnEnable()
    {

    }

    private void Start()
    {
        // The server reply handler is registered once here and cleared in OnDestroy; evolution
        // replies arriving before Start runs are not handled by this component.
        Server.Agent.OnResEvolveChar = EvolutionStatusCallBack;

        #region Register Collider
        for (int i = 0; i < MaterialsItemCardHandle.Length; i++)
        {
            // Each card's click collider gets the shared MaterialsItemCardOnClick handler, which
            // works out which card was clicked by comparing colliders; OnDestroy removes the same
            // handlers.
            UIEventListener.Get(MaterialsItemCardHandle[i].OnClickCollider).onClick += MaterialsItemCardOnClick;
        }
        #endregion
    }

    private void OnDisable()
    {
        MainInfo.ResetToBeginning();
    }

    private void OnDestroy()
    {
        Server.Agent.OnResEvolveChar = null;
        #region Unregister Collider
        for (int i = 0; i < MaterialsItemCardHandle.Length; i++)
        {
            UIEventListener.Get(MaterialsItemCardHandle[i].OnClickCollider).onClick -= MaterialsItemCardOnClick;
        }
        #endregion
    }

    private void Update()
    {

    }
    #endregion

    #region UI-related delegate method
    /// <summary>
    /// Hides the material area and opens the common bag in character mode; the chosen character
    /// comes back through EvolutionCharacterDecided, which shows the material area again.
    /// </summary>
    private void BeforeCharCardOnClick(GameObject gameObject)
    {
        EvolutionMaterialArea.gameObject.SetActive(false);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_CommonBag, true);
        CommonBagHandle.Instance.OpenCommonBagUI(CommonBagHandle.BagType.CharacterBag, CommonBagHandle.BagFunctionType.Bag);
    }

    private void StartEvolutionButtonOnClick(GameObject gameObject)
    {
        // The confirmation window only opens when every requirement passes; otherwise
        // CheckSatisfyEvolutionCondition has already shown a warning.
        if (CheckSatisfyEvolutionCondition())
        {
            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                UIUtil.GetUILocalizeMsg(9974),
                UIUtil.GetUILocalizeMsg(2108),
                null,
                UIUtil.GetUILocalizeMsg(9973) + " : ",
                null,
                _totalCost.ToString(),
                null);

            // The player's answer arrives in DecideEvolutionOrNotCallBack, which sends the request
            // only when the player confirms.
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType, content, DecideEvolutionOrNotCallBack);
        }
    }

    /// <summary>
    /// 進化前須檢查玩家的金錢與物品材料以及等級是否足夠。
    /// </summary>
    /// <returns></returns>
    private bool CheckSatisfyEvolutionCondition()
    {
        // Checks run in a fixed order (materials, game points, character level, enhance level, VIP
        // level), and only the first failing check shows its warning and returns false. For
        // example, a player short on both materials and points sees only the material warning.
        if (!_isMaterialEnough)
        {
            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                null,
                UIUtil.GetUILocalizeMsg(2104),
                null,
                null,
                null,
                null,
                null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, null);

            return false;
        }
        else if (_totalCost > Server.Agent.GamePoint)//財產是否足夠
        {
            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                null,
                UIUtil.GetUILocalizeMsg(2103),
                null,
                UIUtil.GetUILocalizeMsg(9973) + " : ",
                null,
                _totalCost.ToString(),
                null);

            // Only the points warning has a callback, so that the player can go straight to the
            // mall from it.
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, JumpToMall);

            return false;
        }
        else if (!_isEnoughLV)
        {
            // The localized template receives the required level taken from the evolution table;
            // _needLV is 0 if no table row was found.
            string warning = string.Format(UIUtil.GetUILocalizeMsg(2105), _needLV);
            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                null,
                warning,
                null,
                null,
                null,
                null,
                null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, null);

            return false;
        }
        else if (!_isEnoughEnhanceLV)
        {
            string warning = string.Format(UIUtil.GetUILocalizeMsg(2106), _needEnhanceLV);
            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                null,
                warning,
                null,
                null,
                null,
                null,
                null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, null);

            return false;
        }
        else if (!_isEnoughVIP)
        {
            string warning = string.Format(UIUtil.GetUILocalizeMsg(2107), _needVIPLV);
            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                null,
                warning,
                null,
                null,
                null,
                null,
                null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, null);

            return false;
        }


        // Reached only when all five flags and the cost comparison pass.
        return true;
    }

    /// <summary>
    /// 跳轉到商城購買。
    /// </summary>
    /// <param name="isConfirm"></param>
    private void JumpToMall(bool isConfirm)
    {
        // The confirm window is hidden on both answers; only a confirmed answer also opens the
        // shopping mall focused on the game point item.
        if (isConfirm)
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

    private void MaterialsItemCardOnClick(GameObject gameObject)
    {
        // Only the card whose collider matches the clicked object opens a tip.
        for (int i = 0; i < MaterialsItemCardHandle.Length; i++)
        {
            if (MaterialsItemCardHandle[i].OnClickCollider == gameObject)
            {
                // The tip is initialised with the clicked card's item ID before its panel is
                // fetched and positioned.
                CommonTipsHandle.Instance.InitTip(CommonTipsHandle.CommonTipTypes.SimpleItem, (int)MaterialsItemCardHandle[i].ItemID);
                GameObject uiTipSpawn = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_Tips);
                uiTipSpawn.transform.position = gameObject.transform.position;
                // The tip is placed on the card and then raised by half the tip sprite's height in
                // local space; with a sprite height of 200 it moves up 100 units.
                uiTipSpawn.transform.localPosition += new Vector3(0, CommonTipsHandle.Instance.TipSprite.height) * 0.5f;
            }
        }
    }
    #endregion

    #region Server-related delegate method
    /// <summary>
    /// 當確認進化時，送出進化要求給伺服器。
    /// </summary>
    /// <param name="isEnhance"></param>
    private void DecideEvolutionOrNotCallBack(bool isEnhance)
    {
        if (isEnhance)
        {
            CharactersAttributeData characterAttr;
            // The request goes out only when the character's attribute row exists, because the
            // upgrade cutscene needs both the current ID and the EvoChar target ID from it.
            if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(_evolutionPlayerCharacter.AttributeID, out characterAttr))
            {
                List<CharUpgradeHandle.MaterialInfo> materialItems = new List<CharUpgradeHandle.MaterialInfo>();
                // Empty material slots are skipped, so the list holds one entry per material
                // required by the evolution table, with no entries for unused slots.
                for (int i = 0; i < _materialItems.Length; i++)
                {
                    if (_materialItems[i] != null)
                        materialItems.Add(new CharUpgradeHandle.MaterialInfo(ItemType.None, _materialItems[i].ItemTypeID));
                }
                
                // Cutscene data is staged on CharUpgradeHandle before the request is sent, so that
                // it is ready when EvolutionStatusCallBack plays the cutscene.
                CharUpgradeHandle.Instance.SetData(_evolutionPlayerCharacter.AttributeID, characterAttr.EvoChar, materialItems.ToArray());
                CharUpgradeHandle.Instance.SetComment(UIUtil.GetUILocalizeMsg(2118));

                Server.Agent.ReqEvolveChar(_evolutionPlayerCharacter.CharacterID);
            }
        }

        // Runs whether or not the player confirmed, so the confirm window always closes.
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    /// <summary>
    /// 回傳進化成功與否，如成功並開啟進化成功面板。<br/>
    /// 由 Server.Agent.ReqEvolveChar 送至伺服器，狀態回傳(success)，連動 Server.Agent.OnResEvolveChar。
    /// </summary>
    /// <param name="success">伺服器回傳角色是否已成功進化。</param>
    private void EvolutionStatusCallBack(bool success, CharInfoData charInfo, byte[] modifyTroops)
    {
        // A failed reply does nothing here; the panel keeps showing the same character.
        if (success)
        {
            // Equips, materials and characters are refreshed one after another, each started from
            // the previous step's callback, so the evolved character is loaded locally before the
            // cutscene and the success panel read it.
            ItemManager.GetEquipsFromServer(() =>
            {
                ItemManager.GetMaterialFromServer(() =>
                {
                    CharacterManager.GetLocalPlayerCharactersFromServer(() =>
                    {
                        UIManager.Instance.OpenUI(UIManager.SystemUIType.UpgradeCutscene, false);
                        CharUpgradeHandle.Instance.PlayCutscene(() =>
                        {
                            // Each troop index listed in the reply is re-requested and written
                            // back to the local player, so that team data reflects the evolved
                            // character.
                            for (int i = 0; i < modifyTroops.Length; i++)
                            {
                                byte troopIndex = modifyTroops[i];
                                // Troop index 50 is skipped and never re-requested.
                                if (troopIndex == 50)
                                    continue;

                                Server.LobbyView.Agent.ReqTroopInfo(troopIndex, (index, char0, char1, char2) =>
                                {
                                    GameNetwork.LocalPlayer.ReplaceTroopInfo(new ClientPlayer.TroopInfo(index, char0, char1, char2));
                                });
                            }

                            // The character is fetched again by the ID in the reply, so the
                            // success panel shows the refreshed, evolved data and not the object
                            // held before the request.
                            PlayerCharacter evolutionChar = GameNetwork.LocalPlayer.GetCharacter(charInfo.CharID);
                            EvolutionSuccessHandle.Instance.OpenEvolutionSuccessUI(evolutionChar);
                            UIManager.Instance.OpenUI(UIManager.SystemUIType.EvolutionSuccess, false);

                            ParameterAttributeData GetMarqueeStarsAttr;
                            // The marquee is sent only when parameter row 22 exists and the new
                            // star count reaches its Parameter1; for example, with Parameter1 set
                            // to 5, a character at 4 stars sends nothing and one at 5 stars sends
                            // it.
                            if (ParameterAttributeData.TryGetParameterAttribute(22u, out GetMarqueeStarsAttr) &&
                                evolutionChar.Stars >= GetMarqueeStarsAttr.Parameter1)
                            {
                                string[] parameters = { 
                                                GameNetwork.LocalPlayer.Name,
                                                evolutionChar.Name,
                                                evolutionChar.Stars.ToString()
                                            };
                                GameNetwork.SendMarqueeToServer(MarqueeTypes.CharacterEvolution, parameters);
                            }
                        });
                    });
                });
            });
        }
    }
    #endregion

    #region UnityDelegate
    private void EvolutionCharacterDecided(ulong charID)
    {
        // A zero ID is ignored and the panel keeps its current character.
        if (charID == 0)
            return;

        #region 初始化
        // Same reset as in InitLabelContent, needed for the same reason: SetEvolutionData and
        // SetMaterialsItemNumber only move the flags one way.
        _isMaterialEnough = true;
        _isEnoughLV = false;
        _isEnoughEnhanceLV = false;
        _isEnoughVIP = false;
        _needLV = 0;
        _needEnhanceLV = 0;
        _needVIPLV = 0;
        #endregion

        PlayerCharacter evolutionPlayerCharacter = GameNetwork.LocalPlayer.GetCharacter(charID);
        // The shared character info panel is pointed at the newly selected character before this
        // panel updates.
        CharacterInfoHandle.Instance.MainChar = evolutionPlayerCharacter;
        SetEvolutionCharacter(evolutionPlayerCharacter);
    }
    #endregion

    #region private methods

    private void SetItemBagList(ItemInfoData[] data)
    {

    }

    /// <summary>
    /// 初始化文字內容
    /// </summary>
    private void InitLabelContent()
    {
        // Sets the titles and clears the requirement values; SetEvolutionStandard with empty
        // strings leaves the level label showing only "LV".
        CharacterIncreseInfo.SetIncreaseTitle(UIUtil.GetUILocalizeMsg(2126));
        CharacterIncreseInfo.InitLabelContent();
        CharacterIncreseInfo.SetStartIncreaseTitle(UIUtil.GetUILocalizeMsg(2127));
        StandardLevelTitle.text = UIUtil.GetUILocalizeMsg(2129);
        StandardEnhanceTitle.text = UIUtil.GetUILocalizeMsg(1717);
        SetEvolutionStandard(string.Empty, string.Empty);

        for (int i = 0; i < MaterialsItemNumber.Length; i++)
        {
            // Count labels are emptied here; SetMaterialsItemNumber fills them in again for the
            // slots that are in use.
            MaterialsItemNumber[i].text = string.Empty;
        }

        #region 初始化判定變數
        _isMaterialEnough = true;
        _isEnoughLV = false;
        _isEnoughEnhanceLV = false;
        _isEnoughVIP = false;
        _needLV = 0;
        _needEnhanceLV = 0;
        _needVIPLV = 0;
        #endregion
    }

    private void SetEvolutionCharacter(PlayerCharacter playerCharacter)
    {
        EvolutionPlayerCharacter = playerCharacter;

        #region 取得玩家角色進化前數值
        CharacterStatusAttributeData playerCharacterStatusAttribute = null;
        // The current character's stats are looked up by its own UID and shown on the "before"
        // side.
        if (BaseData<uint, CharacterStatusAttributeData>.Data.TryGetValue(playerCharacter.CharactersAttribute.UID, out playerCharacterStatusAttribute))
            CharacterIncreseInfo.SetEvolutionBeforeCharacter(playerCharacter.CharactersAttribute, playerCharacterStatusAttribute);
        #endregion

        #region 取得進化後玩家角色數值
        CharacterStatusAttributeData evoCharacterStatusAttribute = null;
        // The evolved stats and attributes are looked up by EvoChar; a missing status row means
        // the character cannot evolve further and sends it into the else branch.
        if (BaseData<uint, CharacterStatusAttributeData>.Data.TryGetValue(playerCharacter.CharactersAttribute.EvoChar, out evoCharacterStatusAttribute))
        {
            CharactersAttributeData charactersAttribute = null;
            if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(playerCharacter.CharactersAttribute.EvoChar, out charactersAttribute))
            {
                CharacterIncreseInfo.SetEvolutionAfterCharacter(charactersAttribute, evoCharacterStatusAttribute);
                SetEvolutionData(playerCharacter.CharactersAttribute.EvoID, charactersAttribute);

                // The displayed gains are the differences between evolved and current stats; for
                // example, HP 1200 after and 1000 before gives "200".
                CharacterIncreseInfo.SetPlusValue(
                    (evoCharacterStatusAttribute.HP - playerCharacterStatusAttribute.HP).ToString(),
                    (evoCharacterStatusAttribute.ATK - playerCharacterStatusAttribute.ATK).ToString(),
                    (evoCharacterStatusAttribute.DEF - playerCharacterStatusAttribute.DEF).ToString());
            }
        }
        else
        {
            // Marking materials as not enough blocks both the start check and the cutscene preview
            // for a character that cannot evolve.
            _isMaterialEnough = false;
            //Special case here. Pretend to have a evoChar here.
            CharacterIncreseInfo.SetEvolutionAfterCharacter(playerCharacter.CharactersAttribute, playerCharacterStatusAttribute);
            // The current attributes stand in for the evolved ones, so the material and
            // requirement slots still get filled from the table.
            SetEvolutionData(playerCharacter.CharactersAttribute.EvoID, playerCharacter.CharactersAttribute);

            ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
                null,
                UIUtil.GetUILocalizeMsg(2101),
                null,
                null,
                null,
                null,
                null);
            // The warning's callback moves the player to team editing whatever button they press.
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, content, CanNotEvolutionCallBack);
        }
        #endregion

        // Runs after SetEvolutionData, so the material flag already reflects the counts from
        // SetMaterialsItemNumber.
        CheckEvolutionCondition();
        EvolutionMaterialArea.gameObject.SetActive(true);
        // The bag closes because a character is now on the panel, either from opening or from a
        // bag pick.
        CommonBagHandle.Instance.HideCommonBagUI();
    }

    /// <summary>
    /// 玩家選擇無法進化角色時。
    /// </summary>
    private void CanNotEvolutionCallBack(bool isConfirm)
    {
        // isConfirm is ignored; team editing opens on both answers.
        UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
    }

    /// <summary>
    /// 設定進化材料需求、金錢需求與判斷條件
    /// </summary>
    /// <param name="nowCharEvoID"> 目前角色evoID </param>
    /// <param name="evolutionCharAttributeData"> 角色attribute </param>
    private void SetEvolutionData(int nowCharEvoID, CharactersAttributeData evolutionCharAttributeData)
    {
        int i = 0;
        EvolutionAttributeData evolutionAttr;
        // The evolution row is keyed by the current character's EvoID and the star count of the
        // target attributes; if no row is found, i stays 0, every slot is cleared below, and the
        // level, enhance and VIP flags keep their reset value of false.
        if (EvolutionAttributeData.TryGetValue(nowCharEvoID, (int)evolutionCharAttributeData.Stars, out evolutionAttr))
        {
            for (i = 0; i < evolutionAttr.Stuffs.Count; i++)
            {
                // Slots are filled in table order. For example, with two stuffs, slots 0 and 1 are
                // filled and the loop after this block clears slot 2.
                _materialItems[i] = evolutionAttr.Stuffs[i];
            }

            SetEvolutionStandard(evolutionAttr.CharLv.ToString(), evolutionAttr.UpgradeLv.ToString());
            CharacterIncreseInfo.DisplayMoney(evolutionAttr.Money.ToString());
            // The cost is stored for the points comparison in CheckSatisfyEvolutionCondition and
            // shown in the confirmation window.
            _totalCost = evolutionAttr.Money;

            // Each check compares a current value with the row's minimum, and equal values pass; a
            // character at level 40 meets a requirement of 40.
            if (_evolutionPlayerCharacter.LV >= evolutionAttr.CharLv)
            {
                _isEnoughLV = true;
            }

            if (GameNetwork.LocalPlayer.VIPLv >= evolutionAttr.VIPLv)
            {
                _isEnoughVIP = true;
            }

            _needLV = (int)evolutionAttr.CharLv;
            _needVIPLV = (int)evolutionAttr.VIPLv;

            if (_evolutionPlayerCharacter.EnhanceLevel >= evolutionAttr.UpgradeLv)
            {
                _isEnoughEnhanceLV = true;
            }

            _needEnhanceLV = (int)evolutionAttr.UpgradeLv;
        }

        // Clears every slot not filled above, so materials from a previously shown character never
        // remain.
        for (; i < _materialItems.Length; i++)
        {
            _materialItems[i] = null;
        }

        // Cards are set before counts; the count step also updates _isMaterialEnough and plays the
        // info tween.
        SetMaterialsItemCard(_materialItems);
        SetMaterialsItemNumber(_materialItems);
    }

    /// <summary>
    /// 設定進化材料。
    /// </summary>
    private void SetMaterialsItemCard(EvolutionStuff[] stuffs)
    {
        ItemAttributeData abilityItemAttribute = null;
        int i = 0;

        for (i = 0; i < stuffs.Length; i++)
        {
            // Empty slots hide their card; a slot whose item has no attribute row leaves its card
            // as it was.
            if (stuffs[i] == null)
            {
                MaterialsItemCardHandle[i].gameObject.SetActive(false);
            }
            else if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(stuffs[i].ItemTypeID, out abilityItemAttribute))
            {
                MaterialsItemCardHandle[i].SetItemData(abilityItemAttribute);
                MaterialsItemCardHandle[i].gameObject.SetActive(true);
            }
        }

        // Hides any cards past the end of stuffs when the card array is longer than it.
        for (; i < MaterialsItemCardHandle.Length; i++)
        {
            MaterialsItemCardHandle[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 設定使用的道具數目。
    /// </summary>
    /// <param name="stuffs"></param>
    private void SetMaterialsItemNumber(EvolutionStuff[] stuffs)
    {
        int nowItemCount = 0; //道具現有數量。
        int i = 0;
        for (i = 0; i < stuffs.Length; i++)
        {
            if (stuffs[i] == null)
            {
                MaterialsItemNumber[i].gameObject.SetActive(false);
            }
            else
            {
                // Counts come from ItemManager, so they reflect the inventory at the time the
                // character is shown.
                nowItemCount = ItemManager.CheckItemCount(stuffs[i].ItemTypeID);

                // The label shows owned over required; owning 2 of 5 shows "(2/5)" in dark red and
                // marks the materials as not enough.
                MaterialsItemNumber[i].text = "(" + nowItemCount + "/" + stuffs[i].Quantity + ")";
                MaterialsItemNumber[i].gameObject.SetActive(true);
                //如果數量不足，將顏色設定為深紅色。
                if (nowItemCount < stuffs[i].Quantity)
                {
                    // Any single short slot is enough to fail the material check; this method
                    // never sets the flag back to true.
                    _isMaterialEnough = false;

                    LabelColorController.SetLabelColor(MaterialsItemNumber[i], LabelColorController.LabelColor.DepthRed);
                }
                else
                {
                    LabelColorController.SetLabelColor(MaterialsItemNumber[i], LabelColorController.LabelColor.Green);
                }
            }
        }

        // Hides count labels past the end of stuffs, matching the card loop above.
        for (; i < MaterialsItemNumber.Length; i++)
        {
            MaterialsItemNumber[i].gameObject.SetActive(false);
        }

        MainInfo.PlayForward();
    }

    /// <summary>
    /// 確認角色是否能夠進化。
    /// </summary>
    private void CheckEvolutionCondition()
    {
        // Only the material flag decides whether the preview cutscene runs; the level, points and
        // VIP requirements are checked only when the start button is pressed.
        if (_isMaterialEnough)
        {
            CharacterIncreseInfo.CutSceneStrat();
        }
        else
        {
            CharacterIncreseInfo.CutSceneStop();
        }
    }

    /// <summary>
    /// 設定進化條件。
    /// </summary>
    /// <param name="requiredCharLevel">進化所需角色等級</param>
    /// <param name="requiredEnhanceLevel">進化所需強化等級</param>
    private void SetEvolutionStandard(string requiredCharLevel, string requiredEnhanceLevel)
    {
        // The character level requirement gets an "LV" prefix, so "30" shows as "LV30", while the
        // enhance level shows as given.
        StandardLevelValue.text = "LV" + requiredCharLevel;
        StandardEnhanceValue.text = requiredEnhanceLevel;
    }
    #endregion
}
