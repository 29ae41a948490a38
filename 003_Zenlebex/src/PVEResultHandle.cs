/*
 * Fills and drives the result panel shown after a PvE stage or a pass-ticket run. SetPVEResultData
 * and SetPassTicketResultData record which flow is showing and then call DisplayResult.
 * DisplayResult sets the medal, time, gold and troop characters, then shows either a single reward
 * group or a scrolling reward list. Each single-reward setter hides the other reward groups, so
 * only one is visible at a time. The button handlers read the stored flow and the next-stage data
 * to choose what the lobby opens on return.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

public class PVEResultHandle : MonoBehaviour
{
    #region Enum

    /// <summary>
    /// Records which entry point last filled the panel; ConfirmButtonOnClick uses it to pick where
    /// to go.
    /// </summary>
    private enum BelongFunctionType
    {
        None,
        PVEResult,
        PassTicketResult
    }

    #endregion

    #region Struct

    /// <summary>
    /// Holds one reward-list row and the child references found in it by path. Rows are cached, so
    /// a reused row skips the Find lookups.
    /// </summary>
    private struct RewardObjectData
    {
        public GameObject MainGameObject;
        public SimpleCharacterCardHandle CharacterCardHandle;
        public SimpleItemCardHandle ItemCardHandle;
        public GameObject[] StarSpriteGameObjectArr;
        public UILabel GoldValueLabel;
        public UILabel RewardNameValueLabel;
    }

    #endregion

    #region Public

    public TweenAlpha MainInfoTweenAlpha;
    public TweenPosition MainInfoTweenPosition;

    public TweenAlpha MedalTweenAlpha;
    public TweenScale MedalTweenScale;

    public UISprite MedalSprite;

    public GameObject SuccessMedalLabelGameObject;
    public GameObject FailMedalLabelGameObject;

    public UILabel PassTimeLabel;
    public UILabel ObtainGoldLabel;
    
    public GameObject RewardGoldGroup;
    public SimpleItemCardHandle RewardGold;
    public UILabel GoldTitle;
    public UILabel RewardGoldValueLabel;
    
    public GameObject RewardItemGroup;
    public SimpleItemCardHandle RewardItemCardHandle;
    public UILabel RewardItemNameLabel;
    public UILabel RewardItemATKIncreaseValueLabel;
    public UILabel RewardItemCommentLabel;

    public GameObject RewardChracterGroup;
    public SimpleCharacterCardHandle RewardCharacterCardHandle;
    public UILabel RewardCharacterNameLabel;
    public UILabel RewardCharacterAbilityTypeLabel;
    public UILabel RewardCharacterATKValueLabel;
    public UILabel RewardCharacterDEFValueLabel;
    public UILabel RewardCharacterHPValueLabel;

    public GameObject RewardListGroup;
    public UIPanel RewardListScrollViewPanel;
    public UIWidget RewardListDragAreaWidget;
    public Transform RewardListDragAreaTransform;
    public UIGrid RewardListDragAreaGrid;
    public GameObject RewardDataElement;

    public GameObject[] CharacterDataGameObject = new GameObject[3];
    public SimpleCharacterCardHandle[] CharacterCardHandle = new SimpleCharacterCardHandle[3];
    public UILabel[] CharacterLevelLabel = new UILabel[3];
    public UILabel[] CharacterNameLabel = new UILabel[3];
    public UIProgressBarHandle[] CharacterEXPBar = new UIProgressBarHandle[3];
    public UILabel[] CharacterEXPPercentageLabel = new UILabel[3];

    public GameObject[] RewardItemStarGameObject = new GameObject[5];
    public GameObject[] RewardCharacterStarGameObject = new GameObject[5];
    public GameObject RePlayButtonGameObject = null;
    public GameObject NextButtonGameObject = null;
    public GameObject ConfirmButtonGameObject = null;

    #endregion

    #region Private

    private static PVEResultHandle _instance = null;

    private BelongFunctionType _belongFunctionType = BelongFunctionType.None;
    
    private UIScrollView _rewardListScrollView = null;

    /// <summary>
    /// Indexed by star count minus one, this gives the first star's position; each later star sits
    /// _starPositionXDistance further right. With 3 stars the base x is -35, so the stars land at
    /// -35, 0 and 35. With 5 stars they land at -70 through 70, so each row stays centred on 0.
    /// </summary>
    private Vector3[] _starPositionMap = new Vector3[5]{new Vector3(0, 37, 0), new Vector3(-18, 37, 0), new Vector3(-35, 37, 0),
                                                        new Vector3(-52, 37, 0), new Vector3(-70, 37, 0)};
    private int _starPositionXDistance = 35;

    private string _successMedalSpriteName = "Pic_Medal_Success";
    private string _failMedalSpriteName = "Pic_Medal_Failure";

    /// <summary>
    /// Grows only when a longer list arrives and never shrinks; rows past the current reward count
    /// are hidden rather than destroyed.
    /// </summary>
    private List<RewardObjectData> _rewardObjectDataList = new List<RewardObjectData>();
    /// <summary>
    /// Set only when a stage is finished; otherwise it keeps the value from an earlier call.
    /// </summary>
    private LevelModeAttributeData _nextStageLevelData = null;

    #endregion

    #region Public Function

    public static PVEResultHandle Instance
    {
        get
        {
            // When nothing has set the instance yet, the component is taken from the panel
            // UIManager holds. The panel is then deactivated so it starts hidden.
            if (_instance == null)
            {
                GameObject panelObject = UIManager.Instance.GetPanel(UIManager.UIPanelType.InGame_PVEResult);
                _instance = panelObject.GetComponent<PVEResultHandle>();
                panelObject.SetActive(false);
            }
            return _instance;
        }
    }

    #endregion

    #region Private Function

    void Awake()
    {
        _instance = this;

        // The element is the row template; it stays hidden until SetRewardListData turns it into
        // the first row.
        RewardDataElement.SetActive(false);

        _rewardListScrollView = RewardListScrollViewPanel.GetComponent<UIScrollView>();

        // Keeps the list content clamped inside the panel so it cannot be dragged out of view.
        _rewardListScrollView.restrictWithinPanel = true;
    }

    void OnEnable()
    {
        // Re-lays out the grid each time the panel is shown, so rows added while it was hidden are
        // positioned.
        RewardListDragAreaGrid.Reposition();
    }

	// Use this for initialization
	void Start () 
    {
        // Handlers are added here and removed in OnDestroy, so each subscription is balanced.
        UIEventListener.Get(RePlayButtonGameObject).onClick += this.RePlayButtonOnClick;
        UIEventListener.Get(NextButtonGameObject).onClick += this.NextButtonOnClick;
        UIEventListener.Get(ConfirmButtonGameObject).onClick += this.ConfirmButtonOnClick;

        RewardListScrollViewPanel.depth = 68;
    }

    void OnDestroy()
    {
        UIEventListener.Get(RePlayButtonGameObject).onClick -= this.RePlayButtonOnClick;
        UIEventListener.Get(NextButtonGameObject).onClick -= this.NextButtonOnClick;
        UIEventListener.Get(ConfirmButtonGameObject).onClick -= this.ConfirmButtonOnClick;
    }

    private void RePlayButtonOnClick(GameObject gameObject) 
    {
        // Replaying returns to the lobby with stage preparation opened for the level just played.
        UICommon.Instance.ReturnLobbyWillOpenUI = UIManager.UIPanelType.Lobby_StagePrepare;
        PvEManager.CurrentChallengeStage = StageManager.Instance.LevelID;
        UICommon.Instance.NextLevelAttribureData = BaseData<int, LevelModeAttributeData>.Data[StageManager.Instance.LevelID];
        GameNetwork.BackToLobby();
    }

    private void NextButtonOnClick(GameObject gameObject) 
    {
        // Without next-stage data the button only returns to the lobby, leaving the lobby's
        // opening UI unchanged.
        if (_nextStageLevelData != null) 
        {
            UICommon.Instance.ReturnLobbyWillOpenUI = UIManager.UIPanelType.Lobby_StagePrepare;
            UICommon.Instance.NextLevelAttribureData = _nextStageLevelData;
            // Keeps CurrentChallengeStage in step with _nextStageLevelData, which was loaded for
            // the stage after it.
            PvEManager.CurrentChallengeStage++;
        }
        GameNetwork.BackToLobby();
    }

    private void ConfirmButtonOnClick(GameObject gameObject)
    {
        switch (_belongFunctionType)
        {
        // A pass-ticket result goes back to the UI that was open before, without a lobby trip.
        case BelongFunctionType.PassTicketResult:
            UIManager.Instance.OpenUI(UIManager.Instance.LastUI, true);
            break;

        // default sits with PVEResult and None, so any other value also returns to stage
        // selection.
        default:
        case BelongFunctionType.PVEResult:
        case BelongFunctionType.None:
            UICommon.Instance.ReturnLobbyWillOpenUI = UIManager.UIPanelType.Lobby_StageSelect;
            GameNetwork.BackToLobby();
            break;
        }
    }

    private void OnEnterGameSuccess(bool isEnterGameSuccess)
    {
        // On a failed enter nothing happens. On success, the latest PvE buff selection is applied
        // again for the current level.
        if (!isEnterGameSuccess) {
            return;
        }

        UICommon.Instance.ActivePVEBuff(UICommon.Instance.PVELatestBuffSelectStatus, 0, BaseData<int, LevelModeAttributeData>.Data[StageManager.Instance.LevelID]);
    }



    void SetFinishStatus(bool stageFinish)
    {
        // The medal sprite and the matching label are swapped together, so exactly one of the two
        // labels is active.
        if (stageFinish)
        {
            MedalSprite.spriteName = _successMedalSpriteName;

            SuccessMedalLabelGameObject.SetActive(true);
            FailMedalLabelGameObject.SetActive(false);
        }
        else
        {
            MedalSprite.spriteName = _failMedalSpriteName;

            SuccessMedalLabelGameObject.SetActive(false);
            FailMedalLabelGameObject.SetActive(true);
        }

    }

    void SetPassTime(TimeSpan passTime)
    {
        // Each part is padded to two digits. Hours excludes whole days, so 1 day, 2 h, 5 min, 9 s
        // shows as 02:05:09.
        PassTimeLabel.text = passTime.Hours.ToString("D2") + ":" + passTime.Minutes.ToString("D2") + ":" + passTime.Seconds.ToString("D2");
    }

    void SetObtainGlod(ulong obtainGold)
    {
        ObtainGoldLabel.text = obtainGold.ToString();
    }

    void SetCharacterData()
    {
        PlayerCharacter playerCharacter;
        bool getResult;
        float expPercentage;
        // Slot i maps to the first, second or third troop character. A character missing from
        // PlayerCharacters deactivates its slot.
        for (int i = 0; i < 3; i++)
        {
            switch (i)
            {
            case 0:
            default:
                getResult = GameNetwork.LocalPlayer.PlayerCharacters.TryGetValue(GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar, out playerCharacter);
                break;
            case 1:
                getResult = GameNetwork.LocalPlayer.PlayerCharacters.TryGetValue(GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar, out playerCharacter);
                break;
            case 2:
                getResult = GameNetwork.LocalPlayer.PlayerCharacters.TryGetValue(GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar, out playerCharacter);
                break;
            }

            if (!getResult)
            {
                CharacterDataGameObject[i].SetActive(false);
            }
            else
            {
                CharacterCardHandle[i].SetSimpleCharacterCardData(playerCharacter.CharactersAttribute);
                
                CharacterLevelLabel[i].text = "LV" + playerCharacter.LV.ToString();
                CharacterNameLabel[i].text = playerCharacter.Name;
                // A zero-width level range fills the bar. Otherwise the bar shows progress within
                // the current level: with previous 100, next 300 and exp 250, it gets 150 / 200 =
                // 0.75.
                if (playerCharacter.NextExp - playerCharacter.PreviousExp == 0)
                {
                    expPercentage = 1.0f;
                }
                else 
                {
                    expPercentage = (float)(playerCharacter.Exp - playerCharacter.PreviousExp) / (playerCharacter.NextExp - playerCharacter.PreviousExp);
                }


                CharacterEXPBar[i].SetPercentage(expPercentage);
                // The percentage is floored, so 0.999 shows as 99%, not 100%.
                CharacterEXPPercentageLabel[i].text = Mathf.FloorToInt(expPercentage * 100).ToString() + "%";
            }

        }

    }



    /// <summary>
    /// Shows a currency reward: the card, the item table's name for its TypeID, and the quantity.
    /// </summary>
    void SetRewardMoneyGroupData(LootInfoData data)
    {
        RewardItemGroup.SetActive(false);
        RewardChracterGroup.SetActive(false);
        RewardListGroup.SetActive(false);

        RewardGold.SetSimpleItemCardData(data.TypeID);
        GoldTitle.text = BaseData<uint, ItemAttributeData>.Data[data.TypeID].Name;
        RewardGoldValueLabel.text = data.Quantity.ToString();

        RewardGoldGroup.SetActive(true);
    }

    void SetRewardItemGroupData(uint itemID)
    {
        RewardGoldGroup.SetActive(false);
        RewardChracterGroup.SetActive(false);
        RewardListGroup.SetActive(false);

        ItemAttributeData itemAttributeData;
        // An ID missing from the item table leaves every reward group hidden, since the others
        // were already turned off above.
        if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(itemID, out itemAttributeData))
        {
            RewardItemCardHandle.SetSimpleItemCardData(itemAttributeData);

            for (int i = 0; i < RewardItemStarGameObject.Length; i++) 
            {
                // Stars up to Quality are shown and placed from the map row for that quality; the
                // rest are hidden. Quality 2 puts stars at x -18 and 17.
                if (i < itemAttributeData.Quality) 
                {
                    RewardItemStarGameObject[i].SetActive(true);
                    RewardItemStarGameObject[i].transform.localPosition = new Vector3(_starPositionMap[(int)(itemAttributeData.Quality - 1)].x + _starPositionXDistance * i,
                                                                                 _starPositionMap[(int)(itemAttributeData.Quality - 1)].y,
                                                                                 _starPositionMap[(int)(itemAttributeData.Quality - 1)].z);
                }
                else 
                {
                    RewardItemStarGameObject[i].SetActive(false);
                }
            }

            RewardItemNameLabel.text = itemAttributeData.Name;
            RewardItemCommentLabel.text = itemAttributeData.Comment;

            RewardItemGroup.SetActive(true);
        }

    }

    void SetRewardEquipGroupData(uint itemID)
    {
        RewardGoldGroup.SetActive(false);
        RewardChracterGroup.SetActive(false);
        RewardListGroup.SetActive(false);

        EquipAttributeData equipAttributeData;

        // Same layout as the item group, but read from the equipment table; an unknown ID leaves
        // every group hidden.
        if (BaseData<uint, EquipAttributeData>.Data.TryGetValue(itemID, out equipAttributeData))
        {
            RewardItemCardHandle.SetSimpleItemCardData(equipAttributeData);

            for (int i = 0; i < RewardItemStarGameObject.Length; i++) 
            {
                if (i < equipAttributeData.Quality) 
                {
                    RewardItemStarGameObject[i].SetActive(true);
                    RewardItemStarGameObject[i].transform.localPosition = new Vector3(_starPositionMap[(int)(equipAttributeData.Quality - 1)].x + _starPositionXDistance * i,
                        _starPositionMap[(int)(equipAttributeData.Quality - 1)].y,
                        _starPositionMap[(int)(equipAttributeData.Quality - 1)].z);
                }
                else 
                {
                    RewardItemStarGameObject[i].SetActive(false);
                }
            }

            RewardItemNameLabel.text = equipAttributeData.Name;
            RewardItemCommentLabel.text = equipAttributeData.Comment;

            RewardItemGroup.SetActive(true);
        }
    }

    void SetRewardCharData(uint charID)
    {
        // Any exception is logged and the remaining setup is skipped; groups already hidden stay
        // hidden.
        try
        {
            RewardGoldGroup.SetActive(false);
            RewardItemGroup.SetActive(false);
            RewardListGroup.SetActive(false);

            CharactersAttributeData charAttribute;
            if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(charID, out charAttribute))
            {
                RewardCharacterCardHandle.SetSimpleCharacterCardData(charAttribute);

                RewardCharacterNameLabel.text = charAttribute.Name;
                for (int i = 0; i < RewardCharacterStarGameObject.Length; i++)
                {
                    if (i < charAttribute.Stars)
                    {
                        RewardCharacterStarGameObject[i].SetActive(true);
                        // Star placement follows the same map as items, indexed by Stars - 1.
                        RewardCharacterStarGameObject[i].transform.localPosition = new Vector3(_starPositionMap[charAttribute.Stars - 1].x + _starPositionXDistance * i,
                                                                                          _starPositionMap[charAttribute.Stars - 1].y,
                                                                                          _starPositionMap[charAttribute.Stars - 1].z);
                    }
                    else
                    {
                        RewardCharacterStarGameObject[i].SetActive(false);
                    }
                }

                UIManager.Instance.SetLabelAbilityType(RewardCharacterAbilityTypeLabel, charAttribute.AbilityType);

                CharacterStatusAttributeData charStatusAttribute;
                // Stats are looked up by the same ID in a separate table; when absent, the stat
                // labels keep their previous text.
                if (BaseData<uint, CharacterStatusAttributeData>.Data.TryGetValue(charID, out charStatusAttribute)) 
                {
                    RewardCharacterATKValueLabel.text = charStatusAttribute.ATK.ToString();
                    RewardCharacterDEFValueLabel.text = charStatusAttribute.DEF.ToString();
                    RewardCharacterHPValueLabel.text = charStatusAttribute.HP.ToString();
                }

                RewardChracterGroup.SetActive(true);
            }
        }
        catch (Exception e)
        {
            Debug.Log("&&&&&&&  SetRewardCharData  Exception : " + e.Message);
        }
    }

    /// <summary>
    /// Builds or reuses one row per reward, sizes the drag area to the row count and hides rows
    /// left over from an earlier longer list.
    /// </summary>
    void SetRewardListData(LootInfoData[] rewardDataArr)
    {
        RewardGoldGroup.SetActive(false);
        RewardItemGroup.SetActive(false);
        RewardChracterGroup.SetActive(false);

        int i = 0;
        // data is a struct, so Add stores a copy. Refilling its fields for the next new row does
        // not change rows already in the list.
        RewardObjectData data = new RewardObjectData();
        for (; i < rewardDataArr.Length; i++)
        {
            LootInfoData rewardData = rewardDataArr[i];
            if (i >= _rewardObjectDataList.Count)
            {
                // The first row is the template itself; later rows are duplicates of it.
                if (i == 0)
                {
                    data.MainGameObject = RewardDataElement;
                }
                else
                {
                    data.MainGameObject = UIManager.Instance.DuplicateGameObjectAndInit(RewardDataElement);
                }

                data.CharacterCardHandle = data.MainGameObject.transform.Find("SimpleCharacterCard_Object").GetComponent<SimpleCharacterCardHandle>();
                data.ItemCardHandle = data.MainGameObject.transform.Find("SimpleItemCard_Object").GetComponent<SimpleItemCardHandle>();

                data.StarSpriteGameObjectArr = new GameObject[5];
                for (int j = 0; j < data.StarSpriteGameObjectArr.Length; j++)
                {
                    // Star sprites are found by name, from 1star_Sprite through 5star_Sprite under
                    // Start_Group.
                    data.StarSpriteGameObjectArr[j] = data.MainGameObject.transform.Find("Start_Group/" + (j + 1).ToString() + "star_Sprite").gameObject;
                }

                data.GoldValueLabel = data.MainGameObject.transform.Find("goldValue_StaticLabel").GetComponent<UILabel>();
                data.RewardNameValueLabel = data.MainGameObject.transform.Find("rewardName_DynamicLabel").GetComponent<UILabel>();

                _rewardObjectDataList.Add(data);
            }
            else
            {
                // A cached row is reused, and its content is overwritten below.
                data = _rewardObjectDataList[i];
            }

            // Character rows show stars by star count and no quantity. Item and equipment rows
            // hide the stars and show the quantity instead.
            if (rewardData.Type == ItemType.Char)
            {
                data.ItemCardHandle.gameObject.SetActive(false);
                data.GoldValueLabel.gameObject.SetActive(false);

                CharactersAttributeData charData;
                if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(rewardData.TypeID, out charData))
                {
                    data.CharacterCardHandle.SetSimpleCharacterCardData(charData);
                    data.RewardNameValueLabel.text = charData.Name;

                    for (int j = 0; j < data.StarSpriteGameObjectArr.Length; j++)
                    {
                        if (j < charData.Stars)
                        {
                            data.StarSpriteGameObjectArr[j].SetActive(true);
                        }
                        else
                        {
                            data.StarSpriteGameObjectArr[j].SetActive(false);
                        }
                    }
                }

                data.CharacterCardHandle.gameObject.SetActive(true);
            }
            else
            {
                data.CharacterCardHandle.gameObject.SetActive(false);

                ItemAttributeData itemData;
                // The item table is checked first and the equipment table second.
                if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(rewardData.TypeID, out itemData))
                {
                    data.ItemCardHandle.SetSimpleItemCardData(itemData);

                    for (int j = 0; j < data.StarSpriteGameObjectArr.Length; j++)
                    {
                        data.StarSpriteGameObjectArr[j].SetActive(false);
                    }

                    data.GoldValueLabel.text = rewardData.Quantity.ToString();
                    data.GoldValueLabel.gameObject.SetActive(true);

                    data.RewardNameValueLabel.text = itemData.Name;
                }
                else
                {
                    EquipAttributeData equipData;
                    if (BaseData<uint, EquipAttributeData>.Data.TryGetValue(rewardData.TypeID, out equipData))
                    {
                        data.ItemCardHandle.SetSimpleItemCardData(equipData);

                        for (int j = 0; j < data.StarSpriteGameObjectArr.Length; j++)
                        {
                            data.StarSpriteGameObjectArr[j].SetActive(false);
                        }

                        data.GoldValueLabel.text = rewardData.Quantity.ToString();
                        data.GoldValueLabel.gameObject.SetActive(true);

                        data.RewardNameValueLabel.text = equipData.Name;
                    }
                    else
                    {
                        // A reward ID found in neither table hides its row, and the rows after it
                        // are still filled.
                        data.MainGameObject.SetActive(false);
                        // continue still advances i, so a hidden row is counted in the drag-area
                        // height below.
                        continue;
                    }
                }

                data.ItemCardHandle.gameObject.SetActive(true);
            }

            data.MainGameObject.SetActive(true);
        }

        int dragAreaHeight = 0;
        // After the loop, i equals the reward count, so the height is rows × cellHeight with a
        // floor of 385. For example, if cellHeight were 100, 5 rows give 500 and 3 rows give 385.
        dragAreaHeight = (int)Mathf.Abs(i * RewardListDragAreaGrid.cellHeight);
        if (dragAreaHeight < 385)
        {
            RewardListDragAreaWidget.height = 385;
        }
        else
        {
            RewardListDragAreaWidget.height = dragAreaHeight;
        }
        // Drag 영역 (Drag WidgetCollider)의 크기를 Widget 크기에 맞게 자동으로 재조정. 이 옵션을 켜지 않을 경우에는 Drag 영역 크기를 직접 조정해주어야함
        //Widget의 크기가 dynamic하게 변경될 경우에 사용.
        RewardListDragAreaWidget.autoResizeBoxCollider = true;

        //Drag 영역인 RewardListDragAreaWidget (DragPanel Child Widget)의 크기 (높이) 기반으로 요소들을 정렬
        _rewardListScrollView.ResetPosition();

        // 남은 RewardObjectData 요소는 비활성화
        for (; i < _rewardObjectDataList.Count; i++)
        {
            _rewardObjectDataList[i].MainGameObject.SetActive(false);
        }

        RewardListGroup.SetActive(true);
        
        // Repositioning after the group is active lays out the rows just shown or hidden.
        RewardListDragAreaGrid.Reposition();
    }

    #endregion

    #region Public

    public void SetPVEResultData(bool stageFinish, TimeSpan passTime, ulong obtainGold, LootInfoData realRewardData, LootInfoData[] remainItem)
    {
        // Resets the game clock to normal speed before the result is shown.
        Time.timeScale = 1;

        _belongFunctionType = BelongFunctionType.PVEResult;

        // Wrapping the single reward in a one-element array makes DisplayResult show the
        // single-reward group.
        LootInfoData[] rewardDataArr = new LootInfoData[1] { realRewardData };

        DisplayResult(stageFinish, passTime, obtainGold, rewardDataArr);

        if (stageFinish)
        {
            // Past the highest open stage, the data for the current stage is stored and Next is
            // hidden. With current 5 and max 5, 6 > 5 hides Next.
            if (PvEManager.CurrentChallengeStage + 1 > PvEManager.MaxOpenLevel)
            {
                _nextStageLevelData = LevelModeAttributeData.GetLevelModeAttribute(PvEManager.CurrentChallengeStage);
                NextButtonGameObject.SetActive(false);
            }
            else
            {
                _nextStageLevelData = LevelModeAttributeData.GetLevelModeAttribute(PvEManager.CurrentChallengeStage + 1);
                NextButtonGameObject.SetActive(true);
            }
        }
        else
        {
            NextButtonGameObject.SetActive(false);
        }

        RePlayButtonGameObject.SetActive(true);
        ConfirmButtonGameObject.SetActive(true);

    }

    public void SetPassTicketResultData(LootInfoData[] rewardDataArr)
    {
        _belongFunctionType = BelongFunctionType.PassTicketResult;

        // Shown as a success with zero time and gold, so the panel reads 00:00:00 and 0.
        DisplayResult(true, TimeSpan.Zero, 0, rewardDataArr);

        RePlayButtonGameObject.SetActive(false);
        NextButtonGameObject.SetActive(false);
        ConfirmButtonGameObject.SetActive(true);
    }

    /// <summary>
    /// Uses the same dispatch as DisplayResult's single-reward path, but without updating status,
    /// time, gold, characters or server data.
    /// </summary>
    public void SetReward(LootInfoData rewardData)
    {
        switch (rewardData.Type)
        {
            case ItemType.Armor:
                SetRewardEquipGroupData(rewardData.TypeID);
                break;
            case ItemType.Weapons:
                SetRewardEquipGroupData(rewardData.TypeID);
                break;
            case ItemType.Rings:
                SetRewardEquipGroupData(rewardData.TypeID);
                break;
            case ItemType.Necklace:
                SetRewardEquipGroupData(rewardData.TypeID);
                break;
            case ItemType.Materials:
                // Materials whose ID is the game-point ID go to the money group; other materials
                // use the item group.
                if (rewardData.TypeID == ItemAttributeData.GamePointID)
                {
                    SetRewardMoneyGroupData(rewardData);
                }
                else
                {
                    SetRewardItemGroupData(rewardData.TypeID);
                }
                break;
            case ItemType.Item:
                SetRewardItemGroupData(rewardData.TypeID);
                break;
            case ItemType.Char:
                SetRewardCharData(rewardData.TypeID);
                break;
            default:
                break;
        }
    }

    #endregion

    #region Utility

    private void DisplayResult(bool stageFinish, TimeSpan passTime, ulong obtainGold, LootInfoData[] rewardDataArr)
    {
        SetFinishStatus(stageFinish);
        SetPassTime(passTime);
        SetObtainGlod(obtainGold);
        SetCharacterData();

        // Exactly one reward uses a dedicated group; zero or several go to the list. An empty
        // array still shows the list at its minimum height.
        if (rewardDataArr.Length == 1)
        {
            LootInfoData rewardData = rewardDataArr[0];
            switch (rewardData.Type)
            {
                case ItemType.Armor:   //Item
                    SetRewardEquipGroupData(rewardData.TypeID);
                    break;
                case ItemType.Weapons:    //Item
                    SetRewardEquipGroupData(rewardData.TypeID);
                    break;
                case ItemType.Rings:   //Item
                    SetRewardEquipGroupData(rewardData.TypeID);
                    break;
                case ItemType.Necklace:   //Item
                    SetRewardEquipGroupData(rewardData.TypeID);
                    break;
                case ItemType.Materials:
                    if (rewardData.TypeID == ItemAttributeData.GamePointID)
                    {
                        SetRewardMoneyGroupData(rewardData);
                    }
                    else
                    {
                        SetRewardItemGroupData(rewardData.TypeID);
                    }
                    break;
                case ItemType.Item:  //Consumable
                    SetRewardItemGroupData(rewardData.TypeID);
                    break;
                case ItemType.Char:  //char
                    SetRewardCharData(rewardData.TypeID);
                    break;
                default:
                    break;
            }
        }
        else
        {
            SetRewardListData(rewardDataArr);
        }

        // After the panel is filled, equipment, materials and characters are requested again from
        // the server, each with a null argument.
        ItemManager.GetEquipsFromServer(null);
        ItemManager.GetMaterialFromServer(null);
        CharacterManager.GetLocalPlayerCharactersFromServer(null);
    }

    #endregion

}
