/*
 * Fills and shows the pre-battle screen that sets the local player against the opponent: both
 * nicknames and, for each side, up to three character cards with level and an AI mode label and
 * sprite. OpenPVPBattlePreviewUI writes all of this before making the panel visible. DeleyCutScene
 * waits two seconds and then plays tween group 2 of the cutscene. OpenSecondPVPInGameUI swaps the
 * preview for the top info panel, handing the battle display over to PVPBattleTopInfoHandle.
 * Character data comes from StageManager, nicknames from UICommon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;

public class PVPBattlePreviewHandle : MonoBehaviour
{
    //User card
    public UISprite SelfPhotoSprite;
    public UILabel SelfNameLabel;
    public SimpleCharacterCardHandle[] SelfCharacterCard = new SimpleCharacterCardHandle[3];
    public UILabel[] SelfAttackModeLabel = new UILabel[3];
    public UISprite[] SelfAttackModeSprite = new UISprite[3];
    
    //Opponent user card
    public UISprite OpponentSprite;
    public UILabel OpponentNameLabel;
    public SimpleCharacterCardHandle[] OpponentCharacterCard = new SimpleCharacterCardHandle[3];
    public UILabel[] OpponentAttackModeLabel = new UILabel[3];
    public UISprite[] OpponentAttackModeSprite = new UISprite[3];

    /// <summary>
    /// Used for more than one tween group; CutSceneCoroutine switches it to group 2 before playing.
    /// </summary>
    public UIPlayTween CutScenePlayTween;

    #region Sigleton
    private static PVPBattlePreviewHandle _instance;
    public static PVPBattlePreviewHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPBattlePreviewHandle)) as PVPBattlePreviewHandle;
            }

            return _instance;
        }
    }
    #endregion
    
    #region Function
    /// <summary>
    /// Data is written first so the panel does not appear showing stale contents from an earlier
    /// fill.
    /// </summary>
    public void OpenPVPBattlePreviewUI()
    {        
        SetBatttleInfo();
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattlePreview, true);
    }

    public void HidePVPBattlePreviewUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattlePreview, false);
    }
    
    /// <summary>
    /// The wait runs as a coroutine on this component, so the call returns at once and the tween
    /// starts about two seconds of scaled time later, provided this GameObject stays active.
    /// </summary>
    public void DeleyCutScene()
    {
        StartCoroutine(CutSceneCoroutine(2f));
    }
    
    /// <summary>
    /// The top info panel is made visible here and again inside OpenPVPBattleTopUI, which also
    /// fills the names and opens both member panels.
    /// </summary>
    public void OpenSecondPVPInGameUI()
    {    
        HidePVPBattlePreviewUI();
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleTopInfo, true);
        PVPBattleTopInfoHandle.Instance.OpenPVPBattleTopUI();
    }
    #endregion

    #region MonoBehavior
    void Awake()
    {
        _instance = this;
    }

    IEnumerator CutSceneCoroutine(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Selecting group 2 makes Play drive only the tweeners tagged with that group; true plays
        // them forward.
        CutScenePlayTween.tweenGroup = 2;
        CutScenePlayTween.Play(true);
    }
    #endregion

    #region Private Function
    /// <summary>
    /// Own side first, then the opponent; each character pass also sets the AI mode widgets of its
    /// slots.
    /// </summary>
    private void SetBatttleInfo()
    {
        SetSelfPlayerInfo();
        SetSelfCharacterInfo();
        SetOpponentPlayerInfo();
        SetOpponentCharacterInfo();
    }

    private void SetSelfCharacterInfo()
    {
        int i = 0;
        // Index i of PVPLocalPlayers fills slot i and null entries are skipped; the loop below
        // hides the card and both AI widgets for every slot from the array length up to 2.
        for (i = 0; i < StageManager.Instance.PVPLocalPlayers.Length; i++)
        {
            if (StageManager.Instance.PVPLocalPlayers[i] != null)
            {
                SelfCharacterCard[i].SetSimpleCharacterCardData(StageManager.Instance.PVPLocalPlayers[i].CharInfo.CharactersAttribute);
                SelfCharacterCard[i].SetLevel(StageManager.Instance.PVPLocalPlayers[i].CharInfo.LV);
                SelfCharacterCard[i].gameObject.SetActive(true);

                // The card comes from StageManager.Instance.PVPLocalPlayers but the AI type from
                // UICommon.Instance.PVPLocalPlayers at the same index, so both arrays must hold at
                // least i + 1 entries.
                SetChatacterAIMode(SelfAttackModeLabel[i], SelfAttackModeSprite[i], UICommon.Instance.PVPLocalPlayers[i].AIType);
            }
        }
        for (; i < 3; i++)
        {
            SelfCharacterCard[i].gameObject.SetActive(false);
            SelfAttackModeLabel[i].gameObject.SetActive(false);
            SelfAttackModeSprite[i].gameObject.SetActive(false);
        }        
    }

    private void SetOpponentCharacterInfo()
    {
        int i = 0;
        for (i = 0; i < StageManager.Instance.PVPEnemyPlayers.Length; i++)
        {
            if (StageManager.Instance.PVPEnemyPlayers[i] != null)
            {
                OpponentCharacterCard[i].SetSimpleCharacterCardData(StageManager.Instance.PVPEnemyPlayers[i].CharInfo.CharactersAttribute);
                OpponentCharacterCard[i].SetLevel(StageManager.Instance.PVPEnemyPlayers[i].CharInfo.LV);
                OpponentCharacterCard[i].gameObject.SetActive(true);

                // The opponent's AI type is read from the StageManager enemy entry itself.
                SetChatacterAIMode(OpponentAttackModeLabel[i], OpponentAttackModeSprite[i], StageManager.Instance.PVPEnemyPlayers[i].AIType);
            }
        }
        for (; i < 3; i++)
        {
            OpponentCharacterCard[i].gameObject.SetActive(false);
            OpponentAttackModeLabel[i].gameObject.SetActive(false);
            OpponentAttackModeSprite[i].gameObject.SetActive(false);
        }
    }
            
    /// <summary>
    /// Maps an AI type to a localized caption and a sprite name taken from UICommon; for example
    /// Defence gives message 3135 and DefenceAIModeSprite. Any other value only logs a warning.
    /// </summary>
    private void SetChatacterAIMode(UILabel modeLabel, UISprite modeSprite, AITypeEnum type)
    {
        string labelContent = null;
        string spriteStyle = null;
        
        switch (type)
        {
            case AITypeEnum.Attack:
                labelContent = UIUtil.GetUILocalizeMsg(3134u);
                spriteStyle = UICommon.Instance.AttackAIModeSprite;
                break;

            case AITypeEnum.Defence:
                labelContent = UIUtil.GetUILocalizeMsg(3135u);
                spriteStyle = UICommon.Instance.DefenceAIModeSprite;
                break;

            case AITypeEnum.Support:
                labelContent = UIUtil.GetUILocalizeMsg(3136u);
                spriteStyle = UICommon.Instance.SupportAIModeSprite;
                break;

            default:
                CommonLogger.Warn("AI type not in AITypeEnum.");
                break;
        }
        
        // Both values must be set; with an unknown type, or a null sprite name from UICommon, the
        // widgets keep whatever text and sprite they already had.
        if (labelContent != null && spriteStyle != null)
        {
            modeLabel.text = labelContent;
            modeSprite.spriteName = spriteStyle;
        }

        // Activated in every case, which undoes a hide left by an earlier fill that had fewer
        // characters.
        modeLabel.gameObject.SetActive(true);
        modeSprite.gameObject.SetActive(true);
    }

    private void SetSelfPlayerInfo()
    {
        // set user name label
        SelfNameLabel.text = UICommon.Instance.LocalPlayerPVPInfoData.Nickname;
    }

    private void SetOpponentPlayerInfo()
    {
        // set opponent user name label
        OpponentNameLabel.text = UICommon.Instance.OpponentPlayerInfoData.Nickname;
    }
    #endregion
}
