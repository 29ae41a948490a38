/*
 * Runs the world boss panel. OpenWorldBossMainFunctionUI asks WorldBossManager for boss info and
 * player info, and each reply fills its part of the UI (HP bar, rating, rank, fight count) and
 * sets its own flag. CheckServerReturn fades MainInfo in only once both replies have arrived, in
 * either order. The fight count label is refreshed from Server.Agent on server property changes,
 * mall purchase callbacks and the add button. When the panel is enabled again after a completed
 * load, OnEnable requests the data again.
 */
using UnityEngine;

public class WorldBossMainFunctionHandle : MonoBehaviour 
{
	/// <summary>
	/// Server property IDs; OnPropertyChange refreshes the fight count for either one, and Start
	/// registers the handler for the remaining-count ID.
	/// </summary>
	private const byte WBRemainCountPropertyID = 19;
	private const byte WBResetCDPropertyID = 20;

	/// <summary>
	/// Set once the open method has run; together with _isServerAlreadyReturn, it lets OnEnable
	/// request the data again.
	/// </summary>
	private bool _isTriggerOpenMethod;
	private bool _isServerAlreadyReturn;
	private bool _isGetBossInfo;
	private bool _isGetPlayerInfo;
	private int _levelIndex;
	private bool _isAlreadyOpen;
	/// <summary>
	/// Keeps RefreshFightingCount from being added to the mall callback twice across enable and
	/// disable cycles.
	/// </summary>
	private bool _isRegisterEvent;

	public TweenAlpha MainInfo;
	public UISprite FunctionTitle;
	public UISprite WorldBossIcon;
	public UIProgressBarHandle BossHP;
	public UILabel RatingValue;
	public UILabel RankingValue;
	public GameObject RankBillboardButton;
	public GameObject RewardButton;
	public UILabel WBGroupTitle;
	public UILabel FightingCountValue;
	public GameObject AddFightingCount;
	public GameObject FightingButton;

	private static WorldBossMainFunctionHandle _instance;
	/// <summary>
	/// Searches the scene only if Awake has not set the instance yet; it returns null when no such
	/// component exists.
	/// </summary>
	public static WorldBossMainFunctionHandle Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(WorldBossMainFunctionHandle)) as WorldBossMainFunctionHandle;
			}
			return _instance;
		}
	}

	public void OpenWorldBossMainFunctionUI()
	{
		if(!_isAlreadyOpen)
		{
			WorldBossManager.GetWorldBossInfo( OnReceiveWorldBossInfo );
			WorldBossManager.GetWorldBossPlayerInfo( OnReceiveWBPlayerInfo );
			
			// Clears the reply flags so CheckServerReturn waits for both new replies before fading
			// in.
			_isServerAlreadyReturn = false;
			_isGetBossInfo = false;
			_isGetPlayerInfo = false;
			
			_isTriggerOpenMethod = true;

			_isAlreadyOpen = false;
		}
	}

	// Use this for initialization
	void Awake () 
	{
		_instance = this;
		RatingValue.text = string.Empty;
	}

	void Start () 
	{
		UIEventListener.Get(RankBillboardButton).onClick += RankBillboardButtonOnClick;

		UIEventListener.Get(RewardButton).onClick += RewardButtonOnClick;

		UIEventListener.Get(AddFightingCount).onClick += AddFightingCountOnClick;

		UIEventListener.Get(FightingButton).onClick += FightingButtonOnClick;

		// Registered in Start and removed in OnDestroy, so it stays active while the panel is
		// disabled, unlike the mall callback tied to OnEnable and OnDisable.
		Server.Agent.AddPropertyChangeHandler(WBRemainCountPropertyID, OnPropertyChange);

		WBGroupTitle.text = UIUtil.GetUILocalizeMsg( 9928u );
	}

	void OnEnable () 
	{
		if(_isTriggerOpenMethod && _isServerAlreadyReturn)
		{
			OpenWorldBossMainFunctionUI();
			_isAlreadyOpen = true;
		}

		if( !_isRegisterEvent )
		{
			MallManager.OnRecBuyItemCallBack += RefreshFightingCount;
			_isRegisterEvent = true;
		}
	}

	void Update () 
	{

	}

	void OnDisable()
	{
		// Rewinds the fade so the next complete load plays it from the start.
		MainInfo.ResetToBeginning();
		_isAlreadyOpen = false;

		if( _isRegisterEvent )
		{
			MallManager.OnRecBuyItemCallBack -= RefreshFightingCount;
			_isRegisterEvent = false;
		}
	}

	void OnDestroy()
	{
		UIEventListener.Get(RankBillboardButton).onClick -= RankBillboardButtonOnClick;

		UIEventListener.Get(RewardButton).onClick -= RewardButtonOnClick;

		UIEventListener.Get(AddFightingCount).onClick -= AddFightingCountOnClick;

		UIEventListener.Get(FightingButton).onClick -= FightingButtonOnClick;

		Server.Agent.RemovePropertyChangeHandler(WBRemainCountPropertyID, OnPropertyChange);
	}

	private void RankBillboardButtonOnClick( GameObject gameObject )
	{
		UIManager.Instance.OpenUI(UIManager.SystemUIType.RankBoard,false);
		RankBoardHandle.Instance.OpenWorldBossRankBoardUI();
	}

	private void RewardButtonOnClick( GameObject gameObject )
	{
		UIManager.Instance.OpenUI(UIManager.SystemUIType.RewardList,false);
		RewardListHandle.Instance.OpenWorldBossRewardListUI();
	}

	private void AddFightingCountOnClick( GameObject go )
	{
		// Buys a challenge ticket only while below the maximum; the label set right after shows
		// the current values, and RefreshFightingCount, which is subscribed to the mall callback,
		// updates it again.
		if(Server.Agent.WBRemainCount < Server.Agent.MaxWBPlayCount )
		{
			MallManager.BuyVIPItem( Zenlebex.Sqs.Common.AttributeDatas.ItemMallAttributeData.WBChallengeTickMallID );
			
			SetFightingCout( Server.Agent.WBRemainCount, Server.Agent.MaxWBPlayCount );
		}
		else
		{
			UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 1426u ) );
		}
	}

	private void FightingButtonOnClick( GameObject gameObject )
	{
		// Refuses to open the prepare screen when no attempts remain.
		if(Server.Agent.WBRemainCount <= 0 )
		{
			UIUtil.ShowConfirmBox( UIUtil.GetUILocalizeMsg( 3308u ) );
			return;
		}

		UIManager.Instance.OpenUI( UIManager.SystemUIType.StagePrepare, true );
		WBPrepareController.OpenWBPrepareUI();
	}

	private void RefreshFightingCount()
	{
		SetFightingCout( Server.Agent.WBRemainCount, Server.Agent.MaxWBPlayCount );
	}

	private void OnReceiveWBPlayerInfo()
	{
		_isGetPlayerInfo = true;

		SetRatingValue(WorldBossManager.CurrentWBPlayerInfoData.Rating);
		// A rating of 0 shows "-" as the rank; otherwise the data is cast to WBPlayerInfoData to
		// read Rank.
		if(WorldBossManager.CurrentWBPlayerInfoData.Rating == 0)
		{
			SetRankingValue("-");
		}
		else
		{
			Zenlebex.Sqs.Common.WBPlayerInfoData data = (Zenlebex.Sqs.Common.WBPlayerInfoData)WorldBossManager.CurrentWBPlayerInfoData;
			SetRankingValue(data.Rank.ToString());
		}

		SetFightingCout( Server.Agent.WBRemainCount, Server.Agent.MaxWBPlayCount );

		CheckServerReturn();
	}

	private void OnReceiveWorldBossInfo()
	{
		_isGetBossInfo = true;

		Zenlebex.Sqs.Common.AttributeDatas.MobsAttributeData mobsData = null;
		mobsData = Zenlebex.Sqs.Common.AttributeDatas.MobsAttributeData.GetMobsAttribute(WorldBossManager.CurrentWBInfoData.BossTypeID);
		// With no mob data for the boss type, the HP bar and level index keep their old values,
		// but the reply still counts toward CheckServerReturn.
		if(mobsData != null)
		{
			SetBossHP(WorldBossManager.CurrentWBInfoData.CurrentHP, mobsData.MaxHp);
			_levelIndex = WorldBossManager.CurrentWBInfoData.LevelIndex;
		}

		CheckServerReturn();
	}

	private void SetBossHP(float nowHP, float maxHP)
	{
		BossHP.SetPercentage(nowHP,maxHP);
	}

	private void SetRankingValue(string rank)
	{
		RankingValue.text = string.Format( UIUtil.GetUILocalizeMsg( 9925u ), rank );
	}

	private void OnPropertyChange(byte propID, object value)
	{
		// Returns unless propID is one of the two world boss IDs.
		if(propID != WBRemainCountPropertyID )
		{
			if(propID != WBResetCDPropertyID )
			{
				return;
			}
		}

		SetFightingCout(Server.Agent.WBRemainCount, Server.Agent.MaxWBPlayCount);
	}

	private void SetRatingValue(int rating)
	{
		RatingValue.text = rating.ToString();
	}

	private void SetFightingCout(uint currentCount, uint maxCount)
	{
		// For example, 2 and 5 give "2 / 5".
		FightingCountValue.text = currentCount + " / " + maxCount; 
	}

	private void CheckServerReturn()
	{
		// The second reply to arrive, in either order, is the one that triggers the fade.
		if(_isGetBossInfo && _isGetPlayerInfo)
		{
			_isServerAlreadyReturn = true;
			MainInfo.PlayForward();
		}
	}
}
