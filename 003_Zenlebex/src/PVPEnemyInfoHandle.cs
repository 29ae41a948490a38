/*
 * Pop-up that shows an opponent's nickname, PVP statistics and up to three team cards.
 * OpenPVPEnemyInfoUI fills everything from one PvPInfoData and the opponent's CharInfoData array.
 * The close button asks UIManager to close the current UI, and OnDisable rewinds the opening
 * tweens so they start over the next time the pop-up is shown.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class PVPEnemyInfoHandle : MonoBehaviour {

    #region 全域變數宣告

    // 視窗動畫
    public TweenScale BackgroundSpriteTweenScale;
    public TweenAlpha MainInfoGroupTweenAlpha;

    // Enemy Info data Label
    public UILabel EnemyNameLabel;

    public UILabel RankValueLable;
    public UILabel ScoreValueLable;
    public UILabel BattlePointValueLable;
    public UILabel WinRoundValueLable;
    public UILabel WinRateValueLable;
    public UILabel PlayRoundValueLable;
    public UILabel NowWinningStreakValueLable;
    public UILabel BestWinningStreakValueLable;

    // 關閉按鈕
    public GameObject CloseButtonGameObject;
    
    // 對手成員
    public CharacterCardHandle[] EnemyCharacterCardHandle = new CharacterCardHandle[3];






    private static PVPEnemyInfoHandle _instance;

    #endregion

	#region 屬性

	public static PVPEnemyInfoHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // Before Awake has run, the first read searches the scene once and caches the
                // result, which is null if no such component is loaded.
                _instance = FindObjectOfType(typeof(PVPEnemyInfoHandle)) as PVPEnemyInfoHandle;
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
        // Subscribed in Start and removed in OnDestroy, so the handler stays attached while the
        // pop-up is only hidden.
        UIEventListener.Get(this.CloseButtonGameObject).onClick += CloseButtonOnClick;
    }

    private void OnDestroy()
    {
        UIEventListener.Get(this.CloseButtonGameObject).onClick -= CloseButtonOnClick;
    }

    #endregion

    #region 循環方法

    private void OnDisable()
    {
        // Both tweens return to their start, and the scale tween is also re-enabled so it runs
        // again when the pop-up next opens.
        this.BackgroundSpriteTweenScale.ResetToBeginning();
        this.BackgroundSpriteTweenScale.enabled = true;

        this.MainInfoGroupTweenAlpha.ResetToBeginning();
    }

    #endregion
    #region 事件

    private void CloseButtonOnClick(GameObject gameObject)
    {
        UIManager.Instance.CloseCurrentUI();
    }
    #endregion

    #region 方法

    // 開啟PVP對手資訊UI
    public void OpenPVPEnemyInfoUI(PvPInfoData pvpInfoData, CharInfoData[] charInfoDataArr)
    {
        this.EnemyNameLabel.text = pvpInfoData.Nickname;

        int enemyCharIndex;
        // 設定戰隊成員Label
        for (enemyCharIndex = 0; enemyCharIndex < charInfoDataArr.Length; ++enemyCharIndex)
        {
            // A CharID of 0 marks an empty slot and hides its card. charInfoDataArr must not be
            // longer than EnemyCharacterCardHandle.
            if (charInfoDataArr[enemyCharIndex].CharID == 0)
            {
                this.EnemyCharacterCardHandle[enemyCharIndex].gameObject.SetActive(false);
            }
            else
            {
                // 戰隊成員 角色卡設定
                PlayerCharacter playerChar = new PlayerCharacter(charInfoDataArr[enemyCharIndex]);
                // Each entry is wrapped in a new PlayerCharacter, so the same card setters used
                // for the local team can read the attributes, level and enhance level.
                this.EnemyCharacterCardHandle[enemyCharIndex].SetCharacterCardConstantData(playerChar.CharactersAttribute);
                this.EnemyCharacterCardHandle[enemyCharIndex].SetLevelAndEnhance(playerChar.LV, playerChar.EnhanceLevel);

                this.EnemyCharacterCardHandle[enemyCharIndex].gameObject.SetActive(true);
            }
        }


        // 把空的角色卡關掉
        for (; enemyCharIndex < this.EnemyCharacterCardHandle.Length; ++enemyCharIndex)
        {
            // Hides the cards past the end of the array, so a shorter team leaves no stale cards.
            this.EnemyCharacterCardHandle[enemyCharIndex].gameObject.SetActive(false);
        }


        // 對手 Status Data Label
        this.RankValueLable.text = pvpInfoData.Ranking.ToString();
        this.ScoreValueLable.text = pvpInfoData.Rating.ToString();
        this.BattlePointValueLable.text = pvpInfoData.BattlePoint.ToString();
        this.WinRoundValueLable.text = pvpInfoData.CountWins.ToString();
        // The win rate is computed by UICommon's percentage helper from wins and plays.
        this.WinRateValueLable.text = UICommon.Instance.GetPercentageString((float)pvpInfoData.CountWins, (float)pvpInfoData.CountPlay);
        this.PlayRoundValueLable.text = pvpInfoData.CountPlay.ToString();
        this.NowWinningStreakValueLable.text = pvpInfoData.CountWinngStreak.ToString();
        this.BestWinningStreakValueLable.text = pvpInfoData.BestWinngStreak.ToString();
    }

	#endregion
}
