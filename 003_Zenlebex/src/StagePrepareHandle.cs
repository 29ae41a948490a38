/*
 * Drives the stage preparation panel shown before entering a normal stage, a challenge stage or a
 * world boss fight, choosing widgets and the server call from CurrentBelongSystem.
 * OpenStagePrepareUI must run first: it sets the mode and level data, fills the reward list or
 * boss card, and restores buff selections. Four buff slots share one selection array across the
 * PVE and IC button sets; slots 0–2 toggle locally, while slot 3 is bought through a confirm
 * window and filled from the server response. Play leads to EnterGame, whose success callback
 * applies the chosen buffs, remembers the PVE choice and undoes what Init set up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;

public class StagePrepareHandle : MonoBehaviour {
	/// <summary>
	/// The mode picks which button set, frame sprites and server entry call are used; None makes
	/// the click handler, the selection display and EnterGame return early.
	/// </summary>
	public enum BelongSystem
	{
		None,
		PVEStagePrepare,
		ICStagePrepare,
		WorldBoss,
	}

	public GameObject PVEGroupGameObject;
	/// <summary>
	/// Indexes 0–3 match the buff slots in _buffSelectStatus; Start subscribes every PVE entry
	/// directly, while null IC entries are skipped.
	/// </summary>
	public GameObject[] PVEBuffButtonGameOjects = new GameObject[4];
	public UISprite[] PVEBuffButtonSprites = new UISprite[4];
	public UILabel PVEBuffITipLabel;
	public UILabel[] PVEBuffConsumeGoldValueLabels = new UILabel[4];
	public UISprite[] PVESelectFrameSprite = new UISprite[4];
	public GameObject PVERefeshRandomBuffButtonGameObject;
	public UILabel PVERefreshLabel;
	public UIPanel PVEScrollViewPanel;
	public UIWidget PVEIconCardListDragAreaWidget;
	public SimpleItemCardHandle PVERewardItemGameObjcet; 
	public SimpleCharacterCardHandle PVERewardCharacterGameObjcet;

	public GameObject ICGroupGameObject;
	public GameObject[] ICBuffButtonGameOjects = new GameObject[4];
	public UISprite[] ICBuffButtonSprites = new UISprite[4];
	public UILabel ICBuffITipLabel;
	public UILabel[] ICBuffConsumeGoldValueLabels = new UILabel[4];
	public UISprite[] ICSelectFrameSprite = new UISprite[4];
	public GameObject ICRefeshRandomBuffButtonGameObject;
	public UILabel ICRefreshLabel;
	public UILabel BossInfoLabel;
	public SimpleCharacterCardHandle BossCharacterCardHandle;
	public UILabel BossInfoValueLabel;

	public GameObject ShopMallButtonGameObject;

	public GameObject PopFrameSpriteGameObject;
	public UILabel ConsumeActionPointLabel;

	public GameObject PlayButtonGameObject;
	public UILabel PlayButtonLabel;

	public Zenlebex.Sqs.Common.AttributeDatas.LevelModeAttributeData StageLevelData
	{
		get{ return _stageLevelData;}
	}

	private BelongSystem _belongSystem;
	public BelongSystem CurrentBelongSystem
	{
		get{ return _belongSystem;}
		set{ _belongSystem = value;}
	}

	/// <summary>
	/// Comment text, atlas and sprite of the last random buff received from the server, reapplied
	/// by OpenStagePrepareUI while _isRandomBuffExist is true.
	/// </summary>
	private string _randomBuffComment = string.Empty;

	private string _randomBuffAtlasName;

	private string _randomBuffSpriteName;

	private int _numOfActiveBuff;

	private ulong _buffTotalCost;

	/// <summary>
	/// Set true by OnGetPrepareLevelBuff; nothing in this file clears it, so a received random buff
	/// stays displayed and preselected on later openings.
	/// </summary>
	private bool _isRandomBuffExist;

	/// <summary>
	/// Pools of reward card objects reused between openings; OpenStagePrepareUI adds the template
	/// cards as the first entries, and only the first _rewardItemCount or _rewardCharacterCount
	/// entries are active.
	/// </summary>
	private List<GameObject> _rewardItemList =  new List<GameObject>();
	private List<GameObject> _rewardCharacterList = new List<GameObject>();
	/// <summary>
	/// Item whose icon and tip are shown on slot 2; OpenStagePrepareUI uses the same id as a
	/// literal.
	/// </summary>
	private uint _autoSkillItemID = 20001009u;
	private string _baseRewardItemName = "RewardGameObject";

	private GameObject _rewardCharacterModel;
	private int _rewardItemCount;
	private int _rewardCharacterCount;

	/// <summary>
	/// Holds the data of the received random buff so OnEnterGame can pass its BuffID.
	/// </summary>
	private ItemAttributeData _randomBuffData = new ItemAttributeData();
	/// <summary>
	/// Selection of the four buff slots, shared by the PVE and IC views and passed to the cost and
	/// activation calls.
	/// </summary>
	private bool[] _buffSelectStatus = new bool[4];

	/// <summary>
	/// Captured in Awake so the slot 3 button can return to its default look when no random buff
	/// exists.
	/// </summary>
	private UISprite _originalRandomBuffSprite;
	private UIAtlas _originalRandomBuffAtlas;
	private string _originalRandomBuffSpriteName;
	private UIAtlas _originalICRandomBuffAtlas;
	private string _originalICRandomBuffSpriteName;

	private UIGrid _rewardListGrid;

	private int _stageLevelID;
	private ulong _worldBossRoundID;
	/// <summary>
	/// -1 means no boss info was given; EnterGame sends nothing in WorldBoss mode until
	/// SetWorldBossInfo stores another value.
	/// </summary>
	private int _worldBossHP = -1;

	private Zenlebex.Sqs.Common.AttributeDatas.LevelModeAttributeData _stageLevelData;

	private static StagePrepareHandle _instance;
	/// <summary>
	/// Lazy accessor: with no instance yet, it asks UIManager to build the panel, finds the
	/// component in the scene and deactivates it, so the first access returns a hidden panel. Awake
	/// also assigns _instance when the panel wakes.
	/// </summary>
	public static StagePrepareHandle Instance
	{
		get
		{
			if (_instance==null)
			{
				UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_StagePrepare);
				_instance = FindObjectOfType(typeof(StagePrepareHandle)) as StagePrepareHandle;
				_instance.gameObject.SetActive(false);
			}
			return _instance;
		}
	}


	/// <summary>
	/// Counts selected slots; the setter turns negative values into 0, so an extra deselect cannot
	/// push the count below zero.
	/// </summary>
	public int NumOfActiveBuff
	{
		get{ return _numOfActiveBuff;}
		private set
		{
			if (value >= 0)
			{
				_numOfActiveBuff = value;
			}
			else
			{
				_numOfActiveBuff = 0;
			}
		}
	}

	private Dictionary<string, Zenlebex.Sqs.Common.CharInfoData> _friendList;

	/// <summary>
	/// Clears the remembered PVE selection, so the next OpenStagePrepareUI restores slots 0–2 as
	/// unselected.
	/// </summary>
	public void CleanUpPVEBuffStatus()
	{
		for (int i = 0; i < UICommon.Instance.PVELatestBuffSelectStatus.Length; i++)
		{
			UICommon.Instance.PVELatestBuffSelectStatus[i] = false;
		}
	}

	/// <summary>
	/// Caches the default slot 3 atlas and sprite names before any random buff replaces them, and
	/// gets the grid that lays out reward cards.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		_friendList = new Dictionary<string, CharInfoData>();
		_originalRandomBuffSprite = PVEBuffButtonSprites[3];
		_originalRandomBuffAtlas = PVEBuffButtonSprites[3].atlas;
		_originalRandomBuffSpriteName = PVEBuffButtonSprites[3].spriteName;
		_originalICRandomBuffAtlas = ICBuffButtonSprites[3].atlas;
		_originalICRandomBuffSpriteName = ICBuffButtonSprites[3].spriteName;
		_rewardListGrid = PVEIconCardListDragAreaWidget.GetComponent<UIGrid>();
		PVEIconCardListDragAreaWidget.autoResizeBoxCollider = true;
	}

	/// <summary>
	/// Both button sets feed the same handlers; BuffButtonOnClick works out the slot from the
	/// active mode.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < PVEBuffButtonGameOjects.Length; i++)
		{
			UIEventListener.Get(PVEBuffButtonGameOjects[i]).onClick += BuffButtonOnClick;
		}
		UIEventListener.Get(PVERefeshRandomBuffButtonGameObject).onClick += RefeshRandomBuffButtonOnClick;

		for (int i = 0; i < ICBuffButtonGameOjects.Length; i++)
		{
			if (ICBuffButtonGameOjects[i] != null)
			{
				UIEventListener.Get(ICBuffButtonGameOjects[i]).onClick += BuffButtonOnClick;
			}
		}
		UIEventListener.Get(ICRefeshRandomBuffButtonGameObject).onClick += RefeshRandomBuffButtonOnClick;


		UIEventListener.Get(ShopMallButtonGameObject).onClick += ShopMallButtonOnClick;

		UIEventListener.Get(PlayButtonGameObject).onClick += PlayButtonOnClick;

		PVEScrollViewPanel.depth = 41;

		UIManager.Instance.SetSpriteAtlasAndSpite(PVEBuffButtonSprites[2],
		                                          BaseData<uint, ItemAttributeData>.Data[_autoSkillItemID].IconAtlas,
		                                          BaseData<uint, ItemAttributeData>.Data[_autoSkillItemID].IconSprite);
	}

	/// <summary>
	/// Removes the handlers Start added, with the same null checks on IC buttons.
	/// </summary>
	private void OnDestroy()
	{
		for (int i = 0; i < PVEBuffButtonGameOjects.Length; i++)
		{
			UIEventListener.Get(PVEBuffButtonGameOjects[i]).onClick -= BuffButtonOnClick;
		}
		UIEventListener.Get(PVERefeshRandomBuffButtonGameObject).onClick -= RefeshRandomBuffButtonOnClick;

		for (int i = 0; i < ICBuffButtonGameOjects.Length; i++)
		{
			if (ICBuffButtonGameOjects[i] != null)
			{
				UIEventListener.Get(ICBuffButtonGameOjects[i]).onClick -= BuffButtonOnClick;
			}
		}
		UIEventListener.Get(ICRefeshRandomBuffButtonGameObject).onClick -= RefeshRandomBuffButtonOnClick;
		
		
		UIEventListener.Get(ShopMallButtonGameObject).onClick -= ShopMallButtonOnClick;
		
		UIEventListener.Get(PlayButtonGameObject).onClick -= PlayButtonOnClick;
	}

	/// <summary>
	/// Re-fits the drag collider and the grid on each showing, so they match the cards placed by
	/// the last SetRewardIconList.
	/// </summary>
	private void OnEnable()
	{
		PVEIconCardListDragAreaWidget.ResizeCollider();
		_rewardListGrid.Reposition();
	}

	/// <summary>
	/// Storing the stage id turns on the OnGUI friend buttons; recommended players then arrive in
	/// RevFriendList until DeInit unsubscribes.
	/// </summary>
	public void Init(int stageID)
	{
		_stageLevelID = stageID;

		Server.LobbyView.Agent.OnResFriendRecommend += RevFriendList;
		Server.LobbyView.Agent.ReqFriendRecommend();
	}

	/// <summary>
	/// Counterpart of Init, run after a successful entry; clearing the stage id hides the OnGUI
	/// buttons.
	/// </summary>
	private void DeInit()
	{
		_stageLevelID = 0;
		Server.LobbyView.Agent.OnResFriendRecommend -= RevFriendList;
		_friendList.Clear();
	}

	/// <summary>
	/// Immediate-mode buttons drawn only while a stage id is set; each one makes that entry's data
	/// the fellow for the stage.
	/// </summary>
	private void OnGUI()
	{
		if (_stageLevelID > 0)
		{
			GUILayout.BeginArea(new Rect(500f, (float)(Screen.height / 2), 150f, (float) Screen.height));

			foreach (KeyValuePair<string, CharInfoData> kvp in this._friendList)
			{
				if (GUILayout.Button(kvp.Key, GUILayout.Width(100f)))
				{
					StageManager.Instance.SetFellow(kvp.Value);
				}
			}

			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// 取得關卡的隨機增益
	/// </summary>
	/// <param name="itemIndex"></param>
	private void OnGetPrepareLevelBuff(uint itemIndex)
	{
		// Zero means no buff was granted and nothing changes. Otherwise the buff is cached, shown
		// on slot 3 of both views, selected, and the refresh buttons become visible.
		if (itemIndex > 0)
		{
			_randomBuffData = BaseData<uint, ItemAttributeData>.Data[itemIndex];
			_randomBuffAtlasName = BaseData<uint, ItemAttributeData>.Data[itemIndex].IconAtlas;
			_randomBuffSpriteName = BaseData<uint, ItemAttributeData>.Data[itemIndex].IconSprite;
			_randomBuffComment = BaseData<uint, ItemAttributeData>.Data[itemIndex].Comment;
			_isRandomBuffExist = true;
			UIManager.Instance.SetSpriteAtlasAndSpite(PVEBuffButtonSprites[3], _randomBuffAtlasName, _randomBuffSpriteName);
			UIManager.Instance.SetSpriteAtlasAndSpite(ICBuffButtonSprites[3], _randomBuffAtlasName, _randomBuffSpriteName);
			SetBuffSelectStatus(3, true);
			ShowRefeshRandomBuffButton(true);
		}
	}

	/// <summary>
	/// Rebuilds _friendList keyed by nickname; Dictionary.Add throws if two players share a
	/// nickname.
	/// </summary>
	public void RevFriendList(RecommendPlayerInfoData[] playerArray)
	{
		CharInfoData[] charInfos = new CharInfoData[playerArray.Length];

		this._friendList.Clear();
		int length = playerArray.Length;

		for (int i = 0; i < length; i++)
		{
			this._friendList.Add(playerArray[i].Nickname, charInfos[i]);
		}
	}
	#region BuffButton
	/// <summary>
	/// Finds the clicked object's index in the current mode's button set; WorldBoss shares the IC
	/// set. Slot 3 does not toggle: without a random buff it opens the purchase window, with one it
	/// only shows its tip. Slots 0–2 toggle.
	/// </summary>
	private void BuffButtonOnClick(GameObject go)
	{
		GameObject[] targetBuffObject;
		
		switch (this.CurrentBelongSystem)
		{
		case BelongSystem.None:
		default:
			return;
		case BelongSystem.PVEStagePrepare:
			targetBuffObject = PVEBuffButtonGameOjects;
			break;
		case BelongSystem.ICStagePrepare:
			targetBuffObject = ICBuffButtonGameOjects;
			break;
		case BelongSystem.WorldBoss:
			targetBuffObject = ICBuffButtonGameOjects;
			break;
		}

		for (int i = 0; i < targetBuffObject.Length; i++)
		{
			if (targetBuffObject[i] == go)
			{
				if (i == 3)
				{
					if (_isRandomBuffExist == false)
					{
						ShowBuyRandomBuffView();
					}
					else
					{
						SetBuffTip(3);
					}
				}
				else
				{
					SwitchBuffSelectStatus(i);
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// Refreshing asks for a new purchase through the same confirm window.
	/// </summary>
	private void RefeshRandomBuffButtonOnClick(GameObject gameObject)
	{
		ShowBuyRandomBuffView();
	}
	#endregion

	#region ShopMallButton
	private void ShopMallButtonOnClick(GameObject gameObject)
	{
		UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
		ShoppingMallHandle.Instance.OpenShoppingMallUI();
	}
	#endregion

	#region PlayButton
	private void PlayButtonOnClick(GameObject go)
	{
		// Reports the click by hierarchy path before moving on.
		EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(go));
		ShowFriendListView();
	}

	private void ShowRefeshRandomBuffButton(bool isVisible)
	{
		PVERefeshRandomBuffButtonGameObject.gameObject.SetActive(isVisible);
		ICRefeshRandomBuffButtonGameObject.gameObject.SetActive(isVisible);
	}

	#region FriendListView
	/// <summary>
	/// PVE opens the partner list to pick a fellow; other modes enter at once with friend id 0.
	/// </summary>
	private void ShowFriendListView()
	{
		if (CurrentBelongSystem == BelongSystem.PVEStagePrepare)
		{
			UIManager.Instance.OpenUI(UIManager.SystemUIType.Partner, false);
			PartnerListHandle.Instance.OpenPartnerListUI();
		}
		else
		{
			EnterGame(0u);
		}
	}
	#endregion

	#region BuyRandomBuffView
	/// <summary>
	/// Builds a consume-confirm window showing the current RandomBuffPrice; the answer arrives in
	/// BuyRandomBuffViewCallBack.
	/// </summary>
	private void ShowBuyRandomBuffView()
	{
		ConfirmWindowsHandle.ContentFormat contentFormat = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(1631),
			UIUtil.GetUILocalizeMsg(1632),
			UIUtil.GetUILocalizeMsg(1633),
			UIUtil.GetUILocalizeMsg(1624),
			null,
			UICommon.Instance.RandomBuffPrice.ToString(),
			null);

		ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType,
			contentFormat,
			BuyRandomBuffViewCallBack);
	}

	/// <summary>
	/// The window is hidden whether or not the purchase was confirmed.
	/// </summary>
	private void BuyRandomBuffViewCallBack(bool isConfirm)
	{
		if (isConfirm)
		{
			BuyRandomBuff();
		}
		ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
	}
	#endregion

	/// <summary>
	/// 購買隨機增幅
	/// </summary>
	private void GetRandomBuff()
	{
		// Plain assignment replaces any earlier handler, so repeated requests do not stack
		// callbacks.
		Server.Agent.OnGetPrepareLevelBuff = OnGetPrepareLevelBuff;
		Server.Agent.ReqPrepareLevelBuff();
	}
	#endregion

	#region BuffSelectStatus
	/// <summary>
	/// 檢查是否需要對BuffTip做設定
	/// </summary>
	private void CheckBuffTipStatus()
	{
		// Runs after a deselect. With nothing selected it passes 4, one past the last slot, for
		// the no-selection tip. Otherwise the lowest selected slot's tip is shown; with slots 1
		// and 3 selected, slot 1's tip appears.
		if (NumOfActiveBuff == 0)
		{
			SetBuffTip(4);
		}
		else
		{
			for (int i = 0; i < _buffSelectStatus.Length; i++)
			{
				if (_buffSelectStatus[i] == true)
				{
					SetBuffTip(i);
					break;
				}
			}
		}
	}
	#endregion

	#region RewardList
	private void SetRewardIconList(LevelModeAttributeData stageLevelData)
	{
		// Fills the pooled cards from the stage's loot list; InitRewardIconList must run first so
		// both counters start at 0. Loot ids missing from the loot table are skipped.
		List<int> _stageRewardItemList = LootAttributeData.GetLootData(stageLevelData.LootTypeID);

		if (_stageRewardItemList.Count > 0)
		{
			LootAttributeData temporaryLootAttributeData;

			ItemAttributeData temporaryItemAttributeData;
			EquipAttributeData temporaryEquipAttributeData;

			CharactersAttributeData temporaryCharactersAttributeData;
			
			for (int i = 0; i < _stageRewardItemList.Count; i++)
			{
				if (LootAttributeData.Data.TryGetValue(_stageRewardItemList[i], out temporaryLootAttributeData))
				{
					if (temporaryLootAttributeData.LootType != ItemType.Char)
					{
						GameObject rewardGameObject;
						
						// A card is cloned from the template only when the pool is used up;
						// otherwise the next pooled card is reused.
						if (_rewardItemCount >= _rewardItemList.Count)
						{
							rewardGameObject = UIManager.Instance.DuplicateGameObjectAndInit(PVERewardItemGameObjcet.gameObject);
							_rewardItemList.Add(rewardGameObject);
						}
						else
						{
							rewardGameObject = _rewardItemList[_rewardItemCount];
						}
						_rewardItemCount++;
						rewardGameObject.SetActive(true);
						
						SimpleItemCardHandle temporarySimpleCardHandle;
						
						// Loot types at or above ItemType.Item are looked up as items, while lower
						// non-character types are looked up in the equipment table. This depends
						// on the declared order of ItemType.
						if (temporaryLootAttributeData.LootType >= ItemType.Item)
						{
							temporaryItemAttributeData = ItemAttributeData.GetItemAttribute(temporaryLootAttributeData.ItemTypeID);
							temporarySimpleCardHandle = rewardGameObject.GetComponent<SimpleItemCardHandle>();
							// Name offsets of 0, +30 and +80 keep item, equipment and character
							// card names apart for the same loot index.
							temporarySimpleCardHandle.gameObject.name = _baseRewardItemName + i.ToString();
							temporarySimpleCardHandle.SetSimpleItemCardData(temporaryItemAttributeData);
						}
						else
						{
							temporaryEquipAttributeData = EquipAttributeData.Data[temporaryLootAttributeData.ItemTypeID];
							temporarySimpleCardHandle = rewardGameObject.GetComponent<SimpleItemCardHandle>();
							temporarySimpleCardHandle.gameObject.name = _baseRewardItemName + (i+30).ToString();
							temporarySimpleCardHandle.SetSimpleItemCardData(temporaryEquipAttributeData);
						}
					}
					else if (temporaryLootAttributeData.LootType == ItemType.Char)
					{
						GameObject rewardGameObject;
						
						if (_rewardCharacterCount >= _rewardCharacterList.Count)
						{
							rewardGameObject = UIManager.Instance.DuplicateGameObjectAndInit(PVERewardCharacterGameObjcet.gameObject);
							_rewardCharacterList.Add(rewardGameObject);
						}
						else
						{
							rewardGameObject = _rewardCharacterList[_rewardCharacterCount];
						}
						_rewardCharacterCount++;
						rewardGameObject.SetActive(true);
						CharactersAttributeData.Data.TryGetValue(temporaryLootAttributeData.ItemTypeID, out temporaryCharactersAttributeData);
						SimpleCharacterCardHandle temporarySimpleCharacterCardHandle = rewardGameObject.GetComponent<SimpleCharacterCardHandle>();
						temporarySimpleCharacterCardHandle.gameObject.name = _baseRewardItemName + (i + 80).ToString();
						temporarySimpleCharacterCardHandle.SetSimpleCharacterCardData(temporaryCharactersAttributeData);
					}
				}
			}

			// Height counts every loot entry, skipped ones included, with integer division: 7
			// entries and cellHeight 100 give (1+1)*100 = 200; 3 entries give 100, which is raised
			// to the 146 minimum.
			int getHeight = (int)Mathf.Abs(((_stageRewardItemList.Count/5) + 1) * _rewardListGrid.cellHeight);

			if (getHeight < 146)
			{
				PVEIconCardListDragAreaWidget.SetDimensions(PVEIconCardListDragAreaWidget.width, 146);
			}
			else
			{
				PVEIconCardListDragAreaWidget.SetDimensions(PVEIconCardListDragAreaWidget.width, getHeight);
			}
		}
		
	}

	/// <summary>
	/// 對Buff狀態作轉換
	/// </summary>
	/// <param name="buffIndex">
	/// Buff index.
	/// 
	/// 0 = 開啟攻擊增幅
	/// 1 = 開啟防禦增幅
	/// 2 = 開啟自動技能增幅
	/// 3 = 開啟隨機增幅 
	/// </param>
	private void SwitchBuffSelectStatus(int buffIndex)
	{
		// Flips one slot; only slots 0–2 come here, as slot 3 is set through the purchase path.
		SetBuffSelectStatus(buffIndex, !_buffSelectStatus[buffIndex]);
	}

	/// <summary>
	/// The array is written first, but in None mode the method returns before touching the frame
	/// sprites, the counter or the tip. The counter moves on every call, even when the slot already
	/// had that value.
	/// </summary>
	private void SetBuffSelectStatus(int buffIndex, bool selectStatus)
	{
		_buffSelectStatus[buffIndex] = selectStatus;

		switch (this.CurrentBelongSystem)
		{
		case BelongSystem.None:
		default:
			return;
		case BelongSystem.PVEStagePrepare:
			PVESelectFrameSprite[buffIndex].gameObject.SetActive(_buffSelectStatus[buffIndex]);
			break;
		case BelongSystem.ICStagePrepare:
			// Some IC slots may have no frame sprite, hence the null checks.
			if (ICSelectFrameSprite[buffIndex] != null)
			{
				ICSelectFrameSprite[buffIndex].gameObject.SetActive(_buffSelectStatus[buffIndex]);
			}
			break;
		case BelongSystem.WorldBoss:
			if (ICSelectFrameSprite[buffIndex] != null)
			{
				ICSelectFrameSprite[buffIndex].gameObject.SetActive(_buffSelectStatus[buffIndex]);
			}
			break;
		}

		// Selecting shows that slot's tip; deselecting picks a tip from the slots still selected.
		if (selectStatus == true)
		{
			NumOfActiveBuff ++;
			SetBuffTip(buffIndex);
		}
		else
		{
			NumOfActiveBuff --;
			CheckBuffTipStatus();
		}
	}
	#endregion

	#region BuffTip
	/// <summary>
	/// Writes the same text to the PVE and IC labels in every mode; the slot index is cast straight
	/// to PVEBuffType, so slot order must match that enum.
	/// </summary>
	private void SetBuffTip(int buffIndex)
	{
		switch ((UICommon.PVEBuffType)buffIndex)
		{
		case UICommon.PVEBuffType.AttackBuff:
			PVEBuffITipLabel.text = BaseData<uint, ItemAttributeData>.Data[20001001u].Comment;
			ICBuffITipLabel.text = BaseData<uint, ItemAttributeData>.Data[20001001u].Comment;
			break;
		case UICommon.PVEBuffType.DefenceBuff:
			PVEBuffITipLabel.text = BaseData<uint, ItemAttributeData>.Data[20001002u].Comment;
			ICBuffITipLabel.text = BaseData<uint, ItemAttributeData>.Data[20001002u].Comment;
			break;
		case UICommon.PVEBuffType.AutoSkillBuff:
			PVEBuffITipLabel.text = BaseData<uint, ItemAttributeData>.Data[_autoSkillItemID].Comment;
			ICBuffITipLabel.text = BaseData<uint, ItemAttributeData>.Data[_autoSkillItemID].Comment;
			break;
		// Before a random buff exists, slot 3 shows the same localized text as no selection.
		case UICommon.PVEBuffType.RandomBuff:
			if (_isRandomBuffExist)
			{
				PVEBuffITipLabel.text = _randomBuffComment;
				ICBuffITipLabel.text = _randomBuffComment;
			}
			else
			{
				PVEBuffITipLabel.text = UIUtil.GetUILocalizeMsg(1629);
				ICBuffITipLabel.text = UIUtil.GetUILocalizeMsg(1629);
			}
			break;
		case UICommon.PVEBuffType.None:
		default:
			PVEBuffITipLabel.text = UIUtil.GetUILocalizeMsg(1629);
			ICBuffITipLabel.text = UIUtil.GetUILocalizeMsg(1629);
			break;
		}
	}
	#endregion

	/// <summary>
	/// Resets the cost, then charges for the selected slots from the level data and sends the
	/// mode's entry request; only PVE uses friendID, and None returns without a request.
	/// </summary>
	public void EnterGame(ulong friendID)
	{
		_buffTotalCost = 0u;

		switch (this.CurrentBelongSystem)
		{
		case BelongSystem.None:
		default:
			return;
		case BelongSystem.PVEStagePrepare:
			_buffTotalCost = UICommon.Instance.CountBuffConsumeMoney(_buffSelectStatus, _stageLevelData);
			GameNetwork.EnterGame(_stageLevelID, _buffTotalCost, friendID, OnEnterGame);
			break;
		case BelongSystem.ICStagePrepare:
			_buffTotalCost = UICommon.Instance.CountBuffConsumeMoney(_buffSelectStatus, _stageLevelData);
			
			GameNetwork.EnterChallenge(_stageLevelID, UICommon.Instance.NowChallengeLevelLastWave, _buffTotalCost, OnEnterGame);
			break;
		case BelongSystem.WorldBoss:
			// Without boss info from SetWorldBossInfo no request is sent, so OnEnterGame does not
			// run.
			if (_worldBossHP != -1)
			{
				_buffTotalCost = UICommon.Instance.CountBuffConsumeMoney(_buffSelectStatus, _stageLevelData);
				GameNetwork.EnterWorldBoss(_stageLevelID, _worldBossRoundID, _buffTotalCost, OnEnterGame);
			}
			break;
		}
	}

	/// <summary>
	/// On failure nothing happens, so the selections and the state from Init remain.
	/// </summary>
	private void OnEnterGame(bool isEnterGamddeSuccess)
	{
		if (isEnterGamddeSuccess)
		{
			//關卡
			if (_buffSelectStatus[3])
			{
				//有隨機buff被開啟
				UICommon.Instance.ActivePVEBuff(_buffSelectStatus, _randomBuffData.BuffID, _stageLevelData);
			}
			else
			{
				UICommon.Instance.ActivePVEBuff(_buffSelectStatus, 0, _stageLevelData);
			}

			// Only PVE remembers the choice for the next opening and applies the partner picked in
			// the partner list; partner data with a FriendID of 0 is skipped.
			if (CurrentBelongSystem == BelongSystem.PVEStagePrepare)
			{
				for (int i = 0; i < UICommon.Instance.PVELatestBuffSelectStatus.Length; i++)
				{
					UICommon.Instance.PVELatestBuffSelectStatus[i] = _buffSelectStatus[i];
				}

				if (PartnerListHandle.Instance.PartnerData.FriendID != 0)
				{
					// An NPC partner also has its cooldown started.
					if (FriendManager.GetNPCFriendsData().Contains(PartnerListHandle.Instance.PartnerData) == true)
					{
						FriendManager.SetNpcCDTime(PartnerListHandle.Instance.PartnerData);
					}

					StageManager.Instance.SetFellow(PartnerListHandle.Instance.PartnerData.CharData);
				}
			}

			// Runs last, so the friend subscription and list remain until an entry succeeds.
			DeInit();
		}
	}

	#region InitRewardIconList
	/// <summary>
	/// Hides every pooled card and rewinds the counters so SetRewardIconList reuses pool entries
	/// from the start.
	/// </summary>
	private void InitRewardIconList()
	{
		_rewardItemCount = 0;
		_rewardCharacterCount = 0;

		for (int i = 0; i < _rewardCharacterList.Count; i++)
		{
			_rewardCharacterList[i].SetActive(false);
		}
		
		for (int i = 0; i < _rewardItemList.Count; i++)
		{
			_rewardItemList[i].SetActive(false);
		}
	}
	#endregion

	public void BuyRandomBuff()
	{
		GetRandomBuff();
	}

	public void HideStagePrepareUI()
	{
		
	}

	/// <summary>
	/// The mode is stored first because SetBuffSelectStatus and the click handlers switch on it.
	/// The level data needs at least two RecommendItems, which fill slots 0 and 1 of both views.
	/// </summary>
	public void OpenStagePrepareUI(BelongSystem belongSystem, LevelModeAttributeData stageLevelData)
	{
		CurrentBelongSystem = belongSystem;

		_stageLevelData = stageLevelData;

		_stageLevelID = _stageLevelData.LevelIndex;

		TeamInfoHandle.Instance.OpenTeamInfoUI();
		TeamInfoHandle.Instance.SetStageLevel(stageLevelData.LevelType, stageLevelData);
		TeamInfoHandle.Instance.SetStageFunction(TeamInfoHandle.StageFunctionTitle.StagePrepare);

		switch (belongSystem)
		{
		case BelongSystem.PVEStagePrepare:
			//爆率道具
			if (_rewardItemList.Contains(PVERewardItemGameObjcet.gameObject) == false)
			{
				_rewardItemList.Add(PVERewardItemGameObjcet.gameObject);
			}
			if (_rewardCharacterList.Contains(PVERewardCharacterGameObjcet.gameObject) == false)
			{
				_rewardCharacterList.Add(PVERewardCharacterGameObjcet.gameObject);
			}

			InitRewardIconList();
			SetRewardIconList(_stageLevelData);
			//ui
			ConsumeActionPointLabel.text = UICommon.Instance.String_Subtract + stageLevelData.CostXXX.ToString();
			PopFrameSpriteGameObject.SetActive(true);
			PVEGroupGameObject.SetActive(true);
			ICGroupGameObject.SetActive(false);
			break;
		case BelongSystem.ICStagePrepare:
			CharactersAttributeData tempChatacterData;
			// The first mob id becomes the boss card; it is looked up in the character table here
			// and in the mob table for WorldBoss.
			if (stageLevelData.MobCharIDs.Count > 0 && CharactersAttributeData.Data.TryGetValue(Convert.ToUInt32(stageLevelData.MobCharIDs[0]), out tempChatacterData))
			{
				BossCharacterCardHandle.SetSimpleCharacterCardData(tempChatacterData);
				BossInfoValueLabel.text = tempChatacterData.Comment;
			}


			PopFrameSpriteGameObject.SetActive(false);
			PVEGroupGameObject.SetActive(false);
			ICGroupGameObject.SetActive(true);
			break;
		case BelongSystem.WorldBoss:
			if (stageLevelData.MobCharIDs.Count > 0)
			{
				MobsAttributeData tempMobData;
				if (MobsAttributeData.Data.TryGetValue(Convert.ToUInt32(stageLevelData.MobCharIDs[0]), out tempMobData))
				{
					BossCharacterCardHandle.SetSimpleCharacterCardData(tempMobData);
					BossInfoValueLabel.text = tempMobData.Comment;
				}
				else
				{
					CommonLogger.Debug("@@@@ [CharactersAttributeData.Data.TryGetValue == false] @@@@");
				}
				
			}
			
			PopFrameSpriteGameObject.SetActive(false);
			PVEGroupGameObject.SetActive(false);
			ICGroupGameObject.SetActive(true);
			break;
		default:
			break;
		}

		// Slots 0 and 1 take icon and price from the level's recommended items; slot 2 below uses
		// a fixed item, and only on the PVE side.
		for (int i = 0; i < 2; i++)
		{
			UIManager.Instance.SetSpriteAtlasAndSpite(PVEBuffButtonSprites[i], 
			                                          BaseData<uint, ItemAttributeData>.Data[Convert.ToUInt32(stageLevelData.RecommendItems[i])].IconAtlas,
			                                          BaseData<uint, ItemAttributeData>.Data[Convert.ToUInt32(stageLevelData.RecommendItems[i])].IconSprite);
			PVEBuffConsumeGoldValueLabels[i].text = BaseData<uint, ItemAttributeData>.Data[Convert.ToUInt32(stageLevelData.RecommendItems[i])].Price.ToString();
			UIManager.Instance.SetSpriteAtlasAndSpite(ICBuffButtonSprites[i], 
			                                          BaseData<uint, ItemAttributeData>.Data[Convert.ToUInt32(stageLevelData.RecommendItems[i])].IconAtlas,
			                                          BaseData<uint, ItemAttributeData>.Data[Convert.ToUInt32(stageLevelData.RecommendItems[i])].IconSprite);
			ICBuffConsumeGoldValueLabels[i].text = BaseData<uint, ItemAttributeData>.Data[Convert.ToUInt32(stageLevelData.RecommendItems[i])].Price.ToString();


		}
		UIManager.Instance.SetSpriteAtlasAndSpite(PVEBuffButtonSprites[2],
		                                          BaseData<uint, ItemAttributeData>.Data[20001009u].IconAtlas,
		                                          BaseData<uint, ItemAttributeData>.Data[20001009u].IconSprite);
		PVEBuffConsumeGoldValueLabels[2].text = BaseData<uint, ItemAttributeData>.Data[20001009u].Price.ToString();

		// Restores slots 0–2 from the last successful PVE entry; the localized tip set right after
		// overwrites any tip these calls showed.
		for (int i = 0; i < 3; i++)
		{
			SetBuffSelectStatus(i, UICommon.Instance.PVELatestBuffSelectStatus[i]);
		}
		PVEBuffITipLabel.text = UIUtil.GetUILocalizeMsg(1629);
		ICBuffITipLabel.text = UIUtil.GetUILocalizeMsg(1629);
		
		PVEBuffConsumeGoldValueLabels[3].text = UICommon.Instance.RandomBuffPrice.ToString();
		ICBuffConsumeGoldValueLabels[3].text = UICommon.Instance.RandomBuffPrice.ToString();
		// Slot 3 either shows the held random buff again, selected, or returns to its default
		// look, deselected, with the refresh buttons hidden.
		if (_isRandomBuffExist == true)
		{
			CommonLogger.Error(_randomBuffAtlasName);
			CommonLogger.Error(_randomBuffSpriteName);
			UIManager.Instance.SetSpriteAtlasAndSpite(PVEBuffButtonSprites[3], _randomBuffAtlasName, _randomBuffSpriteName);
			UIManager.Instance.SetSpriteAtlasAndSpite(ICBuffButtonSprites[3], _randomBuffAtlasName, _randomBuffSpriteName);
			SetBuffSelectStatus(3, true);
			ShowRefeshRandomBuffButton(true);
		}
		else
		{
			PVEBuffButtonSprites[3] = _originalRandomBuffSprite;
			PVEBuffButtonSprites[3].atlas = _originalRandomBuffAtlas;
			PVEBuffButtonSprites[3].spriteName = _originalRandomBuffSpriteName;
			ICBuffButtonSprites[3].atlas = _originalICRandomBuffAtlas;
			ICBuffButtonSprites[3].spriteName = _originalICRandomBuffSpriteName;
			SetBuffSelectStatus(3, false);
			ShowRefeshRandomBuffButton(false);
		}
	}
	
	/// <summary>
	/// Must run before EnterGame in WorldBoss mode; a bossHP of -1 keeps entry blocked.
	/// </summary>
	public void SetWorldBossInfo(ulong roundID, int bossHP)
	{
		_worldBossRoundID = roundID;
		_worldBossHP = bossHP;
	}
}
