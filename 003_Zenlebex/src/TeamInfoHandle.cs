/*
 * Drives a lobby panel that shows one of three troops: a row of troop-number buttons, three member
 * cards with info blocks, three bonus text labels, and a mode title with PVE and PVP editor
 * buttons. Awake copies the first number button into the other slots. Start wires every click
 * handler and the local player's troop-change event, then selects troop 0. Selecting a troop only
 * marks the buttons and tells the local player which troop is current. Labels and cards are
 * redrawn in OnCurrentTroopInfoChanged from GameNetwork.LocalPlayer.CurrentTroopInfo. The mode set
 * through SetStageFunction decides which editor button shows, whether member clicks reach
 * TeamEditHandle, and whether the bag list refreshes.
 */
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using System;
using UnityEngine;

public class TeamInfoHandle : MonoBehaviour
{
    public UISprite TeamNumberInfoBG;
    public UILabel TeamNumberInfoLabel;
    public UISprite FunctionTitleSprite;
    public UILabel StageLevelNameLabel;
    public UIButtonHandle PVETeamEditorButtonHandle;
    public UIButtonHandle PVPTeamEditorButtonHandle;
    /// <summary>
    /// Only element 0 needs to be assigned; CreateTeamMemberButtonList fills elements 1 and 2 with
    /// copies of it at Awake. The other three-element arrays are indexed by member slot 0 to 2,
    /// matching FirstChar, SecondChar and ThirdChar.
    /// </summary>
    public UIButtonHandle[] TeamNumberButtonHandle = new UIButtonHandle[3];
    public UILabel[] TeamBounsDataTitleLabel = new UILabel[3];
    public UILabel[] TeamBounsDataValueLabel = new UILabel[3];
    public GameObject[] PlaceCharacterSpriteGameObject = new GameObject[3];
    public SimpleCharacterCardHandle[] TeamMemberCardHandle = new SimpleCharacterCardHandle[3];
    public SimpleCharacterInfoHandle[] TeamMemberInfoHandle = new SimpleCharacterInfoHandle[3];
    public TweenHeight[] ArrowTweenHeight = new TweenHeight[3];
    public TweenPosition[] ArrowTweenPosition = new TweenPosition[3];
    private static TeamInfoHandle _instance;
    private LevelModeAttributeData _stageLevelData;
	/// <summary>
	/// Horizontal step, in local units, between cloned troop-number buttons; see
	/// CustomizeMemberButton for the worked positions.
	/// </summary>
	private int _teamNumberButtonPositionXDistance = 90;
	/// <summary>
	/// Starts at -1 so that the first SwitchTeam(0) from Start is not skipped by the "same team"
	/// guard; afterwards it holds 0 to 2.
	/// </summary>
	private int _teamNumber = -1;
    /// <summary>
    /// Current panel mode. It gates member-button clicks and bag refreshes, so it must be kept in
    /// step through SetStageFunction rather than by setting only the title.
    /// </summary>
    private StageFunctionTitle _stageFunctionTitle = StageFunctionTitle.StagePrepare;
    private string _stagePrepareTitle = "Pic_StagePrepareTitle";

    public static TeamInfoHandle Instance
    {
        get
        {
            // The panel is created on first access; Awake then sets _instance as well, and
            // FindObjectOfType picks it up if Awake has not already done so.
            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_TeamInfo);
                _instance = FindObjectOfType(typeof(TeamInfoHandle)) as TeamInfoHandle;
            }
            return _instance;
        }
    }

    /// <summary>
    /// The member order must match the label index: ChangeTeamBouns casts label index i to this
    /// enum in LoadBounsData, so 0 is star, 1 is the normal/ability bonus and 2 is special.
    /// </summary>
    private enum BounsData
    {
        StarBouns,                  
        AbilityTypeBouns,           
        SpecialBonus                
    }

    private enum TeamMemberList
    {
        FirstMember,      
        SecondMember,     
        ThirdMember       
    }

    /// <summary>
    /// Numbering starts at 1, so default(StageFunctionTitle) (0) is not a named member; it falls
    /// into the final else of SetStageFunction and the default title branch.
    /// </summary>
    public enum StageFunctionTitle
    {
        StagePrepare = 1,           
        PVETeamEdit,                
        PVPTeamEdit,                
    }

    /// <summary>
    /// 打開隊伍資訊
    /// </summary>
    public void OpenTeamInfoUI()
    {
    }

    /// <summary>
    /// 設置關卡功能表頭
    /// </summary>
    /// <param name="stageFunctionTitle"></param>
    public void SetStageFunction(StageFunctionTitle stageFunctionTitle)
    {
        _stageFunctionTitle = stageFunctionTitle;
        SetStageFunctionTitle(stageFunctionTitle);
        // In prepare mode the PVE editor button is shown and the PVP one hidden. When
        // StagePrepareHandle is in PVE, the level name comes from _stageLevelData, so
        // SetStageLevel must have run first or this dereferences null.
        if (stageFunctionTitle == StageFunctionTitle.StagePrepare)
        {
            if (StagePrepareHandle.Instance.CurrentBelongSystem == StagePrepareHandle.BelongSystem.PVEStagePrepare)
            {
                SetStageLevelName(_stageLevelData.LevelProgress);
            }
            else
            {
                SetStageLevelName(String.Empty);
            }
            PVETeamEditorButtonHandle.gameObject.SetActive(true);
            PVPTeamEditorButtonHandle.gameObject.SetActive(false);
        }
        else if (stageFunctionTitle == StageFunctionTitle.PVETeamEdit)
        {
            SetStageLevelName(String.Empty);
            PVETeamEditorButtonHandle.gameObject.SetActive(false);
            PVPTeamEditorButtonHandle.gameObject.SetActive(false);
        }
        else
        {
            // Reached for PVPTeamEdit and for any unnamed value: only the PVP editor button is
            // shown, while PVETeamEdit above hides both.
            SetStageLevelName(String.Empty);
            PVETeamEditorButtonHandle.gameObject.SetActive(false);
            PVPTeamEditorButtonHandle.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 設置關卡進度內容
    /// </summary>
    /// <param name="stageArea"></param>
    /// <param name="stageLevelData"></param>
    public void SetStageLevel(int stageArea, LevelModeAttributeData stageLevelData)
    {
        // The data is stored so a later SetStageFunction(StagePrepare) can redisplay the level
        // name; stageArea is not read.
        _stageLevelData = stageLevelData;
        if (StagePrepareHandle.Instance.CurrentBelongSystem == StagePrepareHandle.BelongSystem.PVEStagePrepare)
        {
            SetStageLevelName(_stageLevelData.LevelProgress);
        }
        else
        {
            SetStageLevelName(String.Empty);
        }
    }

    /// <summary>
    /// 隱藏 隊伍資訊
    /// </summary>
    public void HideTeamInfoUI()
    {
        // Hides the team info panel together with the team edit, bag and stage prepare panels in
        // one step.
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_TeamInfo, false);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_TeamEdit, false);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_CommonBag, false);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_StagePrepare, false);
    }

    /// <summary>
    /// 設定精靈動畫開關
    /// </summary>
    /// <param name="status"></param>
    public void SetArrowTweenStatus(bool status)
    {
        if (status)
        {
            // Both tween arrays are walked with the length of ArrowTweenHeight, so
            // ArrowTweenPosition must be at least as long. Resetting before PlayForward restarts
            // each arrow animation from its start every time it is switched on.
            for (int i = 0; i < ArrowTweenHeight.Length; i++)
            {
                ArrowTweenHeight[i].ResetToBeginning();
                ArrowTweenHeight[i].PlayForward();

                ArrowTweenPosition[i].ResetToBeginning();
                ArrowTweenPosition[i].PlayForward();

                ArrowTweenHeight[i].gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < ArrowTweenHeight.Length; i++)
            {
                // Turning off only deactivates the height tween's object; the position tweens are
                // not stopped here.
                ArrowTweenHeight[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 點選編輯隊伍卡片
    /// </summary>
    public void SimpleCharacterCardOnClick(int index)
    {
        // Index 0 maps to FirstChar and 1 to SecondChar; any other value, including out-of-range
        // ones, reads ThirdChar.
        UInt64 charID = 0;
        if (index == 0)
        {
            charID = GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar;
        }
        else if (index == 1)
        {
            charID = GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar;
        }
        else
        {
            charID = GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar;
        }

        // The active character selection in TeamEditHandle is cleared before showing info. For an
        // empty slot (ID 0) nothing else happens.
        TeamEditHandle.Instance.SetActiveCharacterData(TeamEditHandle.ActiveTeamType.None, 0);
        if (charID != 0)
        {
            CharacterInfoHandle.Instance.SetCharacterInformation(GameNetwork.LocalPlayer.GetCharacter(charID));
        }

    }

    private void Awake()
    {
        // Set here so the Instance getter does not create a second panel once this object is
        // alive.
        _instance = this;
        // This runs in Awake so the cloned buttons exist before Start subscribes click handlers to
        // every TeamNumberButtonHandle entry.
        CreateTeamMemberButtonList();
    }

	// Use this for initialization
	private void Start ()
    {
        // The cards and the place sprites for the same slot both route to TeamMemberButtonOnClick,
        // which receives the clicked object and forwards it as-is.
        for (int i = 0; i < TeamNumberButtonHandle.Length; i++)
        {
            UIEventListener.Get(TeamNumberButtonHandle[i].gameObject).onClick += TeamNumberButtonOnClick;
        }

        TeamMemberCardHandle[0].SimpleCharacterCardOnClickCallBack += TeamMemberButtonOnClick;
        TeamMemberCardHandle[1].SimpleCharacterCardOnClickCallBack += TeamMemberButtonOnClick;
        TeamMemberCardHandle[2].SimpleCharacterCardOnClickCallBack += TeamMemberButtonOnClick;
        UIEventListener.Get(PlaceCharacterSpriteGameObject[0].gameObject).onClick += TeamMemberButtonOnClick;
        UIEventListener.Get(PlaceCharacterSpriteGameObject[1].gameObject).onClick += TeamMemberButtonOnClick;
        UIEventListener.Get(PlaceCharacterSpriteGameObject[2].gameObject).onClick += TeamMemberButtonOnClick;

        UIEventListener.Get(PVETeamEditorButtonHandle.gameObject).onClick += PVETeamEditorButtonOnClick;
        UIEventListener.Get(PVPTeamEditorButtonHandle.gameObject).onClick += PVPTeamEditorButtonOnClick;

        // This subscription drives every redraw of the troop title, bonuses and members.
        GameNetwork.LocalPlayer.OnCurrentTroopInfoChanged += OnCurrentTroopInfoChanged;
        // With _teamNumber at -1, this always selects troop 0 and sets it as the local player's
        // current troop.
        SwitchTeam(0);
        
	}

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// 反訂閱事件
    /// </summary>
    private void OnDestroy()
    {
        // Each subscription made in Start is removed here, so the local player's event and the UI
        // listeners no longer hold delegates into this destroyed component.
        for (int i = 0; i < TeamNumberButtonHandle.Length; i++)
        {
            UIEventListener.Get(TeamNumberButtonHandle[i].gameObject).onClick -= TeamNumberButtonOnClick;
        }

        TeamMemberCardHandle[0].SimpleCharacterCardOnClickCallBack -= TeamMemberButtonOnClick;
        TeamMemberCardHandle[1].SimpleCharacterCardOnClickCallBack -= TeamMemberButtonOnClick;
        TeamMemberCardHandle[2].SimpleCharacterCardOnClickCallBack -= TeamMemberButtonOnClick;
        UIEventListener.Get(PlaceCharacterSpriteGameObject[0].gameObject).onClick -= TeamMemberButtonOnClick;
        UIEventListener.Get(PlaceCharacterSpriteGameObject[1].gameObject).onClick -= TeamMemberButtonOnClick;
        UIEventListener.Get(PlaceCharacterSpriteGameObject[2].gameObject).onClick -= TeamMemberButtonOnClick;

        UIEventListener.Get(PVETeamEditorButtonHandle.gameObject).onClick -= PVETeamEditorButtonOnClick;
        UIEventListener.Get(PVPTeamEditorButtonHandle.gameObject).onClick -= PVPTeamEditorButtonOnClick;

        GameNetwork.LocalPlayer.OnCurrentTroopInfoChanged -= OnCurrentTroopInfoChanged;
    }

    private void Update()
    {
    }

    // ---- Event on Click ---- //
    private void TeamNumberButtonOnClick(GameObject gameObject)
    {
        // The troop index is found by matching the clicked object against the button array; the
        // first match wins. A click from an object not in the array does nothing.
        for (int i = 0; i < TeamNumberButtonHandle.Length; i++)
        {
            if (TeamNumberButtonHandle[i].gameObject == gameObject)
            {
                SwitchTeam(i);
                break;
            }
        }
    }

    /// <summary>
    /// 點選進入PVE編輯隊伍介面
    /// </summary>
    /// <param name="gameObject"></param>
    private void PVETeamEditorButtonOnClick(GameObject gameObject)
    {
        // Order: the team edit UI is opened before SetStageFunction switches this panel to
        // PVETeamEdit. That switch hides both editor buttons and clears the level name.
        UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit,true);
        TeamEditHandle.Instance.OpenPVETeamEditUI();
        SetStageFunction(StageFunctionTitle.PVETeamEdit);
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.TeamEdit);
    }

    private void PVPTeamEditorButtonOnClick(GameObject gameObject)
    {
        // The local player's PVP defence troop is set before returning to the previously shown UI
        // and opening the PVP main screen.
        GameNetwork.LocalPlayer.SetPVPDefenceTroop();
        UIManager.Instance.OpenUI(UIManager.Instance.LastUI ,true);
        PVPMainFunctionHandle.Instance.OpenPVPMainFunctionUI();
    }

    /// <summary>
    /// 點選隊伍成員按鍵
    /// </summary>
    /// <param name="gameObject"></param>
    private void TeamMemberButtonOnClick(GameObject gameObject)
    {
        // Reads the static instance rather than this object. Clicks are ignored while the panel is
        // inactive and while in StagePrepare mode, so member slots are only editable in the two
        // team edit modes.
        if (_instance.gameObject.activeSelf)
        {
            if (_stageFunctionTitle == StageFunctionTitle.PVETeamEdit || _stageFunctionTitle == StageFunctionTitle.PVPTeamEdit)
            {
                LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.TeamEdit);
                TeamEditHandle.Instance.MemberButtonBeenClicked(gameObject); 
            }
        }
    }
    // ---- Event on Click ---- //
    private void OnCurrentTroopInfoChanged(ClientPlayer.TroopInfo oldTroop, ClientPlayer.TroopInfo newTroop)
    {
        // The lobby 3D model is hidden before the redraw. The title uses the stored _teamNumber,
        // not an index taken from newTroop.
        LobbyCenterDragAreaHandle.Instance.SetLobby3DModelVisible(false);
        DisplayTeamInfo(_teamNumber);
        // The bag is refreshed in both edit modes here, unlike OnTroopChanged, which refreshes
        // only for PVE editing.
        if (_stageFunctionTitle == StageFunctionTitle.PVETeamEdit || _stageFunctionTitle == StageFunctionTitle.PVPTeamEdit)
        {
            CommonBagHandle.Instance.RefreshBagList();
        }
    }

    /// <summary>
    /// 換隊事件
    /// </summary>
    /// <param name="troopIndex"></param>
    private void OnTroopChanged(byte troopIndex)
    {
        LobbyCenterDragAreaHandle.Instance.SetLobby3DModelVisible(false);
        // The 3D model is hidden even when the index is unchanged, because the early return comes
        // after it.
        if (troopIndex == _teamNumber)
        {
            return;
        }
        _teamNumber = troopIndex;

        DisplayTeamInfo(_teamNumber);
        // The bag list is refreshed only for PVE team editing; PVP editing and stage prepare skip
        // it.
        if (_stageFunctionTitle == StageFunctionTitle.PVETeamEdit)
        {
            CommonBagHandle.Instance.RefreshBagList();
        }
    }

    private void SetTeamMemberData(PlayerCharacter playerCharacter)
    {
        // The card slot is chosen by comparing the character ID with the current troop's three IDs
        // in order. If the same ID sits in two slots, only the earlier slot is filled. If it
        // matches none, nothing is drawn.
        if (playerCharacter.CharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar)
        {
            SetTeamMemberIcon(0, playerCharacter);
            SetTeamMemberInfo(0, playerCharacter);
        }
        else if (playerCharacter.CharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar)
        {
            SetTeamMemberIcon(1, playerCharacter);
            SetTeamMemberInfo(1, playerCharacter);
        }
        else if (playerCharacter.CharacterID == GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar)
        {
            SetTeamMemberIcon(2, playerCharacter);
            SetTeamMemberInfo(2, playerCharacter);
        }
    }

    /// <summary>
    /// 設定隊伍獎勵標題
    /// </summary>
    private void SetTeamBounsDataTitle()
    {
    }

    /// <summary>
    /// 設定關卡功能標題
    /// </summary>
    /// <param name="stageFunctionTitle"></param>
    private void SetStageFunctionTitle(StageFunctionTitle stageFunctionTitle)
    {
        switch (stageFunctionTitle)
        {
            case StageFunctionTitle.StagePrepare:
                FunctionTitleSprite.spriteName = UICommon.Instance.StagePrepareTitle;
                break;
            case StageFunctionTitle.PVETeamEdit:
                FunctionTitleSprite.spriteName = UICommon.Instance.PVETeamEditTitle;
                break;
            case StageFunctionTitle.PVPTeamEdit:
                FunctionTitleSprite.spriteName = UICommon.Instance.PVPTeamEditTitle;
                break;
            // Reached only for values outside the three named members, such as 0; it falls back to
            // the field's prepare title sprite name.
            default:
                FunctionTitleSprite.spriteName = _stagePrepareTitle;
                break;
        }
    }

    /// <summary>
    /// 顯示關卡進度名稱
    /// </summary>
    /// <param name="levelName"></param>
    private void SetStageLevelName(string levelName)
    {
        StageLevelNameLabel.text = levelName;
    }

    /// <summary>
    /// 創建隊伍成員按鍵清單
    /// </summary>
    private void CreateTeamMemberButtonList()
    {
        // Nothing is cloned when slot 0 is unassigned, leaving slots 1 and 2 as set in the
        // inspector.
        if (TeamNumberButtonHandle[0] != null)
        {
            // Each copy is made from the slot 0 button, so all buttons share its look, parent and
            // scale.
            for (int i = 1; i < TeamNumberButtonHandle.Length; i++)
            {
                GameObject tmpGameObject = Instantiate(TeamNumberButtonHandle[0].gameObject) as GameObject;
                TeamNumberButtonHandle[i] = tmpGameObject.GetComponent<UIButtonHandle>();
                CustomizeMemberButton(TeamNumberButtonHandle[i], i);
            }
        }
    }

    /// <summary>
    /// 客製化按鍵
    /// </summary>
    /// <param name="memberButtonHandle"></param>
    /// <param name="listIndexOfButton"></param>
    private void CustomizeMemberButton(UIButtonHandle memberButtonHandle, int listIndexOfButton)
    {
        // Offset grows linearly with the slot: with a step of 90, slot 1 sits at +90 on x and slot
        // 2 at +180, both relative to slot 0's local position.
        Vector3 customizePosition = TeamNumberButtonHandle[0].transform.localPosition + new Vector3(_teamNumberButtonPositionXDistance, 0, 0) * listIndexOfButton;
        UIManager.Instance.SetParent(memberButtonHandle.gameObject, TeamNumberButtonHandle[0].transform.parent.gameObject, customizePosition, TeamNumberButtonHandle[0].transform.localScale);

        // The label shows a 1-based number, so slot 2 reads "3".
        memberButtonHandle.gameObject.GetComponentInChildren<UILabel>().text = (listIndexOfButton + 1).ToString();
        memberButtonHandle.SetPress();
        // Copies start pressed and inactive. SwitchTeam later sets the selected button to normal
        // and the rest to pressed, but it does not activate them.
        memberButtonHandle.gameObject.SetActive(false);
    }

    /// <summary>
    /// 切換隊伍
    /// </summary>
    /// <param name="teamNum">teamNum為0~2</param>
    private void SwitchTeam(int teamNum)
    {
        // Reselecting the current troop returns before touching buttons or the local player's
        // current troop.
        if (teamNum == _teamNumber)
        {
            return;
        }
        // Stored before SetCurrentTroop, so any troop-change handler that reads _teamNumber, such
        // as OnCurrentTroopInfoChanged, sees the new index.
        _teamNumber = teamNum;
        for (int i = 0; i < TeamNumberButtonHandle.Length; i++)
        {
            if (i == _teamNumber)
            {
                TeamNumberButtonHandle[i].SetNormal();
                // The button index becomes the troop index, narrowed to a byte; indices 0 to 2 fit
                // without loss.
                GameNetwork.LocalPlayer.SetCurrentTroop((byte)i);
            }
            else
            {
                TeamNumberButtonHandle[i].SetPress();
            }
        }

        SetTeamBounsDataTitle();
    }

    private void DisplayTeamInfo(int teamNum)
    {
        // The title, bonuses and members are rebuilt together from the local player's current data
        // each time.
        ChangeTeamTitle(teamNum);
        ChangeTeamBouns();
        ChangeTeamCharacter();
    }

    private void ChangeTeamTitle(int teamNum)
    {
        TeamNumberInfoLabel.text = LoadTitleFromData(teamNum);
    }

    private void ChangeTeamBouns()
    {
        // Label i shows bonus i. With three labels, indices 0 to 2 map onto BounsData, and a label
        // past index 2 would get an empty string.
        for (int i = 0; i < TeamBounsDataValueLabel.Length; i++)
        {
            TeamBounsDataValueLabel[i].text = LoadBounsData(i);
        }
    }

    private void ChangeTeamCharacter()
    {
        // An ID of 0 marks an empty slot and clears both the card and the info block. Otherwise
        // the character is looked up and placed by SetTeamMemberData.
        if (GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar == 0)
        {
            TeamMemberCardHandle[0].SetEmpty();
            TeamMemberInfoHandle[0].SetEmpty();
        }
        else
        {
            SetTeamMemberData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar));
        }

        if (GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar == 0)
        {
            TeamMemberCardHandle[1].SetEmpty();
            TeamMemberInfoHandle[1].SetEmpty();
        }
        else
        {
            SetTeamMemberData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar));
        }

        if (GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar == 0)
        {
            TeamMemberCardHandle[2].SetEmpty();
            TeamMemberInfoHandle[2].SetEmpty();
        }
        else
        {
            SetTeamMemberData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar));
        }
    }
    /// <summary>
    /// 設置隊伍成員圖像
    /// </summary>
    /// <param name="memberIndex"></param>
    /// <param name="playerCharacter"></param>
    private void SetTeamMemberIcon(int memberIndex, PlayerCharacter playerCharacter)
    {
        TeamMemberCardHandle[memberIndex].SetSimpleCharacterCardData(playerCharacter.CharactersAttribute);
    }


    /// <summary>
    /// 設置隊伍成員資訊
    /// </summary>
    /// <param name="memberIndex"></param>
    /// <param name="playerCharacter"></param>
    private void SetTeamMemberInfo(int memberIndex, PlayerCharacter playerCharacter)
    {
        TeamMemberInfoHandle[memberIndex].SetSimpleCharacterInfo(playerCharacter);
    }


    /// <summary>
    /// 載入隊伍獎勵資料
    /// </summary>
    /// <param name="bounsType"></param>
    /// <returns></returns>
    private string LoadBounsData(int bounsType)
    {
        // An empty string is returned when the matching bonus attribute is null or the index is
        // not a BounsData value.
        string bounsValue = String.Empty;
        switch (bounsType)
        {
            case (int)BounsData.StarBouns:
                if (GameNetwork.LocalPlayer.StarsBonusAttribute != null)
                {
                    bounsValue = GameNetwork.LocalPlayer.StarsBonusAttribute.Comment;
                }
                break;
            case (int)BounsData.AbilityTypeBouns:
                if (GameNetwork.LocalPlayer.NormalBonusAttribute != null)
                {
                    bounsValue = GameNetwork.LocalPlayer.NormalBonusAttribute.Comment;
                }
                break;
            case (int)BounsData.SpecialBonus:
                if (GameNetwork.LocalPlayer.SpecialBonusAttribute != null)
                {
                    bounsValue = GameNetwork.LocalPlayer.SpecialBonusAttribute.Comment;
                }
                break;
            default:
                break;
        }
        return bounsValue;
    }

    /// <summary>
    /// 載入隊伍標題
    /// </summary>
    /// <param name="teamNum"></param>
    /// <returns></returns>
    private string LoadTitleFromData(int teamNum)
    {
        // Fixed titles for troops 0 to 2. Any other index, including the initial -1, gives an
        // empty title.
        switch (teamNum)
        {
            case 0:
                return "《第一戰隊》";
            case 1:
                return "《第二戰隊》";
            case 2:
                return "《第三戰隊》";
            default:
                return string.Empty;
        }
    }
}
