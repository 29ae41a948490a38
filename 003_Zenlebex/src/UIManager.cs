/*
 * Central NGUI manager: it builds lookup tables in Awake, spawns panel prefabs on demand, and
 * keeps a stack of opened lobby systems whose panels it hides and shows. CreatePanel turns a
 * UIPanelType into a prefab path, an anchor root, a local offset and a render layer, then parents
 * the spawned object and records it in _uiPanelMap. GetPanel, SetPanelVisible and
 * ChangePanelStatus read that map and fill it lazily. OpenUI and CloseCurrentUI move the
 * _systemUIList stack, toggling the panel lists mapped to each SystemUIType. It also letterboxes
 * the cameras to a 1280x720 design size, plays pooled UI effects, drives a render-to-texture
 * character camera, and moves widgets into a focus panel for the guide.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Used as a scene singleton through Instance. Most members assume Awake has already run, because
/// Awake fills _uiRootMap and the hand-registered panel entries. CreatePanel and the SetParent
/// overloads index those maps directly.
/// </summary>
public class UIManager : MonoBehaviour
{
	//--For UIScale----------------------------
	public GameObject NGUIRoot;

	/// <summary>
	/// NGUICamera1 converts the mouse position in Update and the effect position in PlayUIEffect.
	/// Like the other three NGUI cameras, it gets the letterboxed viewport rect in AdjustUIScale.
	/// </summary>
	public Camera NGUICamera1;
	/// <summary>
	/// NGUICamera2 becomes the sourceCamera of the character-texture UIViewport. The 3D model is
	/// therefore framed relative to widgets that this camera renders.
	/// </summary>
	public Camera NGUICamera2;
	/// <summary>
	/// Spawned from Common/UICharacterTextureCamera on the first character or 3D texture call and
	/// reused afterwards. CharCamera returns null until one of those calls succeeds.
	/// </summary>
	private Camera _uiCharacterCamera;
	/// <summary>
	/// Spawned lazily by PlayUIEffect and given orthographic size 40. That size is the scale
	/// PlayUIEffect uses to turn a viewport point into an effect position.
	/// </summary>
	private Camera _uiEffectCamera;
	/// <summary>
	/// NGUICamera3 is given the letterboxed rect and orthographic size in AdjustUIScale.
	/// </summary>
	public Camera NGUICamera3;
	private Camera _focusedObjectCamera;
	/// <summary>
	/// NGUICamera4 is set up the same way in AdjustUIScale.
	/// </summary>
	public Camera NGUICamera4;

	/// <summary>
	/// UIViewport on the character camera. Its source camera and its two corner transforms are
	/// reassigned on every character texture call, so the 3D view follows whichever widgets the
	/// caller passes in.
	/// </summary>
	private UIViewport __uiCharacterCameraViewport;
	//----------------UI Level------------------
	public GameObject Camera1DesignerUIRoot;// ---> "Camera1DesignerUIRoot"
	public GameObject Camera1DesignerUIRootTopLeft;
	public GameObject Camera1DesignerUIRootTop;
	public GameObject Camera1DesignerUIRootTopRight;
	public GameObject Camera1DesignerUIRootLeft;
	public GameObject Camera1DesignerUIRootCenter;
	public GameObject Camera1DesignerUIRootRight;
	public GameObject Camera1DesignerUIRootBottomLeft;
	public GameObject Camera1DesignerUIRootBottom;
	public GameObject Camera1DesignerUIRootBottomRight;

	/// <summary>
	/// Roots for the cinematic layer, registered in Awake as CameraCinematicUIRoot and its two
	/// children.
	/// </summary>
	public GameObject Camera1CinematicUIRoot;//╰----->"Camera1DesignerUIRoot_CinematicDepth"
	public GameObject Camera1CinematicUIRootBottom;
	public GameObject Camera1CinematicUIRootBottomRight;

	/// <summary>
	/// Roots for the focus layer. CreatePanel places Guild_Mask and Guild_FocusHint under the
	/// center child and Guild_Conversation under the bottom child.
	/// </summary>
	public GameObject Camera1FocusUIRoot;//╰----->"Camera1DesignerUIRoot_FocusDepth"
	public GameObject Camera1FocusUIRootCenter;
	public GameObject Camera1FocusUIRootBottom;

	/// <summary>
	/// Roots for the programmer layer, registered in Awake under the CameraProgrammer keys.
	/// </summary>
	public GameObject Camera1ProgrammerUIRoot;//╰----->"Camera1ProgrammerUIRootDepth"
	public GameObject Camera1ProgrammerUIRootCenter;
	public GameObject Camera1ProgrammerUIRootBottomLeft;

	/// <summary>
	/// Registered as CameraBackgroundRoot in _uiRootMap.
	/// </summary>
	public GameObject BackgroundUIRoot;

	/// <summary>
	/// Label written by Awake and SetDebugInfo. Outside debug mode it is set to a single space
	/// instead of the build and address line.
	/// </summary>
	public UILabel CopyRight;

	//----------------UI Frontground Panel------------------
	public UITexture FrontgroundTexture;
	/// <summary>
	/// Awake registers this under UIPanel_Frontground with depth 9001 and hides it.
	/// SetFrontgroundTexture puts its image on FrontgroundTexture.
	/// </summary>
	public GameObject FrontgroundPanelGameObject;
	/// <summary>
	/// Awake registers this under Guild_FocusUI with depth 10002. SetGuideUIFocused moves the
	/// guided widget here so it draws above the mask panel, which CreatePanel gives depth 10001.
	/// </summary>
	public GameObject FocusUIPanelGameObject;

	/// <summary>
	/// Screen width divided by height, captured in AdjustUIScale.
	/// </summary>
	private float _aspectRatio;

	//----------------UI Element Effect Point------------------
	private SystemUIType _lastUI;
	/// <summary>
	/// Effect anchor created once by the element overload of SetCharacterTexture. On each call it
	/// is moved 4 units toward negative z from the model.
	/// </summary>
	private GameObject CharacterElementEffectPoint;
	/// <summary>
	/// Effects started by the element overload of SetCharacterTexture. They are kept so that the
	/// next call, or HideCharacterTexture, can stop them before new ones start.
	/// </summary>
	private EffectController _characterEffectController = null;
	private EffectController _elementEffectController = null;

	/// <summary>
	/// Cache behind Instance. It is refreshed whenever it is null or its GameObject is inactive.
	/// </summary>
	private static UIManager _instance;
	
	#region 事件
	/// <summary>
	/// update事件
	/// </summary>
	public static event UIManagerEventHandler UpdateEvent;
	#endregion
	
/// <summary>
/// Exposes the lazily spawned character camera. It is null before the first successful character or
/// 3D texture call.
/// </summary>
public Camera CharCamera {
		get {
				return _uiCharacterCamera;
		}
	}
	private GameObject _mouseObj;
	
	/// <summary>
	/// Stores AdjustUIScale's ratio, the screen aspect divided by 16/9.
	/// </summary>
	private float _cameraSize;
	private float _cameraRectY;

	#region UI Effect
	/// <summary>
	/// Container used by the most recent PlayUIEffect call. It is either new or the oldest
	/// container taken back from _uiEffList.
	/// </summary>
	private GameObject _uiEffPoint;
	private int _uiEffCount;
	/// <summary>
	/// Parent object named UIEffectRoot, created on the first PlayUIEffect call. Every effect
	/// container is placed under it.
	/// </summary>
	private GameObject _uiEffRoot;
	/// <summary>
	/// Cap on pooled effects. Once _uiEffList holds 3 entries, PlayUIEffect stops the oldest effect
	/// and reuses its container instead of creating a fourth.
	/// </summary>
	private readonly static int MAX_EFFECT_COUNT = 3;
	#endregion

	#region GUIDE
	//[Mask][FoucsHint]
	private MaskHandle _maskHandle;
	/// <summary>
	/// [CURRENT FOCUS OBJECT]
	/// </summary>
	private Transform _originalParent;
	/// <summary>
	/// Parent and layer of _focusedObject from before SetGuideUIFocused moved it. Unfocusing
	/// restores both.
	/// </summary>
	private LayerMask _originalLayer;
	/// <summary>
	/// Holds at most one widget at a time. Focusing a new widget first unfocuses this one.
	/// </summary>
	private GameObject _focusedObject;
	/// <summary>
	/// Component handles fetched once through GetPanel, which creates the panel if needed, and then
	/// reused by the guide methods.
	/// </summary>
	private GuideFocusHintHandle _guideFocusHintHandle;
	private GuideConversationHandle _guideConversationHandle;
	#endregion

	#region UIPanel資料結構
	/// <summary>
	/// Pairs a panel type with its spawned GameObject. It is the value type in _uiPanelMap and the
	/// element type of _uiInConstantPanelList. As a struct it is copied on every read, so editing a
	/// read copy does not change the stored entry.
	/// </summary>
	private struct PanelData
	{
		public UIManager.UIPanelType UIPanel;

		public GameObject PanelGameObject;
	}
	#endregion

	#region UIEffect資料結構
	/// <summary>
	/// One pooled effect: its type, the container it plays on, and the controller returned by
	/// EffectManager. That controller is the handle for stopping the effect.
	/// </summary>
	private struct UIEffectData
	{
		public UIEffectType EffectType;

		public GameObject ContainerGameObject;

		public EffectController UIEffectCOntroller;
	}
	#endregion
	/// <summary>
	/// 目前所有開啟的系統UI列表，0 是最下層(Lobby)，Count-1為最上層
	/// </summary>
	/// <value>The system UI list.</value>
	public List<UIManager.SystemUIType> SystemUIList { get { return _systemUIList; } }
	/// <summary>
	/// Returns the system beneath the top of the stack, never above index 0. For example, [Lobby,
	/// TeamEdit, CharacterEquip] gives TeamEdit, [Lobby, TeamEdit] gives Lobby, and [Lobby] gives
	/// Lobby. The getter indexes the list, so it needs at least one entry; OnEnable seeds the list
	/// with Lobby.
	/// </summary>
	public UIManager.SystemUIType LastUI
	{
		get
		{
			if (_systemUIList.Count <= 2)        // 0 = 大廳, 1 = 該UI
			{
				return _systemUIList[0];
			}
			else
			{
				return _systemUIList[_systemUIList.Count - 2];
			}
				
		}
		private set { _lastUI = value; }
	}

	/// <summary>
	/// 判斷目前是否在Lobby layer上面有UI，用於是否顯示大廳小隊人物
	/// </summary>
	/// <value><c>true</c> if is show lobby troop; otherwise, <c>false</c>.</value>
	public static bool IsShowLobbyTroop { get; private set; }

	/// <summary>
	/// 點擊UI中的按鈕取得區域 做點擊以外區域
	/// 滑鼠移到UI之中
	/// </summary>
	/// <value><c>true</c> if on UI hover; otherwise, <c>false</c>.</value>
	public bool OnUIHover { get; private set; }

	/// <summary>
	/// The smaller of Screen.width/1280 and Screen.height/720, so 1280x720 content fits inside the
	/// screen. At 2400x1080 the two ratios are 1.875 and 1.5, so this is 1.5.
	/// </summary>
	public float UIScaleRatio { get; private set; }

	/// <summary>
	/// The larger of the two ratios, so a background scaled by it covers the whole screen. At
	/// 2400x1080 this is 1.875; at 1280x960 it is 1.333 while UIScaleRatio is 1.
	/// </summary>
	public float UIBackgroundScaleRatio { get; private set; }

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static UIManager Instance
	{
		get
		{
			// Uses a scene instance if one exists. Otherwise it spawns the NGUIRoot prefab,
			// detaches it to scene root and renames it. A root the last scene change put back in
			// its pool (inactive) counts as gone.
			if (_instance == null || !_instance.gameObject.activeSelf)
				_instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			if (_instance == null)
			{
				//load "NGUIRoot" prefab from UIRootPrefabs.Pack
				_instance = ResourceManager.Spawn(PoolType.Asset, "Common/NGUIRoot").GetComponent<UIManager>();
				_instance.transform.parent = null;
				_instance.gameObject.name = "NGUIRoot";
			}
			return _instance;
		} 
	}

	#region UI設定
	/// <summary>
	/// The steps run in a fixed order: the system-to-panel lists, then the root map, then the
	/// hand-registered panels, and only then CreatePanel. CreatePanel needs _uiRootMap already
	/// filled.
	/// </summary>
	public void Awake()
	{
		// Localization is forced to Chinese here, before any panel spawns.
		Localization.language = "Chinese";
		// Needs a GameObject named GameSystem that carries an LMOGameSystem component. Without it,
		// Find or GetComponent returns null and Awake throws before any map is built.
		if(GameObject.Find("GameSystem").GetComponent<LMOGameSystem>().IsDebug) {
			CopyRight.text = String.Format("\"TOB\" {0} to [{1}]. Copyright(C) Zenlebex Interactive INC. All rights reserved.",ConfigManager.BundleVersion, ConfigManager.IPAddress);
		} else {
			CopyRight.text = String.Format(" ");
		}
		List<UIManager.UIPanelType> local_List;
		UIManager.PanelData local_PanelData;

		#region 一般系統UI
		// The map stores a reference to the list, so the Add calls made after assignment still
		// land in the map entry. The order within each list is the order in which
		// ChangePanelStatus creates and toggles the panels.
		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Lobby] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_ButtonLeftFunctionList);
		local_List.Add(UIManager.UIPanelType.Lobby_ButtonLeftFunctionList);
		local_List.Add(UIManager.UIPanelType.Lobby_StageFunctionList);
		local_List.Add(UIManager.UIPanelType.Lobby_CenterDragArea);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.CharacterBook] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_CharacterBook);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.NFC] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_NFCGetNewCard);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.ShoppingMall] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_ShoppingMall);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.GachaMall] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_GachaMall);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.VIP] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_VIP);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.LotteryCutscene] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_LotteryCutscene);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.LotteryGetNew] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_LotteryGetNew);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.LotteryResult] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_LotteryResult);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.TeamInfo] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_TeamInfo);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Missions] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_Mission);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.PVPReward] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_PVPReward);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.FriendSystem] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_FriendSystem);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.UpgradeCutscene] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_Upgrade);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Partner] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_Partner);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.BuffList] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_BuffList);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.TeamEdit] = local_List;
		// Multi-panel systems share panel types with other systems; TeamInfo appears here, in
		// TeamInfo and in StagePrepare. ChangeUIStatus hides every stacked system's panels before
		// showing the target's, so a shared panel still ends up visible.
		local_List.Add(UIManager.UIPanelType.Lobby_TeamEdit);
		local_List.Add(UIManager.UIPanelType.Lobby_TeamInfo);
		local_List.Add(UIManager.UIPanelType.Lobby_CommonBag);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.CharacterEquip] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_CharacterEquip);
		local_List.Add(UIManager.UIPanelType.Lobby_CommonBag);
		local_List.Add(UIManager.UIPanelType.Lobby_3DCharacterInfo);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.CharacterInfo] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_3DCharacterInfo);
		local_List.Add(UIManager.UIPanelType.Lobby_CharacterInfo);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Compose] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_Compose);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.ComposeCutscene] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_ComposeCutscene);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.StageSelect] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_StageSelect);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.PassTicket] = local_List;
		// PassTicket and PassTicketResult keep Lobby_StageSelect in their own lists. That panel
		// therefore stays shown while either is open, even when the current panels are hidden
		// first.
		local_List.Add(UIManager.UIPanelType.Lobby_StageSelect);
		local_List.Add(UIManager.UIPanelType.Lobby_PassTicket);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.PassTicketResult] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_StageSelect);
		local_List.Add(UIManager.UIPanelType.Lobby_PassTicketResult);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.StagePrepare] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_StagePrepare);
		local_List.Add(UIManager.UIPanelType.Lobby_TeamInfo);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.CharacterEnhance] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_CharacterEnhance);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.EnhanceMaterial] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_EnhanceMaterial);
		local_List.Add(UIManager.UIPanelType.Lobby_3DCharacterInfo);
		local_List.Add(UIManager.UIPanelType.Lobby_CommonBag);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.EnhanceSuccess] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_EnhanceSuccess);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.EvolutionSuccess] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_EvolutionSuccess);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.CharacterEvolution] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_CharacterEvolution);


		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.EquipPreview] = local_List;
		local_List.Add(UIManager.UIPanelType.lobby_EquipPreview);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.GameSetting] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_GameSetting);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.MailBox] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_MailBox);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.AccountBind] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_AccountBind);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Post] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_Post);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.ChallengeStage] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_ChallengeStage);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.RankBoard] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_RankBoard);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.WorldBoss] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_WorldBoss);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.PVPMainFunction] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_PVPMainFunction);

		local_List = new List<UIManager.UIPanelType>();
		// The in-game cutscene is opened through the same system stack as the lobby screens. It
		// maps to the InGame_Cutscene panel.
		_UiTypePanelsMap[UIManager.SystemUIType.InGameCutscene] = local_List;
		local_List.Add(UIManager.UIPanelType.InGame_Cutscene);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.RewardList] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_RewardList);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.PVPBattleRecord] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_PVPBattleRecord);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.PVPBattlePrepare] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_PVPBattlePrepare);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.PVPEnemyInfo] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_PVPEnemyInfo);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.ICStageSelect] = local_List;
		local_List.Add(UIManager.UIPanelType.Lobby_ICStageSelect);

		local_List = new List<UIManager.UIPanelType>();
		// The Common_ systems get their own entries, so OpenUI can push them like any lobby
		// screen. Their panels sit on higher layers assigned in CreatePanel.
		_UiTypePanelsMap[UIManager.SystemUIType.Common_MissionTips] = local_List;
		local_List.Add(UIManager.UIPanelType.Common_MissionTips);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Common_Marquee] = local_List;
		local_List.Add(UIManager.UIPanelType.Common_Marquee);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Common_RequestDataLoading] = local_List;
		local_List.Add(UIManager.UIPanelType.Common_RequestDataLoading);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Common_ConfirmWindows] = local_List;
		local_List.Add(UIManager.UIPanelType.Common_ConfirmWindows);

		local_List = new List<UIManager.UIPanelType>();
		_UiTypePanelsMap[UIManager.SystemUIType.Common_CommonInfo] = local_List;
		local_List.Add(UIManager.UIPanelType.Common_CommonInfo);


		#endregion

		#region UIRoot Clip Region
		//UIRoot Clip Region
		_uiRootMap.Add(UIManager.UIRootType.NGUIRoot, NGUIRoot);
		// Together with NGUIRoot just above, every UIRootType gets one entry. Dictionary.Add
		// throws on a repeated key. A root type without an entry makes CreatePanel's _uiRootMap
		// lookup throw KeyNotFoundException.
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRoot, Camera1DesignerUIRoot);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootTopLeft, Camera1DesignerUIRootTopLeft);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootTop, Camera1DesignerUIRootTop);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootTopRight, Camera1DesignerUIRootTopRight);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootLeft, Camera1DesignerUIRootLeft);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootCenter, Camera1DesignerUIRootCenter);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootRight, Camera1DesignerUIRootRight);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootBottomLeft, Camera1DesignerUIRootBottomLeft);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootBottom, Camera1DesignerUIRootBottom);
		_uiRootMap.Add(UIManager.UIRootType.CameraDesignerUIRootBottomRight, Camera1DesignerUIRootBottomRight);
		//╰----->"Camera1DesignerUIRoot_CinematicDepth"
		_uiRootMap.Add(UIManager.UIRootType.CameraCinematicUIRoot, Camera1CinematicUIRoot);
		_uiRootMap.Add(UIManager.UIRootType.CameraCinematicUIRootBottom, Camera1CinematicUIRootBottom);
		_uiRootMap.Add(UIManager.UIRootType.CameraCinematicUIRootBottomRight, Camera1CinematicUIRootBottomRight);
		//╰----->"Camera1DesignerUIRoot_FocusDepth"
		_uiRootMap.Add(UIManager.UIRootType.CameraFocusUIRoot, Camera1FocusUIRoot);
		_uiRootMap.Add(UIManager.UIRootType.CameraFocusUIRootCenter, Camera1FocusUIRootCenter);
		_uiRootMap.Add(UIManager.UIRootType.CameraFocusUIRootBottom, Camera1FocusUIRootBottom);
		//╰----->"Camera1ProgrammerUIRootDepth"
		_uiRootMap.Add(UIManager.UIRootType.CameraProgrammerUIRoot, Camera1ProgrammerUIRoot);
		_uiRootMap.Add(UIManager.UIRootType.CameraProgrammerUIRootCenter, Camera1ProgrammerUIRootCenter);
		_uiRootMap.Add(UIManager.UIRootType.CameraProgrammerUIRootBottomLeft, Camera1ProgrammerUIRootBottomLeft);

		_uiRootMap.Add(UIManager.UIRootType.CameraBackgroundRoot, BackgroundUIRoot);
		#endregion

		#region Frontground Panel
		// These two panels exist in the prefab and are registered by hand, because CreatePanel has
		// no case for them and would return null. Registering before SetPanelVisible lets it find
		// the entry instead of trying to create the panel.
		local_PanelData.UIPanel = UIManager.UIPanelType.UIPanel_Frontground;
		local_PanelData.PanelGameObject = FrontgroundPanelGameObject;
		// Depth 9001 equals the UIPanel_Frontground enum value, which is the depth CreatePanel
		// would give by its own rule.
		FrontgroundPanelGameObject.GetComponent<UIPanel>().depth = 9001;// TOP
		_uiPanelMap.Add(UIManager.UIPanelType.UIPanel_Frontground, local_PanelData);
		SetPanelVisible(UIManager.UIPanelType.UIPanel_Frontground, false);
		// local_PanelData is a struct, so reusing it after the first Add does not alter the entry
		// already stored in _uiPanelMap.
		local_PanelData.UIPanel = UIManager.UIPanelType.Guild_FocusUI;
		local_PanelData.PanelGameObject = FocusUIPanelGameObject;
		// Depth 10002 matches the Guild_FocusUI enum value. That puts it one above the Guild_Mask
		// panel (10001) and one below Guild_FocusHint (10003).
		FocusUIPanelGameObject.GetComponent<UIPanel>().depth = 10002;
		_uiPanelMap.Add(UIManager.UIPanelType.Guild_FocusUI, local_PanelData);
		#endregion
		// Created last because CreatePanel reads _uiRootMap. It is hidden right away, so later
		// SetPanelVisible calls only toggle an object that already exists.
		CreatePanel(UIManager.UIPanelType.Connecting_Panel);
		SetPanelVisible(UIManager.UIPanelType.Connecting_Panel, false);
    }
	#endregion
    
	#region Utilities
	/// <summary>
	/// Enables the event.
	/// </summary>
	private void OnEnable()
	{
		// Resets the system stack to [Lobby] each time the root is enabled, including when a
		// pooled root is reactivated. Systems stacked before a disable are forgotten.
		InitSystemUIList();
	}

		void Start()
		{
				// Runs once, so the camera rects and scale ratios reflect the screen size at
				// startup.
				AdjustUIScale();
		}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		// Stops every effect recorded in _uiEffectDataList through StopUIEffect when the manager
		// is destroyed.
		for (int i = 0; i < _uiEffectDataList.Count; i++)
		{
            StopUIEffect(_uiEffectDataList[i].UIEffectCOntroller);
            
		}
	}

		void Update()
		{
		// Raised once per frame with this GameObject as the dispatcher. Subscribers are static, so
		// they stay attached across manager instances until removed.
		if (UpdateEvent != null)
		{ 
			UpdateEvent(this.gameObject);
		}
		
		// NGUI keeps the last raycast hit in UICamera.lastHit. OnUIHover is true only when that
		// hit's collider is on one of the four NGUI layers, and false when there is no hit or the
		// collider is on another layer.
		if (UICamera.lastHit.collider != null)
		{
			if (UICamera.lastHit.collider.gameObject.layer == LayerMask.NameToLayer("NGUI1") ||
				UICamera.lastHit.collider.gameObject.layer == LayerMask.NameToLayer("NGUI2") ||
				UICamera.lastHit.collider.gameObject.layer == LayerMask.NameToLayer("NGUI3") ||
				UICamera.lastHit.collider.gameObject.layer == LayerMask.NameToLayer("NGUI4"))
			{
				OnUIHover = true;
			}
			else
			{
				OnUIHover = false;
			}
		}
		else
		{
			OnUIHover = false;
		}
		
			// A left-button press plays the click effect where the mouse is. PlayUIEffect converts
			// the point back through NGUICamera1's viewport, so only its x and y affect the
			// result.
			if (Input.GetMouseButtonDown(0))
		{
			Vector3 localVector3 = NGUICamera1.ScreenToWorldPoint(Input.mousePosition);
			PlayUIEffect(UIEffectType.Common_MouseOnClick, localVector3);
		}
		}

	/// <summary>
	/// ratio equals the screen aspect divided by 16/9. At 1920x1080 the ratio is 1 and the rect is
	/// full screen. At 1280x960 it is 0.75, giving a centred band from y 0.125 with height 0.75. At
	/// 2400x1080 it is 1.25, giving y -0.125 and height 1.25.
	/// </summary>
	private void AdjustUIScale()
	{
		float ratioObjHorial = 1280.0f / Screen.width;
		float ratioObjVertical = 720.0f / Screen.height;
		float ratio = ratioObjVertical / ratioObjHorial;
		_cameraSize = ratio;
		_aspectRatio = (float)Screen.width / (float)Screen.height;

		float widthScaleRatio = (float)Screen.width / 1280.0f;
		float heightScaleRatio = (float)Screen.height / 720.0f;
		// The smaller ratio goes to UIScaleRatio and the larger to UIBackgroundScaleRatio. At
		// exactly 16:9 both are equal and the else branch assigns them.
		if (widthScaleRatio > heightScaleRatio)
		{
			UIScaleRatio = heightScaleRatio;
			UIBackgroundScaleRatio = widthScaleRatio;
		}
		else
		{
			UIScaleRatio = widthScaleRatio;
			UIBackgroundScaleRatio = heightScaleRatio;
		}

		// Camera.main may be null in a scene without a MainCamera tag. The one-argument
		// SetCameraValue returns early for null, which the two-argument overload does not.
		SetCameraValue(NGUICamera1);
		SetCameraValue(NGUICamera2);
		SetCameraValue(NGUICamera3);
		SetCameraValue(NGUICamera4);
		SetCameraValue(Camera.main);
	}
	#region Set Camera Value
	/// <summary>
	/// Sets the status of the UI.
	/// </summary>
	/// <param name="camera">Camera.</param>
	/// <param name="size">Size.</param>
	private void SetCameraValue(Camera camera, float size)
	{
		// Same letterbox rect as the one-argument overload, but the orthographic size comes from
		// the caller. PlayUIEffect passes 40, and its position math depends on that value.
		float ratioObjHorial = 1280.0f / Screen.width;
		float ratioObjVertical = 720.0f / Screen.height;
		float ratio = ratioObjVertical / ratioObjHorial;
		if(camera.isOrthoGraphic)
	    {
			camera.orthographicSize = size;
	    }
		// Rect (0, (1-ratio)/2, 1, ratio) keeps the full width and centres the height. With ratio
		// at most 1, the camera's pixel area is exactly 16:9.
		camera.rect = new Rect(0.0f, (1.0f - ratio) / 2.0f, 1.0f, ratio);
	}
	
	/// <summary>
	/// Sets the value of the camera.
	/// </summary>
	/// <param name="camera">Camera.</param>
	private void SetCameraValue(Camera camera)
	{
		// The rect is computed before the null check because it depends only on the screen size.
		float ratioObjHorial = 1280.0f / Screen.width;
		float ratioObjVertical = 720.0f / Screen.height;
		float ratio = ratioObjVertical / ratioObjHorial;
				
		if (camera == null)
			return;
				
		if(camera.isOrthoGraphic)
		{
			// The orthographic size becomes 720/Screen.height: 1 at 720 pixels tall and about
			// 0.667 at 1080. Perspective cameras keep their size and only get the rect.
			camera.orthographicSize = ratioObjVertical;
		}
			
		camera.rect = new Rect(0.0f, (1.0f - ratio) / 2.0f, 1.0f, ratio);
	}
	#endregion
	#endregion

	/// <summary>
	/// Sets the frontground texture.
	/// </summary>
	/// <param name="texturePath">Texture path.</param>
	public void SetFrontgroundTexture(string texturePath)
	{	
		// The image is stored as a TextAsset, and LoadImage decodes its bytes, resizing the 1x1
		// placeholder to the image's real size. If the asset is missing, bgFile is null and
		// reading its bytes throws.
		TextAsset bgFile = ResourceManager.GetAsset(texturePath, typeof(TextAsset)) as TextAsset;
		Texture2D gameBG = new Texture2D(1, 1);
		gameBG.LoadImage(bgFile.bytes);
		FrontgroundTexture.mainTexture = gameBG;
	}
	#region panel
	/// <summary>
	/// 根據uiPanelType建立panel，未登記的panel回傳null
	/// </summary>
	/// <param name="uiPanelType">UI panel type.</param>
	public UnityEngine.Object CreatePanel(UIPanelType uiPanelType)
	{
		// Panels are registered only after a successful spawn. Unknown types and failed spawns
		// return null and leave every map unchanged.
		GameObject uiPanelPrefab = null;
		string uiPanelName;
		UIManager.UIRootType localPosition;
		Vector3 v3 = Vector3.zero;
		// TRUE						 : 【需求】須具多層間的排序(1-UI內部層與層間(PANEL間)之排序)
		// FALSE						 : 【需求】不管此UI上下覆蓋關係
		bool bConstantDepthPanel = false;
		// NGUI2 is the default layer. Individual cases move panels to NGUI1, NGUI3 or NGUI4, so
		// the panel is drawn by a different UI camera layer, and Update's hover test accepts all
		// four.
		int local_Layer = LayerMask.NameToLayer("NGUI2");
		switch (uiPanelType)
		{

			#region ---登入畫面---
			case UIPanelType.Login_Center:
				uiPanelName = "Login/LoginCenter_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				break;
			case UIPanelType.Login_OfficalWebsite:
				uiPanelName = "Login/OfficialWebsite_Panel";
				localPosition = UIRootType.CameraDesignerUIRootBottomRight;
				// v3 is the local offset from the anchor root. For example, (-95, 55) places this
				// panel 95 units left of and 55 units above the bottom-right anchor.
				v3 = new Vector3(-95,55,0);
				break;
			#endregion
			#region ---大廳畫面---			

			case UIPanelType.Lobby_UpperFunctionList:
				uiPanelName = "Lobby/LobbyUpperFunctionList_Panel";
				localPosition = UIRootType.CameraDesignerUIRootTop;
				v3 = new Vector3(0, -45, 0);
				break;

			case UIPanelType.Lobby_PostButtons:
				uiPanelName = "Lobby/PostButtons_Panel";
				localPosition = UIRootType.CameraDesignerUIRootRight;
				v3 = new Vector3(-250, 190, 0);
				break;

			case UIPanelType.Lobby_CenterDragArea:
				uiPanelName = "Lobby/LobbyCenterDragArea_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				// Lobby_CenterDragArea is one of two panels moved to NGUI1 here; UIPanel_Loading
				// is the other.
				local_Layer = LayerMask.NameToLayer("NGUI1");
				break;

			case UIPanelType.Lobby_ButtonLeftFunctionList:
				uiPanelName = "Lobby/LobbyButtonLeftFunctionList_Panel";
				localPosition = UIRootType.CameraDesignerUIRootBottomLeft;
				v3 = new Vector3(90, 90, 0);
				break;

			case UIPanelType.Lobby_StageFunctionList:
				uiPanelName = "Lobby/LobbyStageFunctionList_Panel";
				localPosition = UIRootType.CameraDesignerUIRootBottomRight;
				v3 = new Vector3(-325, 100, 0);
				break;

			case UIPanelType.Lobby_FriendSystem:
				uiPanelName = "Lobby/FriendSystem_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_Partner:
				uiPanelName = "Lobby/PVEPartnerList_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_BuffList:
				uiPanelName = "Lobby/BuffList_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_CharacterBook:
				uiPanelName = "Lobby/CharacterBook_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_NFCGetNewCard:
				uiPanelName = "Lobby/NFC_GetNewCard_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;

			case UIPanelType.Lobby_ShoppingMall:
				uiPanelName = "Lobby/ShoppingMall_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_GachaMall:
				uiPanelName = "Lobby/GachaMall_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_VIP:
				uiPanelName = "Lobby/VIPMainFunction_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_LotteryCutscene:
				uiPanelName = "Lottery/LotteryCutscene";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;

			case UIPanelType.Lobby_LotteryGetNew:
				uiPanelName = "Lottery/LotteryNewCharacter_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_LotteryResult:
				uiPanelName = "Lottery/LotteryResult_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_TeamInfo:
				uiPanelName = "Lobby/TeamInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_TeamEdit:
				uiPanelName = "Lobby/TeamEdit_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_CharacterEnhance:
				uiPanelName = "Lobby/CharacterEnhance_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_EnhanceMaterial:
				uiPanelName = "Lobby/EnhanceMaterial_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_CharacterEvolution:
				uiPanelName = "Lobby/CharacterEvolution_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;


			case UIPanelType.Lobby_CharacterEquip:
				uiPanelName = "Lobby/Equip_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_CommonBag:
				uiPanelName = "Lobby/CommonBag_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(42, 172, 0);
				break;

			case UIPanelType.Lobby_Mission:
				uiPanelName = "Lobby/Mission_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_CharacterInfo:
				uiPanelName = "Lobby/CharacterInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_3DCharacterInfo:
				uiPanelName = "Common/Simple3DCharacterInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_EnhanceSuccess:
				uiPanelName = "Lobby/EnhanceSuccess_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_EvolutionSuccess:
				uiPanelName = "Lobby/EvolutionSuccess_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_Upgrade:
				uiPanelName = "Lobby/CharUpgrade_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_Compose:
				uiPanelName = "Compose/CharacterCompose_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_ComposeCutscene:
				uiPanelName = "Compose/ComposeCutscene_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_StageSelect:
				uiPanelName = "Lobby/StageSelect_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_PassTicket:
				uiPanelName = "Lobby/PassTicket_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_PassTicketResult:
				// Lobby_PassTicketResult spawns the same InGame/PVEResult_Panel prefab as
				// InGame_PVEResult. It is registered under its own key, so the two types can hold
				// separate instances.
				uiPanelName = "InGame/PVEResult_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_StagePrepare:
				uiPanelName = "Lobby/StagePrepare_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_MailBox:
				uiPanelName = "Lobby/MailBox_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_Post:
				uiPanelName = "Lobby/Post_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_MailTips:
				uiPanelName = "Lobby/MailTips_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_ChallengeStage:
				uiPanelName = "Lobby/ChallengeStage_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_ICStageSelect:
				uiPanelName = "Lobby/ICStageSelect_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_RankBoard:
				uiPanelName = "Lobby/RankBoard_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Common_Tips:
				uiPanelName = "Lobby/CommonTips_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;
			case UIPanelType.Common_EquipTips:
				uiPanelName = "Lobby/EquipTips_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;
			case UIPanelType.Lobby_GameSetting:
				uiPanelName = "Lobby/SystemSetting_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_AccountBind:
				uiPanelName = "Lobby/Account_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_WorldBoss:
				uiPanelName = "Lobby/WorldBossMainFunction_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_RewardList:
				uiPanelName = "Lobby/RewardList_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_PVPMainFunction:
				uiPanelName = "PVP/PVPMainFunction_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_PVPBattleRecord:
				uiPanelName = "PVP/PVPBattleRecord_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_PVPReward:
				uiPanelName = "PVP/PVPReward_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_PVPEnemyInfo:
				uiPanelName = "PVP/PVPEnemyInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Lobby_PVPBattlePrepare:
				uiPanelName = "PVP/PVPBattlePrepare_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.lobby_EquipPreview:
				uiPanelName = "Lobby/EquipPreview_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			#endregion

			#region ---InGame戰鬥畫面---
			case UIPanelType.InGame_TopLeft:
				uiPanelName = "InGame/InGameTopLeft_Panel";
				localPosition = UIRootType.CameraDesignerUIRootBottomRight;
				v3 = new Vector3(-390, 120, 0);
				break;

			case UIPanelType.InGame_TopCenter:
				uiPanelName = "InGame/InGameTopCenter_Panel";
				localPosition = UIRootType.CameraDesignerUIRootTop;
				v3 = new Vector3(-200, -125, 0);
				break;

			case UIPanelType.InGame_TopRight:
				uiPanelName = "InGame/InGameTopRight_Panel";
				localPosition = UIRootType.CameraDesignerUIRootTopRight;
				v3 = new Vector3(-420, -50, 0);
				break;

			case UIPanelType.InGame_ButtonLeft:
				uiPanelName = "InGame/InGameButtonLeft_Panel";
				localPosition = UIRootType.CameraDesignerUIRootBottomLeft;
				v3 = new Vector3(100, 100, 0);
				break;

			case UIPanelType.InGame_ButtonRight:
				uiPanelName = "InGame/InGameButtonRight_Panel";
				localPosition = UIRootType.CameraDesignerUIRootBottomRight;
				v3 = new Vector3(-520, 80, 0);
				break;

			case UIPanelType.InGame_PVEDrawingBox:
				uiPanelName = "InGame/PVEDrawingBox_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_PVEResult:
				uiPanelName = "InGame/PVEResult_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_PVEResurrection:
				uiPanelName = "InGame/PVEResurrection_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_PVPBattlePreview:
				uiPanelName = "InGame/PVPBattlePreview_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_Cutscene:
				uiPanelName = "InGame/ResultCut_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_PVPBattleTopInfo:
				uiPanelName = "InGame/PVPBattleTopInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootTop;
				v3 = new Vector3(0, -360, 0);
				break;

			case UIPanelType.InGame_PVPBattleSelfMemberInfo:
				uiPanelName = "InGame/PVPBattleSelfMemberInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootLeft;
				v3 = new Vector3(500, 0, 0);
				break;

			case UIPanelType.InGame_PVPBattleOpponentMemberInfo:
				uiPanelName = "InGame/PVPBattleOpponentMemberInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootRight;
				v3 = new Vector3(-630, 0, 0);
				break;

			case UIPanelType.InGame_PVPBattleResult:
				uiPanelName = "InGame/PVPBattleResult_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_ICResult:
				uiPanelName = "InGame/InfiniteChallengeResult_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_ICPreview:
				uiPanelName = "InGame/InfiniteChallengePreview_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_ICReward:
				uiPanelName = "InGame/InfiniteChallengeReward_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.InGame_WBTips:
				uiPanelName = "InGame/WorldBossTips_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;
			#endregion

			#region ---Chat---
			case UIPanelType.Chat_ChatRoom:
				uiPanelName = "Chat/Chat_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;

			case UIPanelType.Chat_ChatPlayer:
				uiPanelName = "Chat/ChatPlayer_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				break;
			#endregion

			#region UIPanel_ConstantDepth


			// The marquee is anchored to the top root at (427, -140) and sits on NGUI3 with the
			// other common overlays.
			case UIPanelType.Common_Marquee:
				uiPanelName = "Common/Marquee_Panel";
				localPosition = UIRootType.CameraDesignerUIRootTop;
				v3 = new Vector3(427.0f, -140.0f, 0.0f);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;

			case UIPanelType.Common_ConfirmWindows:
				uiPanelName = "Common/ConfirmWindows_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;

			case UIPanelType.Common_CommonInfo:
				uiPanelName = "Common/CommonInfo_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;

			case UIPanelType.Connecting_Panel:
				uiPanelName = "Common/Connecting_Panel";
				localPosition = UIRootType.CameraDesignerUIRootTopRight;
				v3 = new Vector3(-200, -40, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;

			case UIPanelType.Common_MissionTips:
				uiPanelName = "Common/MissionTip_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;

			case UIPanelType.Common_RequestDataLoading:
				uiPanelName = "Common/RequestDataLoading_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				// Request-loading, the focus hint and the debug menu use NGUI4.
				local_Layer = LayerMask.NameToLayer("NGUI4");
				break;

			case UIPanelType.UIPanel_Loading:
				uiPanelName = "Loading/Loading_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				v3 = new Vector3(0, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI1");
				break;
			#endregion
			#region GUIDE
			// The guide panels hang under the focus roots instead of the designer roots, so they
			// follow that root's placement and visibility.
			case UIPanelType.Guild_Mask:
				uiPanelName = "Common/Mask_Panel";
				localPosition = UIRootType.CameraFocusUIRootCenter;// "Camera1DesignerUIRoot_FocusDepth"
				v3 = Vector3.zero;
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;
			case UIPanelType.Guild_FocusHint:
				uiPanelName = "Common/GuideFocusHint_Panel";
				localPosition = UIRootType.CameraFocusUIRootCenter;
				v3 = Vector3.zero;
				local_Layer = LayerMask.NameToLayer("NGUI4");
				break;
			case UIPanelType.Guild_Conversation:
				uiPanelName = "Common/GuideConversation_Panel";
				localPosition = UIRootType.CameraFocusUIRootBottom;
				v3 = Vector3.zero;
				local_Layer = LayerMask.NameToLayer("NGUI3");
				break;
			#endregion
			#region DebugUI
			case UIPanelType.DebugUI:
				uiPanelName = "Common/DebugMenu_Panel";
				localPosition = UIRootType.CameraDesignerUIRootCenter;
				// The debug menu starts 1220 units right of the center anchor.
				v3 = new Vector3(1220, 0, 0);
				local_Layer = LayerMask.NameToLayer("NGUI4");
				break;
			#endregion
			// Types with no case return null before anything spawns; examples are
			// Lobby_Background, the ScrollView entries, UIPanel_Frontground and Guild_FocusUI.
			// GetPanel and SetPanelVisible then find no map entry for them.
			default:
				return null;
		}
		// If SpawnUI finds the prefab under no localize folder, nothing is parented or registered.
		uiPanelPrefab = SpawnUI(uiPanelName);
		if (uiPanelPrefab == null)
			return null;
		// The root is looked up with the indexer, so a root type missing from _uiRootMap throws
		// here. The spawned object then stays unparented and unregistered.
		SetParent(uiPanelPrefab, _uiRootMap[localPosition], v3);
		UIManager.PanelData localData;
		localData.UIPanel = uiPanelType;
		localData.PanelGameObject = uiPanelPrefab;
        // On a duplicate type the first entry stays in the map and a warning is logged. The newly
        // spawned object is still parented, layered and given a depth, but the map does not track
        // it.
        if (!_uiPanelMap.ContainsKey(uiPanelType)) {
            _uiPanelMap.Add(uiPanelType, localData);
        }
        else {
            CommonLogger.Warn("[UIManager.CreatePanel] _uiPanelMap ContainsKey : " + uiPanelType.ToString());
        }
		// tricky, move to here. or the addComponent function will not work
		NGUITools.SetLayer(uiPanelPrefab, local_Layer);
		// Every case leaves bConstantDepthPanel false. The else branch then uses the enum value as
		// the NGUI depth, so for TeamEdit the CommonBag panel (28) draws over TeamEdit (23), which
		// draws over TeamInfo (22). Renumbering UIPanelType changes the layering.
		if (bConstantDepthPanel)
		{
			_uiInConstantPanelList.Add(localData);
			RefreshPanelDepth();
		}
		else
		{
			uiPanelPrefab.GetComponent<UIPanel>().depth = (int)uiPanelType;
		}
		// Most listed types return the GameObject. PVEResult, ConfirmWindows, CommonInfo and
		// Backpack return a handle component, which is null if the prefab lacks it. Types not
		// listed fall through to the final null even though the panel was created and registered.
		switch (uiPanelType)
		{
			#region Login
			case UIPanelType.UIPanel_InGame_InSceneUI:
				return uiPanelPrefab;
			case UIPanelType.Login_Center:
				return uiPanelPrefab;
			case UIPanelType.Login_OfficalWebsite:
				return uiPanelPrefab;
			#endregion

			#region Lobby
			case UIPanelType.Lobby_UpperFunctionList:
				return uiPanelPrefab;
			case UIPanelType.Lobby_PostButtons:
				return uiPanelPrefab;
			case UIPanelType.Lobby_CenterDragArea:
				return uiPanelPrefab;
			case UIPanelType.Lobby_ButtonLeftFunctionList:
				return uiPanelPrefab;
			case UIPanelType.Lobby_StageFunctionList:
				return uiPanelPrefab;
			case UIPanelType.Lobby_EventList:
				return uiPanelPrefab;
			case UIPanelType.Lobby_CharacterBook:
				return uiPanelPrefab;
			case UIPanelType.Lobby_NFCGetNewCard:
				return uiPanelPrefab;
			case UIPanelType.Lobby_TeamInfo:
				return uiPanelPrefab;
			case UIPanelType.Lobby_TeamEdit:
				return uiPanelPrefab;
			case UIPanelType.Lobby_CharacterEnhance:
				return uiPanelPrefab;
			case UIPanelType.Lobby_EnhanceMaterial:
				return uiPanelPrefab;
			case UIPanelType.Lobby_CharacterEvolution:
				return uiPanelPrefab;
			case UIPanelType.Lobby_CharacterEquip:
				return uiPanelPrefab;
			case UIPanelType.Lobby_CommonBag:
				return uiPanelPrefab;
			case UIPanelType.Lobby_Mission:
				return uiPanelPrefab;
			case UIPanelType.Lobby_BuffList:
				return uiPanelPrefab;
			case UIPanelType.Lobby_CharacterInfo:
				return uiPanelPrefab;
			case UIPanelType.Lobby_3DCharacterInfo:
				return uiPanelPrefab;
			case UIManager.UIPanelType.Lobby_EnhanceSuccess:
				return uiPanelPrefab;
			case UIManager.UIPanelType.Lobby_EvolutionSuccess:
				return uiPanelPrefab;

			case UIPanelType.Lobby_Compose:
				return uiPanelPrefab;

			case UIPanelType.Lobby_ComposeCutscene:
				return uiPanelPrefab;

			case UIPanelType.Lobby_StageSelect:
				return uiPanelPrefab;

			case UIPanelType.Lobby_PassTicket:
				return uiPanelPrefab;

			case UIPanelType.Lobby_PassTicketResult:
				return uiPanelPrefab;

			case UIPanelType.Lobby_StagePrepare:
				return uiPanelPrefab;

			case UIPanelType.Lobby_MailBox:
				return uiPanelPrefab;

			case UIPanelType.Lobby_MailTips:
				return uiPanelPrefab;

			case UIPanelType.Lobby_Post:
				return uiPanelPrefab;

			case UIPanelType.Lobby_ChallengeStage:
				return uiPanelPrefab;

			case UIPanelType.Lobby_ICStageSelect:
				return uiPanelPrefab;

			case UIPanelType.Lobby_Upgrade:
				return uiPanelPrefab;

			case UIPanelType.Lobby_WorldBoss:
				return uiPanelPrefab;

			case UIPanelType.Lobby_PVPMainFunction:
				return uiPanelPrefab;

			case UIPanelType.Lobby_PVPBattleRecord:
				return uiPanelPrefab;

			case UIPanelType.Lobby_PVPReward:
				return uiPanelPrefab;

			case UIPanelType.Lobby_PVPBattlePrepare:
				return uiPanelPrefab;

			case UIPanelType.Lobby_PVPEnemyInfo:
				return uiPanelPrefab;

			case UIPanelType.lobby_EquipPreview:
				return uiPanelPrefab;

			#endregion
			#region InGame
			case UIPanelType.InGame_TopLeft:
				return uiPanelPrefab;

			case UIPanelType.InGame_TopCenter:
				return uiPanelPrefab;

			case UIPanelType.InGame_TopRight:
				return uiPanelPrefab;

			case UIPanelType.InGame_ButtonLeft:
				return uiPanelPrefab;

			case UIPanelType.InGame_ButtonRight:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_PVEResult:
				// Callers receive the PVEResultHandle component itself and cast the Object result
				// to it.
				return uiPanelPrefab.GetComponent<PVEResultHandle>();

			case UIManager.UIPanelType.InGame_PVEResurrection:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_PVPBattlePreview:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_PVPBattleTopInfo:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_PVPBattleSelfMemberInfo:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_PVPBattleOpponentMemberInfo:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_PVPBattleResult:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_ICResult:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_ICPreview:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_ICReward:
				return uiPanelPrefab;

			case UIManager.UIPanelType.InGame_WBTips:
				return uiPanelPrefab;
			#endregion

			#region Chat
			case UIPanelType.Chat_ChatRoom:
				return uiPanelPrefab;

			case UIPanelType.Chat_ChatPlayer:
				return uiPanelPrefab;
			#endregion

			#region UIPanel_ConstantDepth
			case UIManager.UIPanelType.UIPanel_Backpack:
				return uiPanelPrefab.GetComponent<BackpackHandle>();

			case UIManager.UIPanelType.Common_ConfirmWindows:
				return uiPanelPrefab.GetComponent<ConfirmWindowsHandle>();

			case UIManager.UIPanelType.Common_CommonInfo:
				return uiPanelPrefab.GetComponent<CommonInfoHandle>();

			case UIPanelType.UIPanel_Marquee:
				return uiPanelPrefab;

			case UIPanelType.Common_RequestDataLoading:
				return uiPanelPrefab;

			case UIPanelType.UIPanel_Loading:
				return uiPanelPrefab;

			case UIPanelType.UIPanel_MovieMask:
				return uiPanelPrefab;

			case UIPanelType.UIPanel_Movie:
				return uiPanelPrefab;
			#endregion

			#region GUIDE
			case UIPanelType.Guild_Mask:
				return uiPanelPrefab;
			case UIPanelType.Guild_FocusHint:
				return uiPanelPrefab;
			case UIManager.UIPanelType.Guild_Conversation:
				return uiPanelPrefab;
			#endregion

			#region DebugUI
			case UIManager.UIPanelType.DebugUI:
				return uiPanelPrefab;
			#endregion
		}
		// Reached for spawned types missing from the second switch, such as Lobby_FriendSystem or
		// Connecting_Panel. GetPanel ignores this result and reads the panel from _uiPanelMap.
		return null;
	}

	/// <summary>
	/// Spawns the UI.
	/// </summary>
	/// <returns>The UI.</returns>
	/// <param name="path">Path.</param>
	public static GameObject SpawnUI(string path)
	{
		// The pool path is the current LocalizeVersion, a slash, then the path given. For example,
		// path Lobby/Mail_Panel under a version named X becomes X/Lobby/Mail_Panel.
		GameObject result = ResourceManager.Spawn(PoolType.Asset, ConfigManager.LocalizeVersion+"/"+path);
		if (result == null)
		{
			// Fallback order follows the declaration order of LocalizeVersionType. The current
			// version is skipped, and the first version that yields an object wins. If none match,
			// the result is null.
			string[] arr = System.Enum.GetNames(typeof(LocalizeVersionType));
			for (int i = 0; i < arr.Length; i++) {
				if(arr[i] == ConfigManager.LocalizeVersion.ToString())
					continue;
				result = ResourceManager.Spawn(PoolType.Asset, arr[i]+"/"+path);
				if(result != null)
					break;
			}
		}
		return result;
    }

    /// <summary>
    /// Get Panel GameObject
    /// </summary>
    /// <returns></returns>
    public GameObject GetPanel(UIManager.UIPanelType uiPanelType)
    {
        // Existing panels are returned as they are, whether active or not.
        if (_uiPanelMap.ContainsKey(uiPanelType)) {
            return _uiPanelMap[uiPanelType].PanelGameObject;
        }
        // CreatePanel's return value is ignored here. If creation fails for an unknown type or a
        // missing prefab, the lookup on the next line throws KeyNotFoundException.
        this.CreatePanel(uiPanelType);
        return _uiPanelMap[uiPanelType].PanelGameObject;
    }

    /// <summary>
    /// Get Panel GameObject visible
    /// </summary>
    /// <returns></returns>
    public bool GetPanelVisible(UIManager.UIPanelType uiPanelType)
    {
        // Reads activeSelf, so a panel under an inactive root still reports true. An unregistered
        // type reports false without being created.
        if (_uiPanelMap.ContainsKey(uiPanelType)) {
            return _uiPanelMap[uiPanelType].PanelGameObject.activeSelf;
        }
        return false;
    }

	/// <summary>
	/// Sets the status of the panel.
	/// </summary>
	/// <param name="uiPanelType">UI panel type.</param>
	/// <param name="bVisible">If set to <c>true</c> b visible.</param>
	public void SetPanelVisible(UIManager.UIPanelType uiPanelType, bool bVisible)
    {
        // Creates the panel on first use, so a type that CreatePanel cannot build throws at the
        // indexer below.
        if (!_uiPanelMap.ContainsKey(uiPanelType))
        {
            this.CreatePanel(uiPanelType);
        }

		// Newly created panels are active by default, so a first call with false spawns the panel
		// and then hides it.
		_uiPanelMap[uiPanelType].PanelGameObject.SetActive(bVisible);
		if (bVisible)
		{
			// Showing a panel that is in the constant-depth list moves it to the end, and
			// RefreshPanelDepth then gives it the highest depth. Hiding leaves the order as it is.
			for (int i = 0; i < _uiInConstantPanelList.Count; i++)
			{
				if (_uiInConstantPanelList[i].UIPanel == uiPanelType)
				{
					//調整list順序，顯示時，將該panel放最後(最上層)
					UIManager.PanelData local = _uiInConstantPanelList[i];
					_uiInConstantPanelList.RemoveAt(i);
					_uiInConstantPanelList.Add(local);
					
					RefreshPanelDepth();
				}
			}
		}
	}
	
	private void RefreshPanelDepth()
	{
		// Depths start at 201, the value of UIPanel_InConstantUI_Start. A list of three gets 201,
		// 202 and 203; after the first entry is shown, it becomes 203 and the others drop to 201
		// and 202.
		var local_loop_start_value = 201;
		
		for (int i = 0; i < _uiInConstantPanelList.Count; i++)
		{
			_uiInConstantPanelList[i].PanelGameObject.GetComponent<UIPanel>().depth = i + local_loop_start_value;
		}
	}
	#endregion

	#region 系統UI管理
	/// <summary>
	/// 大廳系統UI管理
	/// </summary>
	/// <param name="UIType">UIPanel type</param>
	/// <param name="isCloseCurrentUI">If set to <c>true</c> is close current U.</param>
	public void OpenUI(UIManager.SystemUIType UIType, bool isCloseCurrentUI = true)
	{
		// IsShowLobbyTroop is decided by the UI being opened, before the stack changes.
		CheckNeedShowLobbyTroop(UIType);
		// Reopening a system already in the stack pops everything above it. For example, [Lobby,
		// TeamEdit, CharacterEquip] with TeamEdit gives [Lobby, TeamEdit]. Panels are switched
		// before the list is trimmed, so with isCloseCurrentUI the popped systems' panels are
		// hidden too.
		if (_systemUIList.Contains(UIType))
		{
			int indexOfSystemUI = _systemUIList.IndexOf(UIType);
			ChangeUIStatus(UIType, isCloseCurrentUI);// remove堆疊於此UI上的所有系統UI
			for (int i = _systemUIList.Count - 1; i > indexOfSystemUI; i--)
			{
				_systemUIList.RemoveAt(i);
			}
		}
		else
		{
			// A new system is pushed after its panels are shown. With isCloseCurrentUI set to
			// false, the panels of the systems below stay visible.
			ChangeUIStatus(UIType, isCloseCurrentUI);
			_systemUIList.Add(UIType);
		}
        // The same rule as the LastUI getter, applied right after the stack changes.
        if (_systemUIList.Count <= 2) {
		    LastUI = _systemUIList[0];
        }
        else {
		    LastUI = _systemUIList[_systemUIList.Count - 2];
        }

		// Opening Lobby re-runs LobbyUIInit every time, including when Lobby was reached by
		// popping systems off the stack.
		if (UIType == UIManager.SystemUIType.Lobby)
		{
			LobbyUIManager.Instance.LobbyUIInit();
		}
		//for guild trigger
		EventCenter.InvokeOpenUIEvent((int)UIType);
    }

    /// <summary>
    /// Hides only the top system's panels and pops it. Re-showing the system beneath and updating
    /// IsShowLobbyTroop take a separate OpenUI call. With only Lobby left, Lobby itself is removed
    /// and the stack becomes empty.
    /// </summary>
    public void CloseCurrentUI()
    {
		// force close current UI
        List<UIManager.UIPanelType> containPanelList = this.GetPanelList(_systemUIList[_systemUIList.Count - 1]);
        this.ChangePanelStatus(containPanelList, false);
        // remove堆疊於此UI上的所有系統UI
        _systemUIList.RemoveAt(_systemUIList.Count - 1);
    }

	/// <summary>
	/// Troop display stays on only for Lobby and for GameSetting, MailBox, AccountBind and Post.
	/// Any other system turns it off.
	/// </summary>
	private void CheckNeedShowLobbyTroop(UIManager.SystemUIType UIType)
	{
		switch (UIType)
		{
			case UIManager.SystemUIType.GameSetting:
			case UIManager.SystemUIType.MailBox:
			case UIManager.SystemUIType.AccountBind:
			case UIManager.SystemUIType.Lobby:
			case UIManager.SystemUIType.Post:
				IsShowLobbyTroop = true;
				break;
			default:
				IsShowLobbyTroop = false;
				break;
		}
	}

	/// <summary>
	/// 初始化系統UI列表，最下層為Lobby
	/// </summary>
	private void InitSystemUIList()
	{
		// The stack is cleared rather than replaced, so any outside reference from SystemUIList
		// sees the reset.
		_systemUIList.Clear();
		_lastUI = UIManager.SystemUIType.Lobby;
		_systemUIList.Add(_lastUI);
	}

	/// <summary>
	/// 切換系統UI，依需求關閉目前所有系統UI的panel後開啟目標UI的panel
	/// </summary>
	private void ChangeUIStatus(UIManager.SystemUIType UIType, bool isCloseCurrentUI)
	{
		List<UIManager.UIPanelType> panelList;
		// Hiding covers every system in the stack, Lobby included, not just the top one. The
		// target's panels are shown afterwards, so panels shared with the hidden systems end up
		// visible.
		if (isCloseCurrentUI)
		{
			for (int i = 0; i < _systemUIList.Count; i++)
			{
				panelList = GetPanelList(_systemUIList[i]);
				ChangePanelStatus(panelList, false);
			}
		}
		panelList = GetPanelList(UIType);
		ChangePanelStatus(panelList, true);
	}

	/// <summary>
	/// 取得系統UI所包含的panel列表
	/// </summary>
	private List<UIManager.UIPanelType> GetPanelList(UIManager.SystemUIType UIType)
	{
		// Returns null for a SystemUIType that Awake did not map. ChangePanelStatus reads Count on
		// the list, so passing that null throws.
		List<UIManager.UIPanelType> result = null;
		_UiTypePanelsMap.TryGetValue(UIType, out result);
		return result;
	}

	/// <summary>
	/// 設定panel列表的顯示狀態，尚未建立的panel會先建立
	/// </summary>
	private void ChangePanelStatus(List<UIManager.UIPanelType> containPanelList, bool isUIVisible)
	{
		// Missing panels are created before they are toggled, and SetActive is called only when
		// the state would change. A type that CreatePanel cannot build throws at the map indexer.
		for (int i = 0; i < containPanelList.Count; i++)
		{
			if (!_uiPanelMap.ContainsKey(containPanelList[i]))
			{
				CreatePanel(containPanelList[i]);
			}
			if (_uiPanelMap[containPanelList[i]].PanelGameObject.activeSelf != isUIVisible)
			{
				_uiPanelMap[containPanelList[i]].PanelGameObject.SetActive(isUIVisible);
			}
		}
	}

	/// <summary>
	/// 複製
	/// </summary>
	/// <param name="targetGameObject">Target game object.</param>
	public GameObject DuplicateGameObjectAndInit(GameObject targetGameObject)
	{
		// The clone goes under the same parent as the original at local position zero and keeps
		// the original's local scale. The original must have a parent, or reading
		// transform.parent.gameObject throws.
		GameObject result = null;
		result = Instantiate(targetGameObject) as GameObject;
		SetParent(result, targetGameObject.transform.parent.gameObject, Vector3.zero, targetGameObject.transform.localScale);
		return result;
	}

	/// <summary>
	/// 設定父物件、座標並且初始化
	/// </summary>
	/// <param name="targetGameObject">Target game object.</param>
	/// <param name="v3Position">V3 position.</param>
	public GameObject DuplicateGameObjectAndInit(GameObject targetGameObject, Vector3 v3Position)
	{
		// The same as the one-argument copy, but placed at the given local position.
		GameObject result = null;
		result = Instantiate(targetGameObject) as GameObject;
		SetParent(result, targetGameObject.transform.parent.gameObject, v3Position, targetGameObject.transform.localScale);
		return result;
	}

	/// <summary>
	/// Sets the parent.
	/// </summary>
	/// <param name="childGameObject">Child game object.</param>
	/// <param name="parentGameObject">Parent game object.</param>
	/// <param name="v3Position">V3 position.</param>
	public void SetParent(GameObject childGameObject, GameObject parentGameObject, Vector3 v3Position)
	{
		// Rotation is reset and scale is forced to 1. Placing the child does not depend on the
		// scale it had in the prefab or under its previous parent.
		childGameObject.transform.parent = parentGameObject.transform;
		childGameObject.transform.localPosition = v3Position;
		childGameObject.transform.localRotation = Quaternion.identity;
		childGameObject.transform.localScale = new Vector3(1, 1, 1);
	}
	
	/// <summary>
	/// The same as the overload above, but the caller chooses the local scale.
	/// </summary>
	public void SetParent(GameObject childGameObject, GameObject parentGameObject, Vector3 v3Position, Vector3 scale)
	{
		childGameObject.transform.parent = parentGameObject.transform;
		childGameObject.transform.localPosition = v3Position;
		childGameObject.transform.localRotation = Quaternion.identity;
		childGameObject.transform.localScale = scale;
	}

	/// <summary>
	/// Sets the parent.
	/// </summary>
	/// <param name="childGameObject">Child game object.</param>
	/// <param name="uiRootType">UI root type.</param>
	/// <param name="v3Position">V3 position.</param>
	public void SetParent(GameObject childGameObject, UIManager.UIRootType uiRootType, Vector3 v3Position)
	{
		// A root type with no entry is ignored silently, and the child stays where it was.
		if (_uiRootMap.ContainsKey(uiRootType))
		{
			SetParent(childGameObject, _uiRootMap[uiRootType], v3Position);
		}
	}
	
	/// <summary>
	/// Sets the parent.
	/// </summary>
	/// <param name="childGameObject">Child game object.</param>
	/// <param name="uiPanelType">UI panel type.</param>
	/// <param name="v3Position">V3 position.</param>
	public void SetParent(GameObject childGameObject, UIManager.UIPanelType uiPanelType, Vector3 v3Position)
	{
		// Places a child under an existing panel. If the panel type is not registered, nothing
		// happens and no panel is created.
		if (_uiPanelMap.ContainsKey(uiPanelType))
		{
			childGameObject.transform.parent = _uiPanelMap[uiPanelType].PanelGameObject.transform;
			childGameObject.transform.localPosition = v3Position;
			childGameObject.transform.localRotation = Quaternion.identity;
			childGameObject.transform.localScale = new Vector3(1, 1, 1);
		}
	}
	
	/// <summary>
	/// Sets the parent.
	/// </summary>
	/// <param name="uiPanelType">UI panel type.</param>
	/// <param name="parentGameObject">Parent game object.</param>
	/// <param name="v3Position">V3 position.</param>
	public void SetParent(UIManager.UIPanelType uiPanelType, GameObject parentGameObject, Vector3 v3Position)
	{
		// Moves a registered panel itself under another parent, with scale 1 and no rotation. An
		// unregistered type is ignored.
		if (_uiPanelMap.ContainsKey(uiPanelType))
		{
			_uiPanelMap[uiPanelType].PanelGameObject.transform.parent = parentGameObject.transform;
			_uiPanelMap[uiPanelType].PanelGameObject.transform.localPosition = v3Position;
			_uiPanelMap[uiPanelType].PanelGameObject.transform.localRotation = Quaternion.identity;
			_uiPanelMap[uiPanelType].PanelGameObject.transform.localScale = new Vector3(1, 1, 1);
		}
	}
	#endregion
	#region Icon事件
	/// <summary>
	/// Icons the call back.
	/// </summary>
	/// <param name="iconObject">Icon object.</param>
	/// <param name="callBackType">Call back type.</param>
	public void IconCallBack(GameObject iconObject, UIManager.UICallBackType callBackType)
	{
		switch (Application.loadedLevelName)
		{
			case "Login":
				break;
			case "Lobby":
				break;
			default:
				break;
		}
	}
	#endregion
	#region Root
	/// <summary>
	/// 控制UIRoot的Active
	/// </summary>
	/// <param name="uiRootType">UI root type.</param>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	public void SetUIRootVisible(UIManager.UIRootType uiRootType, bool visible)
	{
		// Toggles an anchor root, and with it every panel parented under that root. SetActive is
		// called only when the state differs, and unknown root types are ignored.
		if (_uiRootMap.ContainsKey(uiRootType))
		{
			if (_uiRootMap[uiRootType].activeSelf != visible)
			{
				_uiRootMap[uiRootType].SetActive(visible);
			}
		}
	}
	#endregion

	#region UIEffect
	/// <summary>
	/// UIEffect 攝影機 orthographicSize = 40 
	/// </summary>
	/// <param name="uiEffectType">Effect type.</param>
	/// <param name="worldPosition">World position.</param>
	public EffectController PlayUIEffect(UIManager.UIEffectType uiEffectType, Vector3 worldPosition)
	{
		// Maps an effect type to an asset name. Lobby_ShoppingMall and Lobby_GachaMall share
		// UI_Store. None and any unlisted value return null before anything is spawned.
		string localAssetName;
		switch (uiEffectType)
		{
			case UIManager.UIEffectType.Common_MouseOnClick:
				localAssetName = "UI_Click";
				break;
			case UIEffectType.Lobby_AdventureButton:
				localAssetName = "UI_Challenge";
				break;
			case UIEffectType.Lobby_ShoppingMall:
			case UIEffectType.Lobby_GachaMall:
				localAssetName = "UI_Store";
				break;
			case UIEffectType.Lobby_CharacterCardSelected:
				localAssetName = "UI_FrameGlow";
				break;
			case UIEffectType.InGame_SkillCoolDownEnding:
				localAssetName = "UI_FrameGlow3";
				break;
			case UIEffectType.InGame_ChangeCharacterCoolDownEnding:
				localAssetName = "UI_FrameGlow2";
				break;
			default:
				return null;
		}
		// The effect camera is spawned once and keeps the letterbox rect with orthographic size
		// 40. If the prefab or its Camera is missing, an error is logged and no effect plays.
		if (_uiEffectCamera == null)
		{
			GameObject localUIEffectCamera = ResourceManager.Spawn(PoolType.Asset, "Common/UIEffectCamera");
			if (localUIEffectCamera != null)
			{
				_uiEffectCamera = localUIEffectCamera.GetComponent<Camera>();
			}
			if (_uiEffectCamera == null)
			{
				CommonLogger.Error("Load UIEffectCamera Fail!!");
				return null;
			}
			SetCameraValue(_uiEffectCamera, 40);
		}
		// UIEffectRoot is created at the world origin, so a container's world position equals the
		// value computed below.
		if (_uiEffRoot == null)
		{
			_uiEffRoot = new GameObject();
			_uiEffRoot.name = "UIEffectRoot";
		}

		Vector3 localViewportPosition = NGUICamera1.WorldToViewportPoint(worldPosition);
		// The viewport point is centred and scaled to the effect camera's 16:9 view, where
		// half-height is the orthographic size and half-width is that times 16/9. For example,
		// viewport (0.75, 0.25) gives x = 0.25*80*16/9 ≈ 35.6 and y = -0.25*80 = -20.
		localViewportPosition = new Vector3((localViewportPosition.x - 0.5f) * _uiEffectCamera.orthographicSize * 2f * (16f/9f),(localViewportPosition.y - 0.5f) * _uiEffectCamera.orthographicSize * 2f, 0);
		// Fewer than 3 live effects means a new container is created. Otherwise the oldest entry's
		// effect is stopped, its container is reused and it leaves the list, so the newest effect
		// always goes to the end.
		if (_uiEffList.Count < MAX_EFFECT_COUNT)
		{
			_uiEffPoint = new GameObject();
			_uiEffPoint.name = "UIEffect";
			_uiEffPoint.transform.parent = _uiEffRoot.transform;
		}
		else
		{
			_uiEffPoint = _uiEffList[0].ContainerGameObject;
            Singleton<EffectManager>.Instance.StopEffect(_uiEffList[0].UIEffectCOntroller);
			_uiEffList.RemoveAt(0);
		}
        _uiEffPoint.transform.position = localViewportPosition;

		UIEffectData uiEffectData;
		uiEffectData.EffectType = uiEffectType; 
		uiEffectData.ContainerGameObject = _uiEffPoint;
        // Effects start on the UIEffect layer, which the effect camera is expected to render. The
        // returned controller is both stored in the pool and returned to the caller.
        uiEffectData.UIEffectCOntroller = Singleton<EffectManager>.Instance.StartUIEffect(_uiEffPoint, localAssetName, LayerMask.NameToLayer("UIEffect"));
		_uiEffList.Add(uiEffectData);

		return uiEffectData.UIEffectCOntroller;
	}

    /// <summary>
    /// 提供依照EffectController來停止特效
    /// </summary>
    /// <param name="effectController">EffectController.</param>
    public void StopUIEffect(EffectController effectController)
    {
        // Delegates stopping to EffectManager. The pool in _uiEffList is not updated here.
        Singleton<EffectManager>.Instance.StopEffect(effectController);
    }
	#endregion

	#region CharacterTextureCamera
	/// <summary>
	/// 設置UI角色頁面
	/// </summary>
	public GameObject SetCharacterTexture(uint atrributeID, Transform topLeft, Transform buttonRight)
	{
		// 先產生角色相機
		if (_uiCharacterCamera == null)
		{
			// The character camera is spawned once. If the prefab or its Camera is missing, the
			// error is logged and null is returned. A UIViewport is added if the prefab has none,
			// so the lines below can always set its anchors.
			GameObject character3DTextureCamera = ResourceManager.Spawn(PoolType.Asset, "Common/UICharacterTextureCamera");
			if (character3DTextureCamera != null)
			{
				_uiCharacterCamera = character3DTextureCamera.GetComponent<Camera>();
			}
			if (_uiCharacterCamera == null)
			{
				CommonLogger.Error("Load UICharacterTrextureCamera Fail!!");
				return null;
			}
			__uiCharacterCameraViewport = character3DTextureCamera.GetComponent<UIViewport>();
			if (__uiCharacterCameraViewport == null)
			{
				__uiCharacterCameraViewport = character3DTextureCamera.AddComponent<UIViewport>();
			}
		}

		// The viewport maps the 3D camera onto the screen area between the two given transforms,
		// as seen through NGUICamera2.
		__uiCharacterCameraViewport.sourceCamera = NGUICamera2;
		__uiCharacterCameraViewport.topLeft = topLeft;
		__uiCharacterCameraViewport.bottomRight = buttonRight;
		// ModelViewController builds the character view for this attribute ID on the shared
		// camera. Its result is passed straight back, null included.
		return ModelViewController.CharacterView(atrributeID, _uiCharacterCamera);
	}
	#endregion
	/// <summary>
	/// 設置3D模型頁面並依高度調整相機
	/// </summary>
	/// <param name="modelName">模型Name</param>
	/// <param name="topLeft">Topleft set</param>
	/// <param name="buttonRight">ButtonRight set</param>
	/// <param name="Height">模型高度</param>
	/// <returns></returns>
	public AnimationController Set3DTexture(string modelName, Transform topLeft, Transform buttonRight, float Height)
	{
		// Field of view is Height*80/3 and camera y is fov/80. So Height 3 gives 80 and y 1,
		// Height 1.5 gives 40 and y 0.5, and Height 4.5 gives 120 and y 1.5. Taller models are
		// framed wider with the camera raised; z is kept.
		if (_uiCharacterCamera == null)
		{
			GameObject character3DTextureCamera = ResourceManager.Spawn(PoolType.Asset, "Common/UICharacterTextureCamera");
			if (character3DTextureCamera != null)
			{
				_uiCharacterCamera = character3DTextureCamera.GetComponent<Camera>();
			}
			if (_uiCharacterCamera == null)
			{
				CommonLogger.Error("Load UICharacterTrextureCamera Fail!!");
				return null;
			}
			__uiCharacterCameraViewport = character3DTextureCamera.GetComponent<UIViewport>();
			if (__uiCharacterCameraViewport == null)
			{
				__uiCharacterCameraViewport = character3DTextureCamera.AddComponent<UIViewport>();
			}
		}
		
		__uiCharacterCameraViewport.sourceCamera = NGUICamera2;
		__uiCharacterCameraViewport.topLeft = topLeft;
		__uiCharacterCameraViewport.bottomRight = buttonRight;

		// 初始Height 3的fov為80
		_uiCharacterCamera.fieldOfView = Height * _charCameraDefaultFOV / _charDefaultHeight;
		// Y = fov / 原本fov
		_uiCharacterCamera.transform.localPosition = new Vector3(0,_uiCharacterCamera.fieldOfView/_charCameraDefaultFOV,_uiCharacterCamera.transform.localPosition.z);
		return ModelViewController.Set3DView(modelName, _uiCharacterCamera);
	}

	#region Element

	/// <summary>
	/// 設置UI角色頁面 with 元素特效
	/// </summary>
	public GameObject SetCharacterTexture(uint atrributeID, Transform topLeft, Transform buttonRight, int elementType)
	{
		// 先產生角色相機
		if (_uiCharacterCamera == null)
		{
			// The same lazy camera setup as the other character texture methods. A failure returns
			// null before any effect is touched.
			GameObject character3DTextureCamera = ResourceManager.Spawn(PoolType.Asset, "Common/UICharacterTextureCamera");
			if (character3DTextureCamera != null)
			{
				_uiCharacterCamera = character3DTextureCamera.GetComponent<Camera>();
			}
			if (_uiCharacterCamera == null)
			{
				CommonLogger.Error("Load UICharacterTrextureCamera Fail!!");
				return null;
			}
			__uiCharacterCameraViewport = character3DTextureCamera.GetComponent<UIViewport>();
			if (__uiCharacterCameraViewport == null)
			{
				__uiCharacterCameraViewport = character3DTextureCamera.AddComponent<UIViewport>();
			}
		}
		
		__uiCharacterCameraViewport.sourceCamera = NGUICamera2;
		__uiCharacterCameraViewport.topLeft = topLeft;
		__uiCharacterCameraViewport.bottomRight = buttonRight;

		// When no view is produced, null is returned before the previous effects are stopped, so
		// those effects keep playing.
		GameObject result = ModelViewController.CharacterView(atrributeID, _uiCharacterCamera);
		if (result == null)
		{
			return null;
		}

		// The old model and element effects are stopped and their fields cleared before new ones
		// start, so at most one of each is live.
		if (_characterEffectController != null)
		{
			Singleton<EffectManager>.Instance.StopEffect(_characterEffectController);
			_characterEffectController = null;
		}

		if (_elementEffectController != null)
		{
			Singleton<EffectManager>.Instance.StopEffect(_elementEffectController);
			_elementEffectController = null;
		}

		CharactersAttributeData localCharactersAttributeData;
		// If the attribute row is found, its Prefab_Effect plays on the model and IconHeight sets
		// the camera. For example, IconHeight 3 gives fov 80 and y 1. Without a row, the camera
		// keeps the framing from the previous call.
		if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(atrributeID, out localCharactersAttributeData))
		{
			if (localCharactersAttributeData.Prefab_Effect != null)
			{
				_characterEffectController = Singleton<EffectManager>.Instance.StartUIEffect(result, localCharactersAttributeData.Prefab_Effect, LayerMask.NameToLayer("UICharacterTexture"));
			}
			// 初始Height 3的fov為80
			_uiCharacterCamera.fieldOfView = localCharactersAttributeData.IconHeight * _charCameraDefaultFOV / _charDefaultHeight;
			// Y = fov / 原本fov
			_uiCharacterCamera.transform.localPosition = new Vector3(0,_uiCharacterCamera.fieldOfView/_charCameraDefaultFOV,_uiCharacterCamera.transform.localPosition.z);
		}

		if (CharacterElementEffectPoint == null)
		{
			CharacterElementEffectPoint = new GameObject();
			CharacterElementEffectPoint.name = "CharacterElementEffect";
		}
		// The glow sits 4 units toward negative z from the model's world position, at the same x
		// and y.
		CharacterElementEffectPoint.transform.position = new Vector3(result.transform.position.x, result.transform.position.y, result.transform.position.z-4);
		// Elements map to UI_Glow1 through UI_Glow4. None and any value outside the enum use
		// UI_Glow0. All play on the UICharacterTexture layer.
		switch ((CharacterElementType)elementType)
		{
			case CharacterElementType.None:
			default:
				_elementEffectController = Singleton<EffectManager>.Instance.StartUIEffect(CharacterElementEffectPoint, "UI_Glow0", LayerMask.NameToLayer("UICharacterTexture"));
				break;
			case CharacterElementType.Element_Water:
				_elementEffectController = Singleton<EffectManager>.Instance.StartUIEffect(CharacterElementEffectPoint, "UI_Glow1", LayerMask.NameToLayer("UICharacterTexture"));
				break;
			case CharacterElementType.Element_Fire:
				_elementEffectController = Singleton<EffectManager>.Instance.StartUIEffect(CharacterElementEffectPoint, "UI_Glow2", LayerMask.NameToLayer("UICharacterTexture"));
				break;
			case CharacterElementType.Element_Light:
				_elementEffectController = Singleton<EffectManager>.Instance.StartUIEffect(CharacterElementEffectPoint, "UI_Glow3", LayerMask.NameToLayer("UICharacterTexture"));
				break;
			case CharacterElementType.Element_Dark:
				_elementEffectController = Singleton<EffectManager>.Instance.StartUIEffect(CharacterElementEffectPoint, "UI_Glow4", LayerMask.NameToLayer("UICharacterTexture"));
				break;
		}
		return result;
	}
	#endregion

	/// <summary>
	/// 關閉角色頁面
	/// </summary>
	public void HideCharacterTexture()
	{
		// Closes every 3D view, then stops both tracked effects. Each field then holds whatever
		// StopEffect returns.
		ModelViewController.CloseAll3DView();
		if (_characterEffectController != null)
		{
			_characterEffectController = Singleton<EffectManager>.Instance.StopEffect(_characterEffectController);
		}
		if (_elementEffectController != null)
		{
			_elementEffectController = Singleton<EffectManager>.Instance.StopEffect(_elementEffectController);
		}
	}
	#region Local 公用方法

	/// <summary>
	/// 取得字串Byte大小
	/// </summary>
	/// <returns>The string byte count.</returns>
	/// <param name="text">Text.</param>
	public int GetStringByteCount(string text)
	{
		// Measured with Encoding.Default, so the count depends on the runtime's default encoding.
		return Encoding.Default.GetByteCount(text);
	}

	/// <summary>
	/// 檢查字串Byte數，如果超過則截字串
	/// </summary>
	public string CheckLimitAndCutString(string text, int byteCount)
	{
		// Prefixes are measured one character longer each step. For example, with one byte per
		// character, "abcdef" and limit 3 first exceed the limit at "abcd" (i=3), which returns
		// Substring(0, 2) + "...", giving "ab...". Text within the limit is returned unchanged.
		for (int i = 0; i < text.Length; i++)
		{
			if (GetStringByteCount(text.Substring(0, i + 1)) > byteCount)
			{
				// 超過Byte數,則截斷並加刪節號
				return text.Substring(0, Math.Max(0, i - 1)) + "...";
			}
		}
		return text;
	}

	#endregion
	#region GUIDE
	/// <summary>
	/// 關閉開啟Mask Panel
	/// </summary>
	/// <param name="visible">顯示</param>
	/// <param name="color">Mask的顏色</param>
	public void SetGuideMaskVisible(bool visible, Color color)
	{
		// The mask handle is taken from the Guild_Mask panel on first use; GetPanel creates that
		// panel if needed.
		if (_maskHandle == null)
		{
			_maskHandle = GetPanel(UIPanelType.Guild_Mask).GetComponent<MaskHandle>();
		}
		if (visible)
		{
			// Colour and scale are applied only when showing. Hiding leaves the last values on the
			// handle.
			_maskHandle.MaskColor = color;

			float widthScale = Screen.width / 1280f;
			float heightScale = Screen.height / 720f;
			float scale = widthScale >= heightScale ? widthScale : heightScale;
			_maskHandle.Scale = Vector3.one;
		}
		// Passes through SetPanelVisible, so the mask panel is created on a first call even when
		// that call hides it.
		SetPanelVisible(UIPanelType.Guild_Mask, visible);
	}

	/// <summary>
	/// [關閉/開啟焦點,取得焦點物件]
	/// </summary>
	/// <param name="focus">取得焦點</param>
	/// <param name="uiName">截獲物件名稱</param>
	/// <returns></returns>
	public void SetGuideUIFocused(bool focus, string uiName)
	{
		// Focusing reparents the named widget into FocusUIPanelGameObject and puts it on layer
		// NGUI3. Unfocusing puts it back under its saved parent and layer.
		GameObject localFocusObject = null;
		if (focus)
		{
			// 關閉其他focus掉的物件
			if (_focusedObject != null)
			{
				// Recursion with focus false restores the currently focused widget before the new
				// one is looked up, so only one widget is ever borrowed.
				SetGuideUIFocused(false,String.Empty);
			}
			// GameObject.Find matches only active objects, by name or by hierarchy path. If
			// nothing matches, the method returns with the previous widget already restored.
			localFocusObject = GameObject.Find(uiName);
			if (localFocusObject == null)
			{
			    return;
			}
			_focusedObject = localFocusObject;
			// 保留遊物件的parent & layer
			_originalParent = localFocusObject.transform.parent;
			_originalLayer = localFocusObject.layer;
			// 取得焦點
			localFocusObject.transform.parent = FocusUIPanelGameObject.transform;
			// Only the root object's layer changes. Children keep their own layers, because
			// GameObject.layer does not apply to children.
			localFocusObject.layer = LayerMask.NameToLayer("NGUI3");
		}
		else
		{
			// Restoring with nothing focused does nothing.
			if (_focusedObject != null)
			{
				localFocusObject = _focusedObject;
				localFocusObject.transform.parent = _originalParent;
				localFocusObject.layer = _originalLayer;
				_focusedObject = null;
			}
		}
		// NGUI widgets cache their owning panel. ParentHasChanged makes each UIRect under the
		// moved widget look up its new panel, which is needed both after focusing and after
		// restoring.
		if (localFocusObject != null)
		{
			// 調整物件相對應panel
			UIRect[] uiRects = localFocusObject.GetComponentsInChildren<UIRect>();
			for (int i = 0, iMax = uiRects.Length; i < iMax; ++i)
			{
				uiRects[i].ParentHasChanged();
			}
		}
	}

	/// <summary>
	/// 開啟/關閉攝影機遮罩 在場景中focus目標物件
	/// </summary>
	/// <param name="focus"></param>
	/// <param name="path"></param>
	public void SetGameObjectFocused(bool focus, string path)
	{
		// Focusing a missing path is ignored. Unfocusing always calls CloseFocusGameObject,
		// whatever the path.
		if (focus)
		{
			GameObject modelObject = GameObject.Find(path);
			if (modelObject != null)
			{
				ModelViewController.FocusGameObject(modelObject);
			}
		}
		else
		{
			ModelViewController.CloseFocusGameObject();
		}
	}

	/// <summary>
	/// 關閉/開啟提示圓圈
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	/// <param name="posistion">Posistion.</param>
	/// <param name="size">Size.</param>
	public void SetGuideCircleStatus(string spriteName, Vector3 posistion, Vector2 size)
	{
		// The focus hint handle is fetched from the Guild_FocusHint panel on first use. Setting
		// the circle also makes it visible.
		if (_guideFocusHintHandle == null)
		{
			_guideFocusHintHandle = GetPanel(UIPanelType.Guild_FocusHint).GetComponent<GuideFocusHintHandle>();
		}
		_guideFocusHintHandle.SetCircleStatus(spriteName, posistion, size);
		_guideFocusHintHandle.SetCircleVisible(true);
	}
	
	/// <summary>
	/// 關閉/開啟提示圓圈
	/// </summary>
	/// <param name="visible">visible</param>
	public void SetGuideCircleVisible(bool visible)
	{
		// Toggles the circle without changing its sprite, position or size.
		if (_guideFocusHintHandle == null)
		{
			_guideFocusHintHandle = GetPanel(UIPanelType.Guild_FocusHint).GetComponent<GuideFocusHintHandle>();
		}
		_guideFocusHintHandle.SetCircleVisible(visible);
	}
	
	/// <summary>
	/// 關閉/開啟提示箭頭
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	/// <param name="posistion">Posistion.</param>
	/// <param name="rotate">Rotate.</param>
	public void SetGuildeArrowStatus(string spriteName, Vector3 posistion, Vector3 rotate)
	{
		// Setting the arrow's sprite, position and rotation also makes it visible.
		if (_guideFocusHintHandle == null)
		{
			_guideFocusHintHandle = GetPanel(UIPanelType.Guild_FocusHint).GetComponent<GuideFocusHintHandle>();
		}
		_guideFocusHintHandle.SetArrowStatus(spriteName, posistion, rotate);
		_guideFocusHintHandle.SetArrowVisible(true);
	}
	
	/// <summary>
	/// 關閉/開啟提示箭頭
	/// </summary>
	/// <param name="visible">visible</param>
	public void SetGuideArrowVisible(bool visible)
	{
		if (_guideFocusHintHandle == null)
		{
			_guideFocusHintHandle = GetPanel(UIPanelType.Guild_FocusHint).GetComponent<GuideFocusHintHandle>();
		}
		_guideFocusHintHandle.SetArrowVisible(visible);
	}
	
	/// <summary>
	/// 關閉/開啟提示按鈕
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	/// <param name="alpha">Alpha.</param>
	/// <param name="posistion">Posistion.</param>
	/// <param name="size">Size.</param>
	public void SetGuildeButtonStatus(string spriteName, float alpha, Vector3 posistion, Vector2 size)
	{
		// Setting the button's sprite, alpha, position and size also activates it.
		if (_guideFocusHintHandle == null)
		{
			_guideFocusHintHandle = GetPanel(UIPanelType.Guild_FocusHint).GetComponent<GuideFocusHintHandle>();
		}
		_guideFocusHintHandle.SetButtonStatus(spriteName, alpha, posistion, size);
		_guideFocusHintHandle.SetButtonActive(true);
	}
	
	/// <summary>
	/// 關閉/開啟提示按鈕
	/// </summary>
	/// <param name="active">active</param>
	public void SetGuideButtonActive(bool active)
	{
		if (_guideFocusHintHandle == null)
		{
			_guideFocusHintHandle = GetPanel(UIPanelType.Guild_FocusHint).GetComponent<GuideFocusHintHandle>();
		}
		_guideFocusHintHandle.SetButtonActive(active);
	}
	
	/// <summary>
	/// Shows a tip information
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="time">Time.</param>
	public void ShowInformation(string info, float time, string effect = null)
	{
		// Duration and optional effect name are passed unchanged to the handle.
		if (_guideFocusHintHandle == null)
		{
			_guideFocusHintHandle = GetPanel(UIPanelType.Guild_FocusHint).GetComponent<GuideFocusHintHandle>();
		}
		_guideFocusHintHandle.ShowInformation(info, time, effect);
	}
	
	/// <summary>
	/// Hides the tip information
	/// </summary>
	public void HideInformation()
	{
		// Uses the cached handle without fetching it. A guide call that caches
		// _guideFocusHintHandle must run first, or this throws.
		_guideFocusHintHandle.HideInformation();
	}
	
	/// <summary>
	/// 設定對話框
	/// </summary>
	/// <param name="actionData">Action data.</param>
	/// <param name="conversations">Conversations.</param>
	public void SetGuideConversationStatus(ConversationActionData actionData, List<string> conversations)
	{
		// A positive ActionID shows the conversation panel and fills it. Zero or below hides the
		// panel and raises the conversation-end event. The panel is shown first, so GetPanel finds
		// it when fetching the handle.
		if (actionData.ActionID > 0)
		{
			SetGuideConversationVisible(true);
			if (_guideConversationHandle == null)
			{
				_guideConversationHandle = GetPanel(UIPanelType.Guild_Conversation).GetComponent<GuideConversationHandle>();
			}
			_guideConversationHandle.SetConversationData(actionData, conversations);
		}
		else
		{
			SetGuideConversationVisible(false);
			EventCenter.InvokeConversationEndEvent();
		}
	}
	
	/// <summary>
	/// 關閉/開啟對話框
	/// </summary>
	/// <param name="visible">visible</param>
	public void SetGuideConversationVisible(bool visible)
	{
		// The conversation panel is created by SetPanelVisible on first use.
		SetPanelVisible(UIPanelType.Guild_Conversation, visible);
	}
	#endregion

	/// <summary>
	/// Hidden objects are keyed by the path used to hide them. GameObject.Find cannot locate
	/// inactive objects, so showing them again relies on this dictionary.
	/// </summary>
	private Dictionary<string, GameObject> _hideUIGameObjects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Hiding an object whose path is already stored does nothing, and a path not found is only
	/// logged. Showing a path that was never hidden here does nothing.
	/// </summary>
	public void SetGameObjectVisible(string fullPath, bool visible)
	{
		if (visible == false)
		{
			GameObject tempGO = GameObject.Find(fullPath);
			if (tempGO != null)
			{
				if (!_hideUIGameObjects.ContainsKey(fullPath))
				{
					_hideUIGameObjects.Add(fullPath,tempGO);
					tempGO.SetActive(visible);
				}
			}
			else
			{
				CommonLogger.Debug("[UIManager.SetGameObjectVisible] Can't find gameobject, path : " + fullPath);
			}
		}
		else
		{
			GameObject tempGO = null;
			if (_hideUIGameObjects.TryGetValue(fullPath, out tempGO))
			{
				tempGO.SetActive(visible);
				_hideUIGameObjects.Remove(fullPath);
			}
		}
	}

	/// <summary>
	/// 讀取atlas
	/// </summary>
	/// <returns>The atlas.</returns>
	/// <param name="atlasName">Atlas name.</param>
	public UIAtlas LoadAtlas(string atlasName)
	{
		// Atlas prefabs are loaded from Prefabs/IconAtlas plus the given name. A missing asset or
		// component yields null.
		GameObject localAtlasObject = ResourceManager.GetAsset("Prefabs/IconAtlas/" + atlasName, typeof(GameObject)) as GameObject;
		if (localAtlasObject == null)
		{
			return null;
		}
		return localAtlasObject.GetComponent<UIAtlas>();
	}

	/// <summary>
	/// 依屬性顯示Sprite背景
	/// </summary>
	/// <param name="sprite"></param>
	/// <param name="elementType"></param>
	public void SetCharacterElementBGSprite(UISprite sprite, int elementType)
	{
		// None takes the wood background and values outside the enum get an empty sprite name. The
		// names are read from Instance's inspector fields.
		switch ((CharacterElementType)elementType)
		{
			case CharacterElementType.None:
				sprite.spriteName = Instance.ElementWoodBGSpriteName;
				break;
			case CharacterElementType.Element_Water:
				sprite.spriteName = Instance.ElementWaterBGSpriteName;
				break;
			case CharacterElementType.Element_Fire:
				sprite.spriteName = Instance.ElementFireBGSpriteName;
				break;
			case CharacterElementType.Element_Light:
				sprite.spriteName = Instance.ElementLightBGSpriteName;
				break;
			case CharacterElementType.Element_Dark:
				sprite.spriteName = Instance.ElementDarkBGSpriteName;
				break;
			default:
				sprite.spriteName = string.Empty;
				break;
		}
	}

	/// <summary>
	/// 依屬性顯示Sprite珠子
	/// </summary>
	/// <param name="sprite"></param>
	/// <param name="elementType"></param>
	public void SetCharacterElementBeadSprite(UISprite sprite, int elementType)
	{
		// The same mapping as the background method but with the bead sprite names. None gives
		// wood and any other value gives an empty name.
		switch ((CharacterElementType)elementType)
		{
			case CharacterElementType.None:
				sprite.spriteName = Instance.ElementBeadWoodBGSpriteName;
				break;
			case CharacterElementType.Element_Water:
				sprite.spriteName = Instance.ElementBeadWaterSpriteName;
				break;
			case CharacterElementType.Element_Fire:
				sprite.spriteName = Instance.ElementBeadFireBGSpriteName;
				break;
			case CharacterElementType.Element_Light:
				sprite.spriteName = Instance.ElementBeadLightBGSpriteName;
				break;
			case CharacterElementType.Element_Dark:
				sprite.spriteName = Instance.ElementBeadDarkBGSpriteName;
				break;
			default:
				sprite.spriteName = string.Empty;
				break;
		}
	}

	/// <summary>
	/// 依attribute設定Sprite status
	/// </summary>
	public void SetElementTypeSprite(UISprite sprite, int elementType)
	{
		// Unlike the two methods above, None and any unknown value both fall to the wood icon.
		switch ((CharacterElementType)elementType)
		{
			case CharacterElementType.None:
			default:
				sprite.spriteName = Instance.ElementWoodSpriteName;
				break;
			case CharacterElementType.Element_Water:
				sprite.spriteName = Instance.ElementWaterSpriteName;
				break;
			case CharacterElementType.Element_Fire:
				sprite.spriteName = Instance.ElementFireSpriteName;
				break;
			case CharacterElementType.Element_Light:
				sprite.spriteName = Instance.ElementLightSpriteName;
				break;
			case CharacterElementType.Element_Dark:
				sprite.spriteName = Instance.ElementDarkSpriteName;
				break;
		}
	}

	/// <summary>
	/// 依atlas及spriteName設定Sprite status
	/// </summary>
	public void SetSpriteAtlasAndSpite(UISprite sprite, string atlasName, string spriteName)
	{
		// A failed LoadAtlas leaves the sprite with a null atlas; the sprite name is set anyway.
		sprite.atlas = LoadAtlas(atlasName);
		sprite.spriteName = spriteName;
	}

	/// <summary>
	/// 依照圖片path設定textureStatus
	/// </summary>
	public void SetTexture(UITexture texture, string texturePath)
	{
		// Decodes image bytes stored in a TextAsset into a new texture, the same way as
		// SetFrontgroundTexture. A missing asset throws.
		TextAsset localCharacterFile = ResourceManager.GetAsset(texturePath, typeof(TextAsset)) as TextAsset;

		Texture2D localCharacter = new Texture2D(1, 1);
		localCharacter.LoadImage(localCharacterFile.bytes);
		texture.mainTexture = localCharacter;
	}

	/// <summary>
	/// 設定能力類型-label相關
	/// </summary>
	/// <param name="label"></param>
	/// <param name="abilityType"></param>
	public void SetLabelAbilityType(UILabel label, int abilityType)
	{
		// Defense and Subsidiary get their own localized strings. Attack and every other value
		// share the default message.
		switch ((CharacterAbilityType)abilityType)
		{
			case CharacterAbilityType.Attack:
			default:
				label.text = UIUtil.GetUILocalizeMsg(1728u);
				break;
			case CharacterAbilityType.Defense:
				label.text = UIUtil.GetUILocalizeMsg(1729u);
				break;
			case CharacterAbilityType.Subsidiary:
				label.text = UIUtil.GetUILocalizeMsg(1730u);
				break;
		}
	}

	/// <summary>
	/// 設定能力類型-sprite相關
	/// </summary>
	/// <param name="sprite"></param>
	/// <param name="abilityType"></param>
	public void SetSpriteAbilityType(UISprite sprite, int abilityType)
	{
		// Attack and any unknown value show the attack icon.
		switch ((CharacterAbilityType)abilityType)
		{
			case CharacterAbilityType.Attack:
			default:
				sprite.spriteName = Instance.AbilityAttackTypeSpriteName;
				break;
			case CharacterAbilityType.Defense:
				sprite.spriteName = Instance.AbilityDefenceTypeSpriteName;
				break;
			case CharacterAbilityType.Subsidiary:
				sprite.spriteName = Instance.AbilityAssistTypeSpriteName;
				break;
		}
	}

	/// <summary>
	/// 除錯模式下顯示除錯資訊
	/// </summary>
	/// <param name="info">Info.</param>
	public void SetDebugInfo(string info)
	{
		// info is passed to String.Format as the format string, so braces in it are parsed as
		// placeholders. The same GameSystem lookup as Awake decides whether it is shown.
		if(GameObject.Find("GameSystem").GetComponent<LMOGameSystem>().IsDebug) {
			CopyRight.text = String.Format(info);
		} else {
			CopyRight.text = String.Format(" ");
		}
	}

	#region 變數
	#region UI設定相關

	/// <summary>
	/// Each value doubles as the panel's NGUI depth in CreatePanel, so the numbering sets the draw
	/// order. For example, Guild_FocusHint (10003) draws over Guild_Mask (10001).
	/// </summary>
	public enum UIPanelType
	{
		/// <summary>
		/// None and UIPanel_InGame_InSceneUI have no case in CreatePanel's first switch, so
		/// creating them returns null.
		/// </summary>
		None = -99,
		UIPanel_InGame_InSceneUI = -1,
		
		Lobby_Background = 0,

		#region ---登入畫面---
		Login_Center = 1,
		Login_OfficalWebsite = 2,
		#endregion

		#region ---大廳畫面---		
		Lobby_CenterDragArea = 12,
		
		Lobby_ButtonLeftFunctionList = 13,
		
		Lobby_StageFunctionList = 14,
		
		Lobby_EventList = 15,
		
		Lobby_CharacterBook = 16,
		Lobby_CharacterBookScrollView = 17,

		Lobby_NFCGetNewCard = 18,

		Lobby_ShoppingMall = 19,
		
		Lobby_GachaMall = 20,

		Lobby_MallScrollView = 21,

		Lobby_TeamInfo = 22,

		Lobby_TeamEdit = 23,

		Lobby_CharacterEnhance = 24,

		Lobby_EnhanceMaterial = 25,

		Lobby_CharacterEvolution = 26,

		Lobby_CharacterEquip = 27,
		Lobby_CommonBag = 28,
		Lobby_CommonBagScrollView = 29,

		Lobby_Upgrade = 30,

		Lobby_FriendSystem = 31,
		Lobby_FriendSystemScrollView = 32,

		Lobby_Mission = 33,
		Lobby_MissionScrollView = 34,

		Lobby_Compose = 35,
		Lobby_ComposeScrollView = 36,

		Lobby_ComposeCutscene = 37,

		Lobby_StageSelect = 38,
		Lobby_StageSelectScrollView = 39,

		Lobby_StagePrepare = 40,
		Lobby_StagePrepareScrollView = 41,

		Lobby_ChallengeStage = 42,

		Lobby_ICStageSelect = 43,
		Lobby_ICStageSelectScrollView = 44,

		Lobby_PVPMainFunction = 45,

		Lobby_PVPBattleRecord = 46,
		Lobby_PVPBattleRecordScrollView = 47,

		Lobby_PVPBattlePrepare = 48,
		Lobby_PVPBattlePreparePartyIncreaseInfoGroup = 49,

		Lobby_WorldBoss = 50,

		Lobby_UpperFunctionList = 51,
		Lobby_PostButtons = 52,

		Lobby_EnhanceSuccess = 53,
		Lobby_EvolutionSuccess = 54,

		Lobby_VIP = 55,
		Lobby_VIPScrollView = 56,

		Lobby_MailBox = 57,
		Lobby_MailBoxScrollView = 58,
		Lobby_MailTips = 59,

		Lobby_BuffList = 60,
		Lobby_BuffListScrollView = 61,

		Lobby_CharacterInfo = 62,
		Lobby_3DCharacterInfo = 63,

		lobby_EquipPreview = 64,
		lobby_EquipPreviewScrollView = 65,

		Lobby_PassTicket = 66,

		Lobby_PassTicketResult = 67,
		Lobby_PassTicketResultScrollView = 68,

		Lobby_RankBoard = 69,
		Lobby_RankBoardScrollView = 70,
		
		Lobby_Partner = 71,
		Lobby_PartnerScrollView = 72,

		Lobby_PVPReward = 73,
		Lobby_PVPRewardScrollView = 74,

		Lobby_PVPEnemyInfo = 75,

		Lobby_RewardList = 76,
		Lobby_RewardListScrollView = 77,

		Lobby_LotteryCutscene = 78,

		Lobby_LotteryResult = 79,

		Lobby_LotteryGetNew = 80,

		Lobby_GameSetting = 81,

		Lobby_Post = 82,
		Lobby_PostScrollView = 83,

		Lobby_AccountBind = 84,
		
		#endregion
		#region ---Camera1 1280*720--- 戰鬥時相關UI
		InGame_TopLeft = 101,
		InGame_TopCenter = 102,
		InGame_TopRight = 103,

		InGame_ButtonLeft = 104,
		InGame_ButtonRight = 105,
		
		InGame_PVEDrawingBox = 106,

		InGame_PVEResult = 107,
		InGame_PVEResurrection = 108,

		InGame_PVPBattlePreview = 109,
		InGame_PVPBattleTopInfo = 110,
		InGame_PVPBattleSelfMemberInfo = 111,
		InGame_PVPBattleOpponentMemberInfo = 112,
		InGame_PVPBattleResult = 113,

		// [Infinite Challenge] 無限模式
		InGame_ICPreview = 114,
		InGame_ICReward = 115,
		InGame_ICResult = 116,

		InGame_WBTips = 117,
		
		InGame_Cutscene = 118,
		#endregion

		#region Chat
		Chat_ChatRoom = 119,
		Chat_ChatRoomScrollView = 120,
		Chat_ChatPlayer = 121,
		#endregion
		
		#region ---current constant ui panel---
		/// <summary>
		/// RefreshPanelDepth counts from this value.
		/// </summary>
		UIPanel_InConstantUI_Start = 201,

		UIPanel_SwapRange1_Start = 211, 
		UIPanel_Backpack = 212,
		UIPanel_SwapRange1End = 220,
		
		Common_EquipTips = 221,
		
		Common_Tips = 222,
		
		Common_Marquee = 223,
		
		Common_ConfirmWindows = 224,

		Common_CommonInfo = 225,
		
		Common_CommonInfoScrollView = 226,
		#endregion
		
		#region UIPanel_ConstantDepth
		UIPanel_Marquee = 227,
		Common_MissionTips = 228,

		/// <summary>
		/// These values match the depths Awake gives by hand to the frontground panel and the focus
		/// panel.
		/// </summary>
		UIPanel_Frontground = 9001,
		UIPanel_Loading = 9002,
		UIPanel_MovieMask = 9003,
		UIPanel_Movie = 9004,
		#endregion
		
		#region GUIDE
		/// <summary>
		/// The guide block, request-loading, connecting and debug panels take the highest depths,
		/// from 10001 to 10007.
		/// </summary>
		Guild_Mask = 10001,
		Guild_FocusUI = 10002,
		Guild_FocusHint = 10003,
		Guild_Conversation = 10004,

		Common_RequestDataLoading = 10005,
		Connecting_Panel = 10006,
		#endregion
		#region DebugUI
		DebugUI = 10007
		#endregion
	}

	/// <summary>
	/// OpenUI passes (int)UIType to EventCenter.InvokeOpenUIEvent. Reordering these members changes
	/// the numbers that listeners receive.
	/// </summary>
	public enum SystemUIType
	{
		Lobby,
		CharacterBook,
		NFC,
		ShoppingMall,
		GachaMall,
		LotteryCutscene,
		LotteryGetNew,
		LotteryResult,
		TeamInfo,
		TeamEdit,
		CharacterEquip,
		Partner,
		BuffList,
		CharacterInfo,
		FriendSystem,
		Compose,
		ComposeCutscene,
		Missions,
		StageSelect,
		PassTicket,
		PassTicketResult,
		UpgradeCutscene,
		StagePrepare,
		CharacterEnhance,
		EnhanceMaterial,
		EnhanceSuccess,
		CharacterEvolution,
		EvolutionSuccess,
		EquipPreview,
		RankBoard,
		GameSetting,
		MailBox,
		VIP,
		AccountBind,
		ChallengeStage,
		PVPMainFunction,
		PVPBattleRecord,
		PVPBattlePrepare,
		PVPEnemyInfo,
		PVPReward,

		InGameCutscene,

		WorldBoss,
		RewardList,
		WBTips,
		Post,
		ICStageSelect,
		// -------------Common-------------
		Common_MissionTips,
		Common_RequestDataLoading,
		// Normal Confirm Window
		Common_ConfirmWindows,
		Common_CommonInfo,
		Common_Marquee,
	}

	public enum UIBelongSystemType
	{
		None,
		Book,
		TeamEdit,
	}

	/// <summary>
	/// The callback kind passed to IconCallBack.
	/// </summary>
	public enum UICallBackType
	{
		None,
		OnClick,
		OnMouseOver,
		OnMouseOut,
		StartDrag,
		StopDrag,
		OnDrop,
	}

	/// <summary>
	/// Used only as keys of _uiRootMap. Members without an explicit value count on from the
	/// previous one, so CameraCinematicUIRoot is 11, and the later members are pinned to the
	/// numbers shown.
	/// </summary>
	public enum UIRootType
	{
		//UIRoot Clip Region
		NGUIRoot,
		
		CameraDesignerUIRoot,// ---> "Camera1DesignerUIRoot"
		CameraDesignerUIRootTopLeft,
		CameraDesignerUIRootTop,
		CameraDesignerUIRootTopRight,
		CameraDesignerUIRootLeft,
		CameraDesignerUIRootCenter,
		CameraDesignerUIRootRight,
		CameraDesignerUIRootBottomLeft,
		CameraDesignerUIRootBottom,
		CameraDesignerUIRootBottomRight,
		
		CameraCinematicUIRoot,//╰----->"Camera1DesignerUIRoot_CinematicDepth"

		CameraCinematicUIRootBottom = 19,
		CameraCinematicUIRootBottomRight = 20,
		
		CameraFocusUIRoot = 21,//╰----->"Camera1DesignerUIRoot_FocusDepth"
		
		CameraFocusUIRootCenter = 26,
		CameraFocusUIRootBottom = 29,

		CameraProgrammerUIRoot = 31,//╰----->"Camera1ProgrammerUIRootDepth"
		
		CameraProgrammerUIRootCenter = 36,
		CameraProgrammerUIRootBottomLeft = 38,
		CameraBackgroundRoot = 41
	}
	/// <summary>
	/// Anchor roots by type, filled once in Awake and read by CreatePanel, SetParent and
	/// SetUIRootVisible.
	/// </summary>
	private Dictionary<UIManager.UIRootType, GameObject> _uiRootMap = new Dictionary<UIManager.UIRootType, GameObject>();

	/// <summary>
	/// Panel lists per lobby system, filled in Awake. ChangeUIStatus and CloseCurrentUI read them
	/// through GetPanelList.
	/// </summary>
	private Dictionary<UIManager.SystemUIType, List<UIManager.UIPanelType>> _UiTypePanelsMap =
		new Dictionary<UIManager.SystemUIType, List<UIManager.UIPanelType>>();

	/// <summary>
	/// Every created or hand-registered panel by type. Entries are added but never removed here, so
	/// a panel type is spawned at most once through CreatePanel.
	/// </summary>
	private Dictionary<UIManager.UIPanelType, UIManager.PanelData> _uiPanelMap =
		new Dictionary<UIManager.UIPanelType, UIManager.PanelData>();

	/// <summary>
	/// Panels ordered by depth for RefreshPanelDepth, with the last entry on top. SetPanelVisible
	/// reorders it when a panel in it is shown.
	/// </summary>
	private List<UIManager.PanelData> _uiInConstantPanelList = new List<PanelData>();

	/// <summary>
	/// Stack of open lobby systems, with Lobby at index 0 and the top at Count-1. OpenUI pushes or
	/// truncates, and CloseCurrentUI pops.
	/// </summary>
	private List<UIManager.SystemUIType> _systemUIList = new List<UIManager.SystemUIType>();
	
	#region UIEffect資料結構
	/// <summary>
	/// PlayUIEffect maps each member except None to an effect asset name.
	/// </summary>
	public enum UIEffectType
	{
		None,
		Common_MouseOnClick,
		Lobby_CharacterCardSelected,
		Lobby_AdventureButton,
		Lobby_ShoppingMall,
		Lobby_GachaMall,
		InGame_SkillCoolDownEnding,
		InGame_ChangeCharacterCoolDownEnding,
	}

	/// <summary>
	/// OnDestroy walks this list and stops each recorded effect.
	/// </summary>
	private List<UIManager.UIEffectData> _uiEffectDataList = new List<UIEffectData>();

	/// <summary>
	/// Live pooled effects, oldest first and holding at most MAX_EFFECT_COUNT entries.
	/// </summary>
	private List<UIManager.UIEffectData> _uiEffList = new List<UIEffectData>();
	
	#endregion UIEffect資料結構
	
	#region 角色頁面設置參數
	/// <summary>
	/// Reference framing for the character camera: a model of height 3 gets this 80-degree field of
	/// view. Other heights scale the field of view linearly from these two values.
	/// </summary>
	private float _charCameraDefaultFOV = 80;
	private float _charDefaultHeight = 3;
	#endregion
	
	/// <summary>
	/// Signature of UpdateEvent. The dispatcher is the manager's own GameObject.
	/// </summary>
	public delegate void UIManagerEventHandler(GameObject dispatcher);
	#endregion
	#endregion
	
	/// <summary>
	/// 屬性UI用
	/// </summary>
	public string ElementWoodSpriteName = "Pic_Element_Wood";
	/// <summary>
	/// Public so they can be set in the inspector. The element and ability setters read these names
	/// through Instance.
	/// </summary>
	public string ElementWaterSpriteName = "Pic_Element_Water";
	public string ElementFireSpriteName = "Pic_Element_Fire";
	public string ElementLightSpriteName = "Pic_Element_Light";
	public string ElementDarkSpriteName = "Pic_Element_Dark";
	public string ElementWaterBGSpriteName = "Frame_ElementBG_Water";
	public string ElementFireBGSpriteName = "Frame_ElementBG_Fire";
	public string ElementWoodBGSpriteName = "Frame_ElementBG_Wood";
	public string ElementLightBGSpriteName = "Frame_ElementBG_Light";
	public string ElementDarkBGSpriteName = "Frame_ElementBG_Dark";
	public string ElementBeadWaterSpriteName = "Pic_ElementDot_Water";
	public string ElementBeadFireBGSpriteName = "Pic_ElementDot_Fire";
	public string ElementBeadWoodBGSpriteName = "Pic_ElementDot_Wood";
	public string ElementBeadLightBGSpriteName = "Pic_ElementDot_Light";
	public string ElementBeadDarkBGSpriteName = "Pic_ElementDot_Dark";

	/// <summary>
	/// 各種屬性Icon
	/// </summary>
	public string AbilityAttackTypeSpriteName = "Pic_AttackType";
	/// <summary>
	/// Read by SetSpriteAbilityType for the Defense and Subsidiary types.
	/// </summary>
	public string AbilityDefenceTypeSpriteName = "Pic_DefenceType";
	public string AbilityAssistTypeSpriteName = "Pic_AssistType";
}
