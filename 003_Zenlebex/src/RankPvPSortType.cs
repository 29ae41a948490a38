/*
 * Each enabled sort button subscribes to the agent's ranking replies and takes over the board's
 * three static callbacks, so the most recently enabled button handles the board; disabling
 * unsubscribes and sets those callbacks to null. A click on the top or self tab asks the server
 * only once UpdateTimeLimitInSeconds of real time have passed since that tab's last request, and
 * otherwise shows the cached list again. Each reply replaces its cache, finds the local player's
 * row and shows the list, at the top or at that row.
 */
using UnityEngine;
using System.Collections.Generic;

using Zenlebex.Sqs.Common;

/// <summary>
/// Shared part of the PvP sort buttons of the rank board: while enabled it owns the board's rank
/// callbacks, asks the server for the ranking in its own order and fills each row's value.
/// </summary>
public abstract class RankPvPSortType : MonoBehaviour
{
    /// <summary>
    /// Fetched once, on the first row fill, and reused for every later row.
    /// </summary>
    private string _infoKey;
    /// <summary>
    /// Index of the local player's row in whichever list CheckSelfIndex searched last, shared by
    /// the top and self views; it keeps its previous value when the player is not in that list.
    /// </summary>
    private int _selfRankIndex;

    /// <summary>
    /// Starts at -30 so the first click asks the server, like the world-boss sort type.
    /// </summary>
    private float _latestTopRankUpdateTime = -30f;
    /// <summary>
    /// Kept apart from the top-rank time, so each tab has its own cooldown.
    /// </summary>
    private float _latestSelfRankUpdateTime = -30f;

    private List<PvPInfoData> _rankInfoDataList = new List<PvPInfoData>();
    private List<PvPInfoData> _selfRankDataList = new List<PvPInfoData>();

    protected abstract PvPSortEnum SortType { get; }

    /// <summary>
    /// SystemMessage ID of the value's title.
    /// </summary>
    protected abstract uint InfoKeyID { get; }

    protected abstract uint GetValue(PvPInfoData infoData);

    private void OnEnable()
    {
        Server.Agent.OnResPvPRankingCallback += RecieveRankData;
        Server.Agent.OnResPvPSelfRank += RecieveSelfRank;

        RankBoardHandle.SelfRankButtonOnClickCallBack = SelfRankButtonOnClick;
        RankBoardHandle.TopRankButtonOnClickCallBack = TopRankButtonOnClick;
        RankBoardHandle.SetCustomizeData = OnReceiveRankInfoData;
    }

    private void OnDisable()
    {
        Server.Agent.OnResPvPRankingCallback -= RecieveRankData;
        Server.Agent.OnResPvPSelfRank -= RecieveSelfRank;

        RankBoardHandle.SelfRankButtonOnClickCallBack = null;
        RankBoardHandle.TopRankButtonOnClickCallBack = null;
        RankBoardHandle.SetCustomizeData = null;
    }

    private void RecieveRankData(PvPInfoData[] infoData)
    {
        _rankInfoDataList.Clear();
        _rankInfoDataList.AddRange(infoData);
        CheckSelfIndex(_rankInfoDataList);
        RankBoardHandle.Instance.SetPVPRankData(_rankInfoDataList);
        // A fresh top list opens at its first row.
        RankBoardHandle.Instance.SetView(0);
    }

    private void RecieveSelfRank(PvPInfoData[] infoData)
    {
        _selfRankDataList.Clear();
        _selfRankDataList.AddRange(infoData);
        CheckSelfIndex(_selfRankDataList);
        RankBoardHandle.Instance.SetPVPRankData(_selfRankDataList);
        RankBoardHandle.Instance.SetView(_selfRankIndex);
    }

    private void SelfRankButtonOnClick()
    {
        // For example, with a limit of 30 and a last request at 100, a click at 120 gives 20 < 30
        // and shows the cached self list. The time is stamped when the request is sent, not when
        // the reply arrives.
        if (TimeService.CurrentRealTime - _latestSelfRankUpdateTime >= RankBoardHandle.UpdateTimeLimitInSeconds)
        {
            _latestSelfRankUpdateTime = TimeService.CurrentRealTime;
            Server.Agent.ReqPvPSelfRank(SortType);
        }
        else
        {
            RankBoardHandle.Instance.SetPVPRankData(_selfRankDataList);
            RankBoardHandle.Instance.SetView(_selfRankIndex);
        }
    }

    private void TopRankButtonOnClick()
    {
        if (TimeService.CurrentRealTime - _latestTopRankUpdateTime >= RankBoardHandle.UpdateTimeLimitInSeconds)
        {
            _latestTopRankUpdateTime = TimeService.CurrentRealTime;
            Server.Agent.ReqPvPRanking(SortType);
        }
        else
        {
            RankBoardHandle.Instance.SetPVPRankData(_rankInfoDataList);
            RankBoardHandle.Instance.SetView(0);
        }
    }

    private void CheckSelfIndex(List<PvPInfoData> list)
    {
        // There is no break, so if the local member ID appears more than once, the last match
        // wins.
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].MemberID == Server.Agent.MemberID)
            {
                _selfRankIndex = i;
            }
        }
    }

    private void OnReceiveRankInfoData(RankInfoObjectHandle infoObject, PvPInfoData infoData)
    {
        if (_infoKey == null)
        {
            _infoKey = UIUtil.GetUILocalizeMsg(InfoKeyID);
        }
        // The uint value is shown as a plain number, and the row is highlighted only when its
        // MemberID is the local player's.
        infoObject.SetCustomizeData(GetValue(infoData).ToString(), _infoKey, infoData.MemberID == Server.Agent.MemberID);
    }
}
