using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

/// <summary>
/// UI values shared between screens: common texts and sprite names, the PvE buff choice, the
/// infinite-challenge levels, the PvP sides, and the screen the lobby opens on return. It sits on
/// the GameSystem object, added when the login scene starts.
/// </summary>
public class UICommon : MonoBehaviour
{
    /// <summary>
    /// Buff slots of the prepare screens, in slot order.
    /// </summary>
    public enum PVEBuffType
    {
        AttackBuff,
        DefenceBuff,
        AutoSkillBuff,
        RandomBuff,
        None,
    }

    /// <summary>
    /// One searched PvP opponent: its standing and, once asked for, its characters.
    /// </summary>
    public struct PVPOpponentInfoData
    {
        public PvPInfoData OpponentPVPInfoData;
        public CharInfoData[] OpponentCharInfoDataArr;
    }

    private static UICommon _instance;
    public static UICommon Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(UICommon)) as UICommon;
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    public string String_Level = "LV";
    public string String_Plus = "+";
    public string String_Subtract = "-";

    public string StagePrepareTitle = "Pic_StagePrepareTitle";
    public string PVETeamEditTitle = "Pic_PVETeamEditTitle";
    public string PVPTeamEditTitle = "Pic_PVPTeamEditTitle";
    public string AttackAIModeSprite = "Pic_AIMode_Attack";
    public string DefenceAIModeSprite = "Pic_AIMode_Defence";
    public string SupportAIModeSprite = "Pic_AIMode_Support";
    public string MedalSuccessSprite = "Pic_Medal_Success";
    public string MedalFailSprite = "Pic_Medal_Fail";

    public float PVPBattleDefaultTimeInSeconds = 180f;

    public int MaxLevel
    {
        get { return CharacterLevelAttributeData.MaxLevel; }
    }

    public ulong RandomBuffPrice
    {
        get { return ItemAttributeData.RandomBuffPrice; }
    }

    /// <summary>
    /// The lobby opens this screen when it is entered next; None opens the plain lobby.
    /// </summary>
    public UIManager.UIPanelType ReturnLobbyWillOpenUI = UIManager.UIPanelType.None;

    /// <summary>
    /// Buff choice of the last PvE stage entered, for a replay.
    /// </summary>
    public bool[] PVELatestBuffSelectStatus = new bool[4];
    public LevelModeAttributeData NextLevelAttribureData;

    public int NowChallengeLevelLastWave;
    public int NowDisplayChallengeLevelLastWave;

    public PvPInfoData LocalPlayerPVPInfoData;
    public PlayerCharacter[] LocalPlayerPVPPlayerCharacterArr;
    public PvPInfoData OpponentPlayerInfoData;
    public ulong OpponentMemberID;
    public PVPOpponentInfoData[] OpponentPVPDataArr;
    /// <summary>
    /// Both sides by troop slot; an empty slot is null.
    /// </summary>
    public ClientPVPPlayer[] PVPLocalPlayers = new ClientPVPPlayer[3];
    public ClientPVPPlayer[] PVPEnemyPlayers = new ClientPVPPlayer[3];

    private List<LevelModeAttributeData> _icStageList;
    /// <summary>
    /// The infinite-challenge levels, in table order.
    /// </summary>
    public List<LevelModeAttributeData> ICStageList
    {
        get
        {
            if (_icStageList == null)
            {
                _icStageList = new List<LevelModeAttributeData>();
                List<int>.Enumerator it = LevelModeAttributeData.GetAllInfChlLevelIDs();
                while (it.MoveNext())
                {
                    _icStageList.Add(LevelModeAttributeData.GetLevelModeAttribute(it.Current));
                }
            }
            return _icStageList;
        }
    }

    /// <summary>
    /// Gold the chosen buffs cost: the level's recommended items for slots 0 and 1 and the auto
    /// skill for slot 2. The random buff is paid when it is drawn.
    /// </summary>
    public ulong CountBuffConsumeMoney(bool[] buffStatus, LevelModeAttributeData levelData)
    {
        ulong money = 0;
        for (int i = 0; i < (int)PVEBuffType.RandomBuff && i < buffStatus.Length; i++)
        {
            ItemAttributeData itemData = GetBuffItem(i, levelData);
            if (buffStatus[i] && itemData != null)
            {
                money += itemData.Price;
            }
        }
        return money;
    }

    /// <summary>
    /// Gives the local player the chosen buffs; they take effect when the stage starts.
    /// </summary>
    public void ActivePVEBuff(bool[] buffStatus, int randomBuffID, LevelModeAttributeData levelData)
    {
        for (int i = 0; i < (int)PVEBuffType.RandomBuff && i < buffStatus.Length; i++)
        {
            ItemAttributeData itemData = GetBuffItem(i, levelData);
            if (buffStatus[i] && itemData != null)
            {
                GameNetwork.LocalPlayer.AddItemBuff(itemData.BuffID);
            }
        }
        GameNetwork.LocalPlayer.AddItemBuff(randomBuffID);
    }

    /// <summary>
    /// For example 3 of 4 gives "75.00%"; no total gives "0.00%".
    /// </summary>
    public string GetPercentageString(float value, float total)
    {
        return (total == 0 ? 0f : value / total * 100f).ToString("F2") + "%";
    }

    public void SetPVPLocalPlayer(PlayerCharacter[] playerChars)
    {
        for (int i = 0; i < PVPLocalPlayers.Length; i++)
        {
            PVPLocalPlayers[i] = null;
            if (i < playerChars.Length && playerChars[i] != null && playerChars[i].CharacterID > 0)
            {
                PVPLocalPlayers[i] = new ClientPVPPlayer();
                PVPLocalPlayers[i].Init(playerChars[i], playerChars[i].AIType);
                // Init adds the AI style buff to the player's own character; it is for battle only.
                PVPLocalPlayers[i].RemoveAIBuff();
            }
        }
    }

    public void SetPVPEnemyPlayer(CharInfoData[] enemyCharInfos)
    {
        for (int i = 0; i < PVPEnemyPlayers.Length; i++)
        {
            PVPEnemyPlayers[i] = null;
            if (i < enemyCharInfos.Length && enemyCharInfos[i].CharID > 0)
            {
                PVPEnemyPlayers[i] = new ClientPVPPlayer();
                PVPEnemyPlayers[i].Init(new PlayerCharacter(enemyCharInfos[i]), (AITypeEnum)enemyCharInfos[i].AIType);
                PVPEnemyPlayers[i].IsEnemy = true;
            }
        }
    }

    private ItemAttributeData GetBuffItem(int buffIndex, LevelModeAttributeData levelData)
    {
        uint itemID;
        if (buffIndex == (int)PVEBuffType.AutoSkillBuff)
        {
            itemID = ItemAttributeData.AutoUseSkillID;
        }
        else if (buffIndex < levelData.RecommendItems.Count)
        {
            itemID = Convert.ToUInt32(levelData.RecommendItems[buffIndex]);
        }
        else
        {
            return null;
        }
        return ItemAttributeData.GetItemAttribute(itemID);
    }
}
