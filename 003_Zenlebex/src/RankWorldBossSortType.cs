/*
 * Shows world boss rankings on a shared rank board and switches between a top list and a list
 * around the local player. Enabling the component subscribes to the server's two rank replies and
 * hands three callbacks to RankBoardHandle, and disabling removes them. A button click asks the
 * server for fresh data, unless the board's update limit has not passed, in which case it shows
 * the cached list again. Each reply replaces its cached list, finds the local player's row and
 * pushes the list to the board.
 */
using UnityEngine;
using System.Collections.Generic;

using Zenlebex.Sqs.Common;

public class RankWorldBossSortType : MonoBehaviour 
{
	public UILocalize	Localize;

	private string _infoKey;
	private int _selfRankIndex;
	

	/// <summary>
	/// Starting at -30 lets an early first click pass the throttle: with a limit of 10 seconds and
	/// a current time of 5, 5 - (-30) = 35 ≥ 10, so a request is sent.
	/// </summary>
	private float _latestTopRankUpdateTime = -30f;
	private float _latestSelfRankUpdateTime = -30f;
	
	private List<WBPlayerInfoData> _rankInfoDataList = new List<WBPlayerInfoData>();
	private List<WBPlayerInfoData> _selfRankDataList = new List<WBPlayerInfoData>();

	private void Awake()
	{
	}
	
	private void OnEnable()
	{
		Server.Agent.OnResWBTopRank += RecieveRankData;
		Server.Agent.OnResWBSelfRank += RecieveSelfRank;
		
		RankBoardHandle.SelfRankButtonOnClickCallBack = SelfRankButtonOnClick;
		RankBoardHandle.TopRankButtonOnClickCallBack = TopRankButtonOnClick;
		RankBoardHandle.SetWorldBossCustomizeData = OnReceiveRankInfoData;
	}
	
	private void Start()
	{
		_infoKey = UIUtil.GetUILocalizeMsg( 3404u );
	}
	
	private void Update()
	{}
	
	private void OnDisable()
	{
		Server.Agent.OnResWBTopRank -= RecieveRankData;
		Server.Agent.OnResWBSelfRank -= RecieveSelfRank;
		
		RankBoardHandle.SelfRankButtonOnClickCallBack = null;
		RankBoardHandle.TopRankButtonOnClickCallBack = null;
		RankBoardHandle.SetCustomizeData = null;
	}

	private void RecieveRankData(WBPlayerInfoData[] infoData)
	{
		_rankInfoDataList.Clear();
		_rankInfoDataList.AddRange(infoData);
		CheckSelfIndex(_rankInfoDataList);
		RankBoardHandle.Instance.SetWorldBossRankData(_rankInfoDataList);
		RankBoardHandle.Instance.SetView(0);
	}
	
	private void RecieveSelfRank(WBPlayerInfoData[] infoData)
	{
		_selfRankDataList.Clear();
		_selfRankDataList.AddRange(infoData);
		CheckSelfIndex(_selfRankDataList);
		RankBoardHandle.Instance.SetWorldBossRankData(_selfRankDataList);
		// Scrolls the board to the local player's row found by CheckSelfIndex, while the top list
		// always opens at row 0.
		RankBoardHandle.Instance.SetView(_selfRankIndex);
	}

	private void SelfRankButtonOnClick()
	{
		// After a request, the reply handler does the display. While the throttle blocks a
		// request, the list cached from the last reply is shown instead.
		if (TimeService.CurrentRealTime - _latestSelfRankUpdateTime >= RankBoardHandle.UpdateTimeLimitInSeconds)
		{
			_latestSelfRankUpdateTime = TimeService.CurrentRealTime;
			Server.Agent.ReqWBSelfRank();
		}
		else
		{
			RankBoardHandle.Instance.SetWorldBossRankData(_selfRankDataList);
			RankBoardHandle.Instance.SetView(_selfRankIndex);
		}
	}
	
	private void TopRankButtonOnClick()
	{
		if (TimeService.CurrentRealTime - _latestTopRankUpdateTime >= RankBoardHandle.UpdateTimeLimitInSeconds)
		{
			_latestTopRankUpdateTime = TimeService.CurrentRealTime;
			Server.Agent.ReqWBTopRank();
		}
		else
		{
			RankBoardHandle.Instance.SetWorldBossRankData(_rankInfoDataList);
			RankBoardHandle.Instance.SetView(0);
		}
	}

	private void CheckSelfIndex(List<WBPlayerInfoData> list)
	{
		// With several matches the last one wins. With none, _selfRankIndex keeps its previous
		// value.
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].MemberID == Server.Agent.MemberID)
			{
				_selfRankIndex = i;
			}
		}
	}

	private void OnReceiveRankInfoData(RankInfoObjectHandle infoObject, WBPlayerInfoData infoData)
	{
		// Each row shows the player's Rating next to the localized text that Start reads into
		// _infoKey.
		infoObject.SetCustomizeData(infoData.Rating.ToString(), _infoKey, false);
	}
}
