/*
 * Shows the local player's PVP statistics, team cards and a scrollable list of past battles.
 * OpenPVPBattleRecordUI fills the cards and statistics, then calls ReqPvPRecord. The reply arrives
 * through Server.Agent.OnResPvPRecord, subscribed in Start, and ReceiveRecordData draws it. Record
 * rows are cached in _recordObjectDataList and reused on later replies: the hidden template
 * becomes the first row, and more rows are cloned from it only when a reply has more records than
 * there are rows.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PVPBattleRecordHandle : MonoBehaviour {

    #region 全域變數宣告

    // 戰鬥紀錄 ScrollView panel
    public UIPanel RecordListScrollViewPanel;
    // 戰鬥紀錄 DragArea widget
    public UIWidget RecordListDragAreaWidget;
    // 戰鬥紀錄 DragArea grid
    public UIGrid RecordListDragAreaGrid;
    // 戰鬥紀錄 db item
    public GameObject RecordDataElement;

    // MyStatus Data Label
    public UILabel RankValueLable;
    public UILabel ScoreValueLable;
    public UILabel BattlePointValueLable;
    public UILabel WinRoundValueLable;
    public UILabel WinRateValueLable;
    public UILabel PlayRoundValueLable;
    public UILabel NowWinningStreakValueLable;
    public UILabel BestWinningStreakValueLable;


    // 戰隊成員
    public CharacterCardHandle[] SelfCharacterCardHandle = new CharacterCardHandle[3];

    /// <summary>
    /// Rows built so far, in display order. Entries are only ever added; rows that are not needed
    /// are hidden, not removed.
    /// </summary>
    private List<RecordObjectData> _recordObjectDataList = new List<RecordObjectData>();

    private static PVPBattleRecordHandle _instance;

    #endregion

    #region 結構

    /// <summary>
    /// Child references are looked up by path once, when the row is created, so later replies only
    /// set values.
    /// </summary>
    private struct RecordObjectData
    {
        public GameObject MainGameObject;
        public GameObject WinMedalSpriteGameObject;
        public GameObject FailMedalSpriteGameObject;
        public UILabel OpponentNameValueLabel;
        public UILabel ChangeScoreValueLabel;
        public UILabel BattleTimeValueLabel;
        public UISprite OpponentPhotoSprite;
    }

    #endregion

	#region 屬性

	public static PVPBattleRecordHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPBattleRecordHandle)) as PVPBattleRecordHandle;
            }
            return _instance;
        }
	}

	#endregion

	#region 初始化

	private void Awake()
    {
        _instance = this;
    }

	private void Start()
	{
        // The subscription lasts for the object's lifetime and is removed in OnDestroy.
        Server.Agent.OnResPvPRecord += ReceiveRecordData;

        // Hides the template so no empty row shows before data arrives. Rows are activated only
        // once they are filled.
        this.RecordDataElement.SetActive(false);

        this.RecordListScrollViewPanel.depth = 47;
    }

    private void OnDestroy()
    {
        Server.Agent.OnResPvPRecord -= ReceiveRecordData;
    }

    #endregion

    #region 循環方法
    
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    #endregion

    #region 方法

    // 取得戰鬥紀錄資料
    private void ReceiveRecordData(PvPRecordData[] pvpRecordDataArr)
    {
        // 設定紀錄相關
        int recordData;
        // Declared outside the loop. A new row reassigns every field, so nothing carries over from
        // the previous row.
        RecordObjectData recordObjectData = new RecordObjectData();
        // The counter outlives the loop and ends equal to the record count. That count sizes the
        // drag area and is where the hiding loop below starts.
        for (recordData = 0; recordData < pvpRecordDataArr.Length; recordData++)
        {
            if (recordData >= this._recordObjectDataList.Count)
            {
                // The first row reuses the template itself; only the rows after it are clones.
                if (recordData == 0)
                {
                    recordObjectData.MainGameObject = this.RecordDataElement;
                }
                else
                {
                    recordObjectData.MainGameObject = UIManager.Instance.DuplicateGameObjectAndInit(this.RecordDataElement);
                }
                // These paths must match the template's hierarchy. Find returns null for a missing
                // child, and the member access that follows then throws.
                recordObjectData.WinMedalSpriteGameObject = recordObjectData.MainGameObject.transform.Find("RecordBG_Sprite/WinMedal_Sprite").gameObject;
                recordObjectData.FailMedalSpriteGameObject = recordObjectData.MainGameObject.transform.Find("RecordBG_Sprite/FailMedal_Sprite").gameObject;
                recordObjectData.OpponentNameValueLabel = recordObjectData.MainGameObject.transform.Find("RecordBG_Sprite/opponentNameValue_DynamicLabel").GetComponent<UILabel>();
                recordObjectData.ChangeScoreValueLabel = recordObjectData.MainGameObject.transform.Find("RecordBG_Sprite/changeScoreValue_StaticLabel").GetComponent<UILabel>();
                recordObjectData.BattleTimeValueLabel = recordObjectData.MainGameObject.transform.Find("RecordBG_Sprite/battleTime_DynamicLabel").GetComponent<UILabel>();
                recordObjectData.OpponentPhotoSprite = recordObjectData.MainGameObject.transform.Find("RecordBG_Sprite/opponentPhoto_Sprite").GetComponent<UISprite>();

                this._recordObjectDataList.Add(recordObjectData);
            }
            else
            {
                recordObjectData = this._recordObjectDataList[recordData];
            }

            // A win shows the rating difference as it is; a loss puts UICommon's String_Subtract
            // text in front of it.
            if (pvpRecordDataArr[recordData].BeWin == true)
            {
                recordObjectData.WinMedalSpriteGameObject.SetActive(true);
                recordObjectData.FailMedalSpriteGameObject.SetActive(false);
                recordObjectData.ChangeScoreValueLabel.text = pvpRecordDataArr[recordData].RatingDiff.ToString();
            }
            else
            {
                recordObjectData.WinMedalSpriteGameObject.SetActive(false);
                recordObjectData.FailMedalSpriteGameObject.SetActive(true);
                recordObjectData.ChangeScoreValueLabel.text = UICommon.Instance.String_Subtract + pvpRecordDataArr[recordData].RatingDiff.ToString();

            }
            
            recordObjectData.OpponentNameValueLabel.text = pvpRecordDataArr[recordData].OpponentName;
            recordObjectData.BattleTimeValueLabel.text = pvpRecordDataArr[recordData].CreateTime.ToString();


            recordObjectData.MainGameObject.SetActive(true);
        }

        // 加上 ScrollView 的高度設定
        this.RecordListDragAreaWidget.height = (int)Mathf.Ceil(recordData * this.RecordListDragAreaGrid.cellHeight);

        // 控制數量太少時無法置頂
        if (this.RecordListDragAreaWidget.height < 450)
        {
            // Example: 3 records with cellHeight 100 give a height of 300, which is raised here to
            // 450. An empty reply gives 0 and also ends at 450.
            this.RecordListDragAreaWidget.height = 450;
        }

        // 把沒用到的紀錄都關掉
        for (; recordData < this._recordObjectDataList.Count; recordData++)
        {
            // Rows beyond this reply stay cached but are hidden. Example: with 5 cached rows and 3
            // records, rows 3 and 4 are hidden.
            this._recordObjectDataList[recordData].MainGameObject.SetActive(false);
        }

        // 刷新Grid的坐標
        this.RecordListDragAreaGrid.repositionNow = true;
        
    }

    // 開啟PVP戰鬥紀錄UI
    public void OpenPVPBattleRecordUI(PvPInfoData pvpInfoData, PlayerCharacter[] playerChars)
    {
        int playerCharIndex;
        // 設定戰隊成員Label
        for (playerCharIndex = 0; playerCharIndex < playerChars.Length; ++playerCharIndex)
        {
            // A null entry or a CharacterID of 0 hides that card. playerChars must not be longer
            // than SelfCharacterCardHandle, or the card lookup throws.
            if (playerChars[playerCharIndex] == null || playerChars[playerCharIndex].CharacterID == 0)
            {
                this.SelfCharacterCardHandle[playerCharIndex].gameObject.SetActive(false);
            }
            else
            {
                // 戰隊成員 角色卡設定
                PlayerCharacter playerChar = playerChars[playerCharIndex];
                // Static card data comes from the character's attribute data; level and enhance
                // level are applied after it.
                this.SelfCharacterCardHandle[playerCharIndex].SetCharacterCardConstantData(playerChar.CharactersAttribute);
                this.SelfCharacterCardHandle[playerCharIndex].SetLevelAndEnhance(playerChar.LV, playerChar.EnhanceLevel);

                this.SelfCharacterCardHandle[playerCharIndex].gameObject.SetActive(true);
            }
        }


        // 把空的角色卡關掉
        for (; playerCharIndex < SelfCharacterCardHandle.Length; ++playerCharIndex)
        {
            // Hides the cards past the end of playerChars, so a shorter array leaves no stale
            // cards.
            this.SelfCharacterCardHandle[playerCharIndex].gameObject.SetActive(false);
        }


        // MyStatus Data Label
        RankValueLable.text = pvpInfoData.Ranking.ToString();
        ScoreValueLable.text = pvpInfoData.Rating.ToString();
        BattlePointValueLable.text = pvpInfoData.BattlePoint.ToString();
        WinRoundValueLable.text = pvpInfoData.CountWins.ToString();
        // The win rate is built from wins over plays by UICommon's percentage helper.
        WinRateValueLable.text = UICommon.Instance.GetPercentageString((float)pvpInfoData.CountWins, (float)pvpInfoData.CountPlay);
        PlayRoundValueLable.text = pvpInfoData.CountPlay.ToString();
        NowWinningStreakValueLable.text = pvpInfoData.CountWinngStreak.ToString();
        BestWinningStreakValueLable.text = pvpInfoData.BestWinngStreak.ToString();

        // 戰鬥記錄 
        // 從server 拿出戰鬥記錄並且播出結果
        Server.Agent.ReqPvPRecord();
    }

	#endregion
}
