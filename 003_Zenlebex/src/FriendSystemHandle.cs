/*
 * Drives a friend panel whose three tabs (friend list, pending applications and recommendations)
 * share one looping scroll view. Start fetches the friend list and then the recommendations from
 * the server, and selects the first tab only in the innermost callback. Selecting a tab goes
 * through the CurrentType setter. It detaches the old tab's handlers from the static
 * FriendObjectHandle and FriendManager events and attaches the new tab's, so the same row buttons
 * and change notifications trigger different actions per tab. Each data refresh first restyles the
 * header for the current tab and then loads its list; only the friend list is sorted, by the
 * chosen key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;


public class FriendSystemHandle : MonoBehaviour
{
	public enum FunctionType
	{
		FriendList,
		ApplyList,
		RecommandList,
	}

	public enum SortType
	{
		WB,
		PVP,
	}

	public GameObject TitleGroup;
	public UILabel FriendTitle;
	public UILabel FriendCount;
	public UILabel CountUnit;
	public UILabel SequenceTitle;
	public GameObject WBSortButton;
	public GameObject PVPSortButton;
	public UIPanel ScrollViewPanel;

	public UILoopScrollView LoopSV;

	public delegate void FuctionTypeChange();
	public FuctionTypeChange OnFuctionTypeChange = null;

	public List<UIButtonHandle> Tabs = new List<UIButtonHandle>();

	private FunctionType _currentType;
	private string _waitAcceptTitle;
	private string _friendListTitle;
	private string _recommendTitle;
	private string _listCountTitle;
	private bool _isInit;
	private SortType _sortType;

	#region Instance
	private static FriendSystemHandle _instance;

	public static FriendSystemHandle Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(FriendSystemHandle)) as FriendSystemHandle;
			}

			if (_instance == null)
			{
				UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_FriendSystem);
				_instance = FindObjectOfType(typeof(FriendSystemHandle)) as FriendSystemHandle;
				_instance.gameObject.SetActive(false);
			}

			return _instance;
		}
	}

	/// <summary>
	/// The setter always runs DeInit for the old type before Init for the new one, so reselecting
	/// the same tab leaves one subscription, not two.
	/// </summary>
	public FunctionType CurrentType
	{
		get
		{
			return _currentType;
		}
		set
		{
			DeInit();
			
			_currentType = value;
			
			Init();
		}
	}

	/// <summary>
	/// _sortType starts at WB, the first enum value, so the friend list is sorted by WB until a
	/// sort button is pressed.
	/// </summary>
	public SortType CurrentSort
	{
		get
		{
			return _sortType;
		}
		private set
		{
			_sortType = value;
		}
	}
	#endregion

	public void OpenFriendSystemUI()
	{
		TabsOnClick(Tabs[0].gameObject);
	}

	private void Awake()
	{
		_instance = this;
	}

	private void Start()
	{
		_waitAcceptTitle = UIUtil.GetUILocalizeMsg(1208);
		_friendListTitle = UIUtil.GetUILocalizeMsg(1207);
		_recommendTitle = UIUtil.GetUILocalizeMsg(1209);

		for (int i = 0; i < Tabs.Count; i++)
		{
			UIEventListener.Get(Tabs[i].gameObject).onClick += TabsOnClick;
		}

		UIEventListener.Get(WBSortButton).onClick += WBSortOnClick;
		UIEventListener.Get(PVPSortButton).onClick += PVPSortOnClick;

		ScrollViewPanel.depth = 32;

		// The requests are chained, so the first tab is shown only after both lists have been
		// fetched.
		FriendManager.GetFriendListFromServer(() =>
		{
			FriendManager.GetRecommandFriendsFromServer(() =>
			{				
				TabsOnClick(Tabs[0].gameObject);
			});
		});
	}

	private void Update()
	{
		
	}

	private void OnDestroy()
	{
		for (int i = 0; i < Tabs.Count; i++)
		{
			UIEventListener.Get(Tabs[i].gameObject).onClick -= TabsOnClick;
		}

		UIEventListener.Get(WBSortButton).onClick -= WBSortOnClick;
		UIEventListener.Get(PVPSortButton).onClick -= PVPSortOnClick;

		// Detaches the current tab's handlers from the static events, which would otherwise keep
		// calling into this destroyed object.
		DeInit();
	}

	

	#region Event Function
	/// <summary>
	/// Tabs are matched by position through the enum cast: index 0 is FriendList, 1 is ApplyList
	/// and 2 is RecommandList. The clicked tab is pressed and loaded, and every other tab is set to
	/// normal.
	/// </summary>
	private void TabsOnClick(GameObject go)
	{
		for (int i = 0; i < Tabs.Count; i++)
		{
			if (go == Tabs[i].gameObject)
			{
				Tabs[i].SetPress();

				CurrentType = (FunctionType)i;

				if (CurrentType == FunctionType.RecommandList)
				{
					SetRecommandData();
				}
				else
				{
					SetFriendsData();
				}				
			}
			else
			{
				Tabs[i].SetNormal();
			}
            
		}
	}

	private void WBSortOnClick(GameObject go)
	{
		CurrentSort = SortType.WB;

		SetFriendsData();
	}

	private void PVPSortOnClick(GameObject go)
	{
		CurrentSort = SortType.PVP;

		SetFriendsData();
	}
	#endregion

	private void SetRecommandData()
	{
		ChangeToStyle();
		
		LoopSV.SetDatas(new ArrayList(FriendManager.GetRecommandFriendsData()));
	}

	/// <summary>
	/// Serves both the friend and apply tabs and is the OnFriendListChange handler. In the
	/// recommend tab it only restyles the header and loads no list.
	/// </summary>
	private void SetFriendsData()
	{
		ChangeToStyle();

		if (CurrentType == FunctionType.FriendList)
		{
			List<FriendInfoData> friendList = FriendManager.GetFriendsListData();

			if (CurrentSort == SortType.WB)
			{
				SortWB(friendList);
			}
			else if (CurrentSort == SortType.PVP)
			{
				SortPVP(friendList);
			}

			LoopSV.SetDatas(new ArrayList(friendList));
		}
		else if (CurrentType == FunctionType.ApplyList)
		{
			LoopSV.SetDatas(new ArrayList(FriendManager.GetApplyListData()));
		}
	}

	/// <summary>
	/// Each tab binds the two row buttons to different actions. Friends get delete and friend
	/// point, applications get delete and accept, and recommendations get only invite, on button 1.
	/// DeInit must mirror this switch case by case so that every added handler is removed.
	/// </summary>
	private void Init()
	{
		switch (CurrentType)
		{
			case FunctionType.FriendList:
				FriendObjectHandle.Function1OnClickCallback += DeleteFriednd;
				FriendObjectHandle.Function2OnClickCallback += FriendPoint;
				FriendManager.OnFriendListChange += SetFriendsData;
				break;
			case FunctionType.ApplyList:
				FriendObjectHandle.Function1OnClickCallback += DeleteFriednd;
				FriendObjectHandle.Function2OnClickCallback += AcceptFriend;
				FriendManager.OnFriendListChange += SetFriendsData;
				break;
			case FunctionType.RecommandList:
				FriendObjectHandle.Function1OnClickCallback += InviteFriend;
				FriendManager.OnFriendRecommandChange += SetRecommandData;
				break;
		}
	}

	private void DeInit()
	{
		switch (CurrentType)
		{
			case FunctionType.FriendList:
				FriendObjectHandle.Function1OnClickCallback -= DeleteFriednd;
				FriendObjectHandle.Function2OnClickCallback -= FriendPoint;
				FriendManager.OnFriendListChange -= SetFriendsData;
				break;
			case FunctionType.ApplyList:
				FriendObjectHandle.Function1OnClickCallback -= DeleteFriednd;
				FriendObjectHandle.Function2OnClickCallback -= AcceptFriend;
				FriendManager.OnFriendListChange -= SetFriendsData;
				break;
			case FunctionType.RecommandList:
				FriendObjectHandle.Function1OnClickCallback -= InviteFriend;
				FriendManager.OnFriendRecommandChange -= SetRecommandData;
				break;
		}
	}

	/// <summary>
	/// The count label shows the list size against a cap: 50 for friends and 30 for applications.
	/// Recommendations show no count and hide the unit label.
	/// </summary>
	private void ChangeToStyle()
	{
		switch (CurrentType)
		{
			case FunctionType.FriendList:
				TitleGroup.SetActive(true);
				WBSortButton.SetActive(true);
				PVPSortButton.SetActive(true);
				SequenceTitle.gameObject.SetActive(true);

				FriendTitle.text = _friendListTitle;
				FriendCount.text = FriendManager.GetFriendsListData().Count.ToString() + " / 50";   
				CountUnit.gameObject.SetActive(true);
				break;
			case FunctionType.ApplyList:
				TitleGroup.SetActive(true);
				WBSortButton.SetActive(false);
				PVPSortButton.SetActive(false);
				SequenceTitle.gameObject.SetActive(false);

				FriendTitle.text = _waitAcceptTitle;
				FriendCount.text = FriendManager.GetApplyListData().Count.ToString() + " / 30";
				CountUnit.gameObject.SetActive(true);
				break;
			case FunctionType.RecommandList:
				TitleGroup.SetActive(true);
				WBSortButton.SetActive(false);
				PVPSortButton.SetActive(false);
				SequenceTitle.gameObject.SetActive(false);

				FriendTitle.text = _recommendTitle;
				FriendCount.text = string.Empty;
				CountUnit.gameObject.SetActive(false);
				break;
			default:
				break;
		}
	}


	private void DeleteFriednd(ulong friendID)
	{
		FriendManager.DeleteFriend(friendID);
	}

	private void VisitFriend(ulong friendID)
	{
	}

	private void FriendPoint(ulong friendID)
	{
		FriendManager.PresentFriendPoint(friendID);
	}

	private void WakeUpFriend(ulong friendID)
	{
	}

	/// <summary>
	/// Accepting is refused with a localized confirm box once the friend list holds 50, the same
	/// cap the header shows. For example, 49 friends allows an accept and 50 does not.
	/// </summary>
	private void AcceptFriend(ulong friendID)
	{
		if (FriendManager.GetFriendsListData().Count < 50)
		{
			FriendManager.AcceptFriend(friendID);
		}
		else
		{
			UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1210), null);
		}
	}

	/// <summary>
	/// Invites are held to the same 50-friend cap as accepting.
	/// </summary>
	private void InviteFriend(ulong friendID)
	{	
		if (FriendManager.GetFriendsListData().Count < 50)
		{
			FriendManager.InviteFriend(friendID);
		}
		else
		{
			UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1210), null);
		}
	}	

	/// <summary>
	/// Sorts the list in place by WBRating descending, with ties broken by FriendID descending.
	/// </summary>
	private void SortWB(List<FriendInfoData> friendList)
	{
		friendList.Sort(new Comparison<FriendInfoData>(delegate(FriendInfoData a, FriendInfoData b)
		{
			if (a.WBRating > b.WBRating)
			{
				return -1;
			}
			else if (a.WBRating == b.WBRating)
			{
				if (a.FriendID > b.FriendID)
				{
					return -1;
				}

				return 1;
			}

			return 1;
		}));
	}

	/// <summary>
	/// Sorts the list in place by PVPRank ascending, then PvPRating descending, then FriendID
	/// descending.
	/// </summary>
	private void SortPVP(List<FriendInfoData> friendList)
	{
		friendList.Sort(new Comparison<FriendInfoData>(delegate(FriendInfoData a, FriendInfoData b)
		{
			if (a.PVPRank < b.PVPRank)
			{
				return -1;
			}
			else if (a.PVPRank == b.PVPRank)
			{
				if (a.PvPRating > b.PvPRating)
				{
					return -1;
				}
				else if (a.PvPRating == b.PvPRating)
				{
					if (a.FriendID > b.FriendID)
					{
						return -1;
					}

					return 1;
				}

				return 1;
			}

			return 1;
		}));
	}
}
