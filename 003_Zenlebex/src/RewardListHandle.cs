/*
 * Fills a looping scroll view with reward rows, taken from either the PvP mission table or the
 * world boss reward table. Each open clears a shared list, copies every row from the chosen table
 * and hands the scroll view an ArrayList copy. Enabling the object plays the background scale
 * tween; disabling resets that tween and the main alpha tween. The close button closes UIManager's
 * current UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;

public class RewardListHandle : MonoBehaviour
{
    public TweenScale BackgroundScale;
    public TweenAlpha MainInfoAlpha;
    public UILabel RewardTitle;
    public UILabel RankValueTitle;
    public UILabel RankItemTitle;
    public GameObject CloseButton;
    public UILabel ClostButtonTitle;
    public UIPanel ScrollViewPanel;
    public UILoopScrollView LoopSV;

    public enum RewardType
    {
        None = -1,
        WorldBoss,
        PvP,
    }
    /// <summary>
    /// Shared by both open methods and cleared at the start of each.
    /// </summary>
    private List<BaseData> _rewardList = new List<BaseData>();

    #region Sigleton
    private static RewardListHandle _instance;
    public static RewardListHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(RewardListHandle)) as RewardListHandle;
            }

            return _instance;
        }
    }
    #endregion


    #region Function

    public void OpenPvPRewardListUI()
    {        
        _rewardList.Clear();
        // The typed foreach casts each value to MissionAttributeData and throws if one isn't of
        // that type.
        foreach (MissionAttributeData rewardData in PvPMissionAttributeData.Data.Values)
        {
            _rewardList.Add(rewardData);
        }
        // With an empty table SetDatas is skipped, so the scroll view keeps its previous rows.
        if (_rewardList.Count != 0)
            LoopSV.SetDatas(new ArrayList(_rewardList));
    }
    
    public void OpenWorldBossRewardListUI()
    {
        _rewardList.Clear();
        foreach (WBRewardAttributeData rewardData in WBRewardAttributeData.Data.Values)
        {
            _rewardList.Add(rewardData);
        }
        if (_rewardList.Count != 0)
            LoopSV.SetDatas(new ArrayList(_rewardList));
    }
    #endregion

    #region MonoBehavior
    void Awake()
    {
        _instance = this;
    }

    void OnEnable()
    {
        BackgroundScale.PlayForward();
    }

    void Start()
    {
        UIEventListener.Get(CloseButton).onClick += CloseButtonOnClick;

        ScrollViewPanel.depth = 77;
    }

    /// <summary>
    /// Reset here so the intro tweens replay from the start on the next OnEnable.
    /// </summary>
    void OnDisable()
    {
        BackgroundScale.ResetToBeginning();
        MainInfoAlpha.ResetToBeginning();
    }

    void OnDestroy()
    {
        UIEventListener.Get(CloseButton).onClick -= CloseButtonOnClick;
    }

    void CloseButtonOnClick(GameObject gameObjet)
    {
        UIManager.Instance.CloseCurrentUI();
    }
    #endregion
}
