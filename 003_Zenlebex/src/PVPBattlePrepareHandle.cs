/*
 * Drives the PVP preparation screen: troop tabs for the local player, three cards and bonus texts
 * for the own troop and for the opponent, a per-character AI mode, and buttons for the team editor
 * and the challenge. Awake clones tab buttons up to the server's troop limit. Start wires every
 * click handler and selects troop 0 through SwitchTeam, which sets the local player's current
 * troop. The troop-change event subscribed in Start then redraws the own side through
 * DisplayTeamInfo, while OpenPVPBattlePrepareUI draws the opponent side. The selected index
 * _teamNumber, the AItype bytes and UICommon's local character array are shared by these steps.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common.Class;

public class PVPBattlePrepareHandle : MonoBehaviour 
{
	#region 全域變數宣告

    // 隊伍分頁Grid
    public UIGrid TabsGrid;

    // 努力加成GameObject button
    public GameObject SelfPartyIncreaseTipButtonHandle;

    // 自己的Party名稱
    public UILabel SelfTeamTitle;

    // 對手的努力加成button
    public UIButtonHandle EnemyPartyIncreaseTipButtonHandle;

    // 對手的Party名稱 
    public UILabel EnemyTeamLabel;

    // 說明panel
    public UIPanel PartyIncreaseInfoGroup;

    /// <summary>
    /// Info pop-ups shown and hidden by the two bonus tip buttons; each click flips the active
    /// state.
    /// </summary>
    public GameObject SelfPartyIncreaseInfo;
    public GameObject EnemyPartyIncreaseInfo;

    // 攻隊編成 button
    public UIButtonHandle PVETeamEditButtonHandle;

    // 開始挑戰
    public UIButtonHandle SartChallengeButtonHandle;

    // 自己加成文字(三格)
    public UILabel[] SelfTeamBounsDataTitleLabel = new UILabel[3];
    /// <summary>
    /// The index of a value label is its bonus type: 0 is the star bonus, 1 the ability type bonus
    /// and 2 the special bonus, matching the cases in LoadBounsData.
    /// </summary>
    public UILabel[] SelfTeamBounsDataValueLabel = new UILabel[3];

    /// <summary>
    /// Indexed by the slot that GetCharacterInTroopIndex returns for the current troop, not by the
    /// First, Second or Third order of the troop info.
    /// </summary>
    public CharCardInfoHandle[] SelfTeamMember = new CharCardInfoHandle[3];

    // 對手加成文字(三格)
    public UILabel[] EnemyTeamBounsDataTitleLabel = new UILabel[3];
    public UILabel[] EnemyTeamBounsDataValueLabel = new UILabel[3];

    /// <summary>
    /// Opponent cards, indexed in the same order as UICommon.Instance.PVPEnemyPlayers.
    /// </summary>
    public CharCardInfoHandle[] EnemyTeamMember = new CharCardInfoHandle[3];

    /// <summary>
    /// Assigned in Awake and read through Instance.
    /// </summary>
    private static PVPBattlePrepareHandle _instance;

    /// <summary>
    /// The first entry is the template that CreateTeamMemberButtonList clones. A tab's position in
    /// this list is the troop number passed to SwitchTeam.
    /// </summary>
    public List<UIButtonHandle> TeamTabList = new List<UIButtonHandle>();

    /// <summary>
    /// Selected troop index. The value -1 means nothing is selected yet, so the first SwitchTeam(0)
    /// is not skipped by its same-team check.
    /// </summary>
    private int _teamNumber = -1;

    //隊伍號碼按鈕間的X距離
    private int _teamNumberButtonPositionXDistance = 90;

    /// <summary>
    /// AI mode byte for each troop slot, sent to the server with the troop's character list. Its
    /// length of three bounds every slot index used with it.
    /// </summary>
    private byte[] AItype = new byte[3];
    /// <summary>
    /// Tab count, recorded in Awake before the clones are added and again in OnEnable.
    /// </summary>
    private int _teamTabsCount=1;

    #endregion

    #region 自定義型別

    /// <summary>
    /// The values mirror the integer bonus types 0 to 2 that SetTeamBouns passes to LoadBounsData.
    /// </summary>
    private enum BounsData
    { 
        StarBouns=0,
        AbilityTypeBouns=1,
        SpecialBonus=2
    }
    /// <summary>
    /// Selects which side DisplayTeamInfo, SetTeamBouns, LoadBounsData and ChangeTeamCharacter work
    /// on.
    /// </summary>
    private enum TeamMode
    {
        SelfTeam=0,
        EnemyTeam=1
    }
    #endregion


    #region 屬性

    public static PVPBattlePrepareHandle Instance
    {
        get
        {
            // Before Awake has run, the first read searches the scene once and caches the result.
            // That result is null if no such component is loaded.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPBattlePrepareHandle)) as PVPBattlePrepareHandle;
            }
            return _instance;
        }
    }

	#endregion

	#region 方法

	// 開啟PVP備戰室
	public void OpenPVPBattlePrepareUI()
	{
		//顯示對手資訊
        DisplayTeamInfo(TeamMode.EnemyTeam);

		//將英雄選單設為PVP備戰室
		LobbyUpperFunctionListHandle.Instance.SetSystemStatus( LobbyUpperFunctionListHandle.LobbySystemType.PVPBattlePrepare );
	}


	// 關閉PVP備戰室
	public void HidePVPBattlePrepare()
	{
	}


    // 設定AI模式
	public void SetAIMode( ulong charID, byte AIMode, Action<AITypeEnum> callBack )
	{
        // Maps the character ID to its slot in the selected troop, so _teamNumber must already be
        // set by SwitchTeam. A slot outside 0 to 2 makes the AItype write throw
        // IndexOutOfRangeException.
        int charIndex = GameNetwork.LocalPlayer.GetCharacterInTroopIndex( this._teamNumber, charID );

        this.AItype[charIndex]=AIMode;

        // Sends all three cached AI bytes with the troop's character list, so the changed slot
        // travels together with the unchanged ones.
        Server.Agent.ReqSetCharAIType(GameNetwork.LocalPlayer.CurrentTroopInfo.CharList, this.AItype);

        // Copies the change into the shared PVP character array and republishes that array, so a
        // later challenge passes the new mode on to StageManager. The byte is converted to the
        // enum through int.
        UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[charIndex].AIType = (AITypeEnum)(int)this.AItype[charIndex];
        UICommon.Instance.SetPVPLocalPlayer(UICommon.Instance.LocalPlayerPVPPlayerCharacterArr);
        // The callback runs as soon as the request has been issued and receives the requested
        // mode.
        callBack((AITypeEnum)AIMode);
    }
    #endregion

    #region 初始化


    private void Awake()
    {
        // Assigning the instance here lets other components reach it from their Start without a
        // scene search.
        _instance = this;
        // Counts only the tabs placed in the scene, because the clones below have not been added
        // yet.
        this._teamTabsCount = TeamTabList.Count;
        // Runs before Start, so the cloned tabs already exist when Start attaches click handlers
        // to every entry of TeamTabList.
        CreateTeamMemberButtonList();
    }

    private void OnEnable()
    {
        // Repositions the grid whenever the selected index differs from the tab count, which
        // includes the first enable while _teamNumber is still -1, and then records the count.
        if (this._teamNumber != TeamTabList.Count)
        {
            TabsGrid.Reposition();
            this._teamTabsCount = TeamTabList.Count;
        }
    }

    private void Start()
    {
        for (int i = 0; i < TeamTabList.Count; i++)
        {
            // Every tab, including the clones made in Awake, shares one handler that finds the
            // tab's index by comparing objects.
            UIEventListener.Get(TeamTabList[i].gameObject).onClick += TeamNumberButtonOnClick;
        }
        // The own side is redrawn through this event, not directly by SwitchTeam.
        GameNetwork.LocalPlayer.OnCurrentTroopInfoChanged += OnCurrentTroopInfoChanged;
        UIEventListener.Get(PVETeamEditButtonHandle.gameObject).onClick += PVETeamEditorButtonOnClick;
        UIEventListener.Get(SartChallengeButtonHandle.gameObject).onClick += ChallengeButtonOnClick;
        UIEventListener.Get(SelfPartyIncreaseTipButtonHandle.gameObject).onClick += SelfPartyIncreaseTipButtonOnClick;
        UIEventListener.Get(EnemyPartyIncreaseTipButtonHandle.gameObject).onClick += EnemyPartyIncreaseTipButtonOnClick;

        // 預設選第一隊
        this.SwitchTeam(0);

        // 努力加成說明視窗Panel遮罩初始化
        this.PartyIncreaseInfoGroup.depth = 49;

        //努力加成文字
        SetTeamBounsDataTitle( SelfTeamBounsDataTitleLabel );
        SetTeamBounsDataTitle( EnemyTeamBounsDataTitleLabel );
    }

    private void OnDestroy()
    {
        // Removes every handler that Start added. The troop event belongs to
        // GameNetwork.LocalPlayer, outside this object, so it has to be detached here as well.
        for (int i = 0; i < TeamTabList.Count; i++)
        {
            UIEventListener.Get(TeamTabList[i].gameObject).onClick -= TeamNumberButtonOnClick;
        }
        UIEventListener.Get(PVETeamEditButtonHandle.gameObject).onClick -= PVETeamEditorButtonOnClick;
        UIEventListener.Get(SartChallengeButtonHandle.gameObject).onClick -= ChallengeButtonOnClick;
        UIEventListener.Get(SelfPartyIncreaseTipButtonHandle.gameObject).onClick -= SelfPartyIncreaseTipButtonOnClick;
        UIEventListener.Get(EnemyPartyIncreaseTipButtonHandle.gameObject).onClick -= EnemyPartyIncreaseTipButtonOnClick;
        GameNetwork.LocalPlayer.OnCurrentTroopInfoChanged -= OnCurrentTroopInfoChanged;
    }
    #endregion

    #region 循環方法

    private void Update()
    {
    }

    #endregion

    #region 事件

    // 戰隊編號按鈕
    private void TeamNumberButtonOnClick(GameObject gameObject)
    {
        // The clicked tab's position in TeamTabList is its troop number, and the loop stops at the
        // first match.
        for (int i = 0; i < TeamTabList.Count; i++)
        {
            if (TeamTabList[i].gameObject == gameObject)
            {
                //選隊伍
                SwitchTeam(i);

                break;
            }
        }
    }

    //挑戰
    private void ChallengeButtonOnClick(GameObject gameObject)
    {
        // Everything after this line runs in the reply callback, once the opponent's info and
        // characters have arrived for OpponentMemberID.
        Server.Agent.ReqPvPInfo(UICommon.Instance.OpponentMemberID, (PvPInfoData pvpInfoData, CharInfoData[] opponentChar) =>
        {
            UICommon.Instance.OpponentPlayerInfoData = pvpInfoData;
            // The local side comes from the shared array that GetCharInfoData and SetAIMode fill,
            // so empty troop slots are passed as null entries.
            StageManager.Instance.SetPVPEnemyPlayer(UICommon.Instance.LocalPlayerPVPPlayerCharacterArr, opponentChar);

            // Passes PvPManager's rank-challenge flag and the opponent's member ID from the reply.
            // The cached opponent array is cleared only when entry succeeds, so a failed attempt
            // keeps it.
            GameNetwork.EnterPVP(
                PvPManager.Instance.BeRankChallenge,
                99999999,
                pvpInfoData.MemberID,
                delegate(bool success)
                {
                    if (success)
                    {
                        UICommon.Instance.OpponentPVPDataArr = null;
                    }
                }
                );
        });
    }

    //我方的加號按鈕
    private void SelfPartyIncreaseTipButtonOnClick(GameObject gameObject)
    {
        // Each click flips the pop-up, so a second click hides it again.
        this.SelfPartyIncreaseInfo.SetActive(!this.SelfPartyIncreaseInfo.activeSelf);
    }

    private void EnemyPartyIncreaseTipButtonOnClick(GameObject gameObject)
    {
        this.EnemyPartyIncreaseInfo.SetActive( !this.EnemyPartyIncreaseInfo.activeSelf );
    }

	/// <summary>
	/// Runs whenever the local player's current troop changes. It hides the lobby 3D model before
	/// the own side is redrawn.
	/// </summary>
	private void OnCurrentTroopInfoChanged( ClientPlayer.TroopInfo oldTroop, ClientPlayer.TroopInfo newTroop )
	{
		//關閉3D Model
		LobbyCenterDragAreaHandle.Instance.SetLobby3DModelVisible(false);

        this.DisplayTeamInfo(TeamMode.SelfTeam);
    }
    


    // 設定隊員資訊
    private void SetTeamMemberData(PlayerCharacter playerCharacter)
    {
		// The slot comes from the troop lookup, so the card matches the character's position in
		// the troop. The second argument is true here, while empty slots pass false.
		int i = GameNetwork.LocalPlayer.GetCharacterInTroopIndex( this._teamNumber, playerCharacter.CharacterID );
		SelfTeamMember[i].SetCharData( playerCharacter, true );
    }

    /// <summary>
    /// 取得角色資料
    /// </summary>
    /// <param name="playerChar"></param>
    private void GetCharInfoData(PlayerCharacter playerChar)
    {
        // Called right after SetTeamMemberData for the same character. It stores the character in
        // the shared array at the same slot, caches its AI byte for later SetAIMode requests,
        // updates the card's AI display and republishes the array.
        int i= GameNetwork.LocalPlayer.GetCharacterInTroopIndex( this._teamNumber, playerChar.CharacterID );
        UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[i]=playerChar;
        this.AItype[i]=(byte)(int)playerChar.AIType;
        SelfTeamMember[i].SetAIMode(playerChar.AIType);
        UICommon.Instance.SetPVPLocalPlayer(UICommon.Instance.LocalPlayerPVPPlayerCharacterArr);
    }

    //Party 編成按鈕 (SartSet)
    private void PVETeamEditorButtonOnClick(GameObject gameObject)
    {
		//開啟Party編輯
		UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit,true);

		TeamEditHandle.Instance.OpenPVETeamEditUI();

		//把選單設為Party編輯
		LobbyUpperFunctionListHandle.Instance.SetSystemStatus( LobbyUpperFunctionListHandle.LobbySystemType.TeamEdit );
    }

    //set SetTeamBounsDataTitle (左下加乘文字說明)
    private void SetTeamBounsDataTitle( UILabel[] teamBounsTitleLabel )
    {
    }


    //Team按鈕Click
    private void SwitchTeam(int teamNum)
    {
        // Choosing the troop that is already selected does nothing, so no troop change is sent.
        // Example: Start calls SwitchTeam(0) while _teamNumber is -1, so the call proceeds; a
        // later click on tab 0 returns here.
        if (teamNum == this._teamNumber)
        {
            return;
        }

        this._teamNumber = teamNum;
        
        for (int i = 0; i < TeamTabList.Count; i++)
        {           
            // The selected tab is shown with SetNormal and every other tab with SetPress. Only the
            // selected index calls SetCurrentTroop, with the index cast to byte.
            if (i == this._teamNumber)
            {
                //選中的隊伍設NOR
                TeamTabList[i].SetNormal();
                GameNetwork.LocalPlayer.SetCurrentTroop((byte)i);
            }
            else
            {
                //設PRESS
                TeamTabList[i].SetPress();
            }   
         }
    }



    // 角色編號切換按鈕集合
    private void CreateTeamMemberButtonList()
    {
        // 根據Server最大編隊數量產生選隊的button
        for (int i = 0; i < Server.Agent.MaxTroopAmount; i++)
        {
            // Clones only while the list is shorter than the server maximum. Example: one tab in
            // the scene and MaxTroopAmount 4 give clones on the first three passes, labelled 2, 3
            // and 4, and the fourth pass adds nothing.
            if ( TeamTabList.Count < Server.Agent.MaxTroopAmount )
            {
                // Needs at least one tab in the scene to serve as the template. The label is set
                // from the count before the Add, which keeps the numbering one-based.
                GameObject button = UIManager.Instance.DuplicateGameObjectAndInit(TeamTabList[0].gameObject);

				UIButtonHandle buttonHandImag = button.GetComponent<UIButtonHandle>();
				UILabel buttonLabel = button.GetComponentInChildren<UILabel>();

				//修正按鈕數字
                buttonLabel.text= (this.TeamTabList.Count + 1).ToString();

				this.TeamTabList.Add(buttonHandImag);
            }
        }
    }


    //設定戰隊的Party資訊
    //加成
    private void DisplayTeamInfo( TeamMode teamMode)
    {
        // Fills the bonus labels before the cards; both steps read the side chosen by teamMode.
        SetTeamBouns(teamMode);
        ChangeTeamCharacter(teamMode);
    }

    // 設定角色AI模式
    private void SetChatacterAIMode(UIButtonHandle[] modeButtons, UILabel AITypeComment, AITypeEnum type)
    {
        // Resets every button first, so at most one stays pressed. Attack, Defence and Support
        // press buttons 0, 1 and 2 and take their description from BuffsAttributeData. Any other
        // type leaves all buttons normal and the label unchanged.
        for (int i = 0; i < modeButtons.Length; i++)
        {
            modeButtons[i].SetNormal();
        }

        switch (type)
        {
            case AITypeEnum.Attack:
                AITypeComment.text = BuffsAttributeData.Data[10000040].Comment;
                modeButtons[0].SetPress();
                break;
            case AITypeEnum.Defence:
                AITypeComment.text = BuffsAttributeData.Data[10000041].Comment;
                modeButtons[1].SetPress();
                break;
            case AITypeEnum.Support:
                AITypeComment.text = BuffsAttributeData.Data[10000042].Comment;
                modeButtons[2].SetPress();
                break;
            default:
                break;
        }       
    }
    #endregion

    #region 戰隊加頒頒獎

    private void SetTeamBouns(TeamMode teamMode)
    {
        if (teamMode == TeamMode.SelfTeam)
        {
            // The label index i is passed as the bonus type, so slot 0 shows the star bonus, slot
            // 1 the ability type bonus and slot 2 the special bonus.
            for (int i = 0; i < this.SelfTeamBounsDataValueLabel.Length; i++)
            {
                this.SelfTeamBounsDataValueLabel[i].text = LoadBounsData(i,teamMode);
            }
        }
        else
        {
            // For each enemy label, GetPVPTeamBonus rebuilds the opponent's team data.
            for (int i = 0; i < this.EnemyTeamBounsDataValueLabel.Length; i++)
            {
                this.EnemyTeamBounsDataValueLabel[i].text = LoadBounsData(i,teamMode);
            }
        }
    }

    // 取得加乘資料
    private string LoadBounsData(int bounsType,TeamMode teamMode)
    {
        // Returns an empty string for a missing attribute, a null enemy array or a type outside 0
        // to 2, which leaves the label blank.
        string data = string.Empty;
        if (teamMode == TeamMode.SelfTeam)
        {
            switch (bounsType)
            {
                case 0:
                    // The own side reads bonus attributes the local player already holds, instead
                    // of computing them here.
                    if (GameNetwork.LocalPlayer.StarsBonusAttribute != null)
                    {
                        data = GameNetwork.LocalPlayer.StarsBonusAttribute.Comment;
                    }
                    break;
                case 1:
                    if (GameNetwork.LocalPlayer.NormalBonusAttribute != null)
                    {
                        data = GameNetwork.LocalPlayer.NormalBonusAttribute.Comment;
                    }
                    break;
                case 2:
                    if (GameNetwork.LocalPlayer.SpecialBonusAttribute != null)
                    {
                        data = GameNetwork.LocalPlayer.SpecialBonusAttribute.Comment;
                    }
                    break;
            }
        }
        else
        {
            switch (bounsType)
            {
                case 0:
                    // The opponent's bonus is computed from UICommon's enemy array on every call.
                    if (UICommon.Instance.PVPEnemyPlayers != null)
                    {
                        data = this.GetPVPTeamBonus(UICommon.Instance.PVPEnemyPlayers, BounsData.StarBouns);
                    }
                    break;
                case 1:
                    if (UICommon.Instance.PVPEnemyPlayers != null)
                    {
                        data = this.GetPVPTeamBonus(UICommon.Instance.PVPEnemyPlayers, BounsData.AbilityTypeBouns);
                    }
                    break;
                case 2:
                    if (UICommon.Instance.PVPEnemyPlayers != null)
                    {
                        data = this.GetPVPTeamBonus(UICommon.Instance.PVPEnemyPlayers, BounsData.SpecialBonus);
                    }
                    break;
            }
        }
        return data;
    }

    #endregion

    #region 改變角色

    private void ChangeTeamCharacter(TeamMode teamMode)
    {
        if (teamMode == TeamMode.SelfTeam)
        {
            //如果角色是空陣列強制顯示empty角色卡
            if (GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar == 0)
            {
                // A character ID of 0 marks an empty slot. The card is cleared and the shared
                // array gets null at the fixed position, while filled slots are placed by the
                // troop-index lookup.
                this.SelfTeamMember[0].SetCharData(null, false);
                UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[0] = null;
            }
            else
            {
                // The same character is fetched twice: once for the card, and once for the shared
                // array and the AI cache.
                this.SetTeamMemberData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar)); //帶入角色的CharactersAttribute 至SelfTeamMember
                this.GetCharInfoData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.FirstChar));
            }

            //如果角色是空陣列強制顯示empty角色卡
            if (GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar == 0)
            {
                this.SelfTeamMember[1].SetCharData(null, false);
                UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[1] = null;
            }
            else
            {
                this.SetTeamMemberData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar));
                this.GetCharInfoData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.SecondChar));
            }

            //如果角色是空陣列強制顯示empty角色卡
            if (GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar == 0)
            {
                this.SelfTeamMember[2].SetCharData(null, false);
                UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[2] = null;
            }
            else
            {
                this.SetTeamMemberData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar));
                this.GetCharInfoData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentTroopInfo.ThirdChar));
            }
        }
        else
        {
            // Requires UICommon.Instance.PVPEnemyPlayers to hold at least three entries. A null
            // entry shows an empty card; otherwise the card shows the opponent's character and AI
            // mode.
            if ( UICommon.Instance.PVPEnemyPlayers[0] == null )
            {
                this.EnemyTeamMember[0].SetCharData(null, false);
            }
            else
            {
                this.EnemyTeamMember[0].SetCharData( UICommon.Instance.PVPEnemyPlayers[0].CharInfo, false );
                this.EnemyTeamMember[0].SetAIMode( UICommon.Instance.PVPEnemyPlayers[0].AIType );
            }

            if ( UICommon.Instance.PVPEnemyPlayers[1] == null )
            {
                this.EnemyTeamMember[1].SetCharData(null, false);
            }
            else
            {
                this.EnemyTeamMember[1].SetCharData( UICommon.Instance.PVPEnemyPlayers[1].CharInfo, false );
                this.EnemyTeamMember[1].SetAIMode( UICommon.Instance.PVPEnemyPlayers[1].AIType );
            }

            if ( UICommon.Instance.PVPEnemyPlayers[2] == null )
            {
                this.EnemyTeamMember[2].SetCharData(null, false);
            }
            else
            {
                this.EnemyTeamMember[2].SetCharData( UICommon.Instance.PVPEnemyPlayers[2].CharInfo, false );
                this.EnemyTeamMember[2].SetAIMode( UICommon.Instance.PVPEnemyPlayers[2].AIType );
            }
        }
    }
    #endregion

    #region 3人戰隊加成

    /// <summary>
    ///  3人戰隊加成 傳入不是null的character 來判斷
    /// </summary>
    /// <param name="players"> ClientPVPPlayer[]</param>
    /// <param name="bounsType">型態0:星數頒 1:屬性 2:特殊</param>
    /// <returns></returns>
    private string GetPVPTeamBonus(ClientPVPPlayer[] players, BounsData bounsType)
    {        
        // Three parallel lists hold one entry per player position, so index i in each list
        // describes the same teammate.
        List<uint> teamMateIDInfoList = new List<uint>();
        List<uint> abilityTypeInfoList = new List<uint>();
        List<byte> starsInfoList = new List<byte>();
        int memberAmount = players.Length;

        // Empty positions add 0 to every list, which keeps the positions aligned. Example: players
        // [A, null, C] give UIDs [A.UID, 0, C.UID] and stars [A.Stars, 0, C.Stars].
        for (int i = 0; i < memberAmount; i++)
        {
            if (players[i] != null)
            {
                CharactersAttributeData charactersAttributeData = players[i].CharacterAttribute;

                teamMateIDInfoList.Add(charactersAttributeData.UID);
                abilityTypeInfoList.Add((uint)charactersAttributeData.AbilityType);
                starsInfoList.Add(charactersAttributeData.Stars);
            }
            else
            {
                teamMateIDInfoList.Add(0);
                abilityTypeInfoList.Add(0);
                starsInfoList.Add(0);
            }
        }

        // All three lookups run on every call, even though only one result is returned. A null
        // result becomes an empty string below.
        TeamBonusAttributeData normalBonus = TeamBonusAttributeData.GetNormalBonusAttribute(abilityTypeInfoList);
        TeamBonusAttributeData starsBonus = TeamBonusAttributeData.GetStarsBonusAttribute(starsInfoList);
        TeamBonusAttributeData specialBonus = TeamBonusAttributeData.GetSpecialBonusAttribute(teamMateIDInfoList);
         
        // Any value other than StarBouns or AbilityTypeBouns falls through to the special bonus.
        if (bounsType == BounsData.StarBouns)
        {
            if (starsBonus != null)
            {
                return starsBonus.Comment;
            }
            else
            {
                return string.Empty;
            }
        }
        else if (bounsType == BounsData.AbilityTypeBouns)
        {
            if (normalBonus != null)
            {
                return normalBonus.Comment;
            }
            else
            {
                return string.Empty;
            }
        }
        else
        {
            if (specialBonus != null)
            {
                return specialBonus.Comment;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    #endregion
}
