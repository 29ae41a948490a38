/*
 * Shows how swapping in one piece of equipment would change the selected character's HP, ATK and
 * DEF and its set buffs, and arms that item on confirm. OpenEquipPreviewUI computes stats for the
 * worn set and for a new set in which the previewed item replaces any worn item of the same
 * category. It then compares the two sets' suit buffs and passes the results to the Set methods,
 * which fill the labels. Awake must run first, because it records the layout defaults and the
 * SpringPanel that every later open reuses. The chosen equipment ID stays in a field until the
 * confirm button arms it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

public class EquipPreviewHandle : MonoBehaviour
{
	public TweenScale BackgroundScale;
	public TweenAlpha MainInfoAlpha;

	public UILabel EquipName;

	public UIPanel PreviewInfoScrollView;
	public UIWidget DragAreaWidget;
	public UIDragScrollView DragScrollView;

	public UILabel HPTitle;
	public UILabel HPValue;
	public UILabel HPPlusValue;
	public UILabel ATKTitle;
	public UILabel ATKValue;
	public UILabel ATKPlusValue;
	public UILabel DEFTitle;
	public UILabel DEFValue;
	public UILabel DEFPlusValue;

	public GameObject AddEquip;
	public UILabel AddEquipTitle;
	public UILabel AddEquipComment;
	public GameObject RemoveEquip;
	public UILabel RemoveEquipTitle;
	public UILabel RemoveComment;

	public GameObject ConfirmButton;
	public UILabel ConfirmTitle;
	public GameObject CancelButton;
	public UILabel CancelTitle;

	/// <summary>
	/// Set only by OpenEquipPreviewUI and read by ConfirmButtonOnClick, so confirm arms the item
	/// that was previewed last.
	/// </summary>
	private ulong _equipID = 0;

	/// <summary>
	/// Layout defaults captured in Awake. OpenEquipPreviewUI moves the remove section and resizes
	/// the drag area, and on each open it restores them from these values.
	/// </summary>
	private Vector3 _initScrollViewPosition;
	private Vector3 _defaultAddEquipPosition;
	private Vector3 _defaultRemoveEquipPosition;
	private int _defaultDragAreaWidth;
	private int _defaultDragAreaHeight;

	private SpringPanel _springScrollView;

	#region Instance
	private static EquipPreviewHandle _instance;

	/// <summary>
	/// Returns the cached handle. Failing that, it searches the scene, and failing that it asks
	/// UIManager to create the preview panel and searches again.
	/// </summary>
	public static EquipPreviewHandle Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(EquipPreviewHandle)) as EquipPreviewHandle;
			}

			if (_instance == null)
			{
				UIManager.Instance.CreatePanel(UIManager.UIPanelType.lobby_EquipPreview);
				_instance = FindObjectOfType(typeof(EquipPreviewHandle)) as EquipPreviewHandle;
			}

			return _instance;
		}
	}
	#endregion

	public void OpenEquipPreviewUI(EquipItem equipItem)
	{
		// Points the SpringPanel back at the scroll view position recorded in Awake and enables
		// it, so each preview starts from that position instead of wherever the last one was
		// scrolled.
		_springScrollView.target.Set(_initScrollViewPosition.x, _initScrollViewPosition.y, _initScrollViewPosition.z);
		_springScrollView.enabled = true;


		// Static attributes of the previewed item, looked up by type ID. Its Category decides
		// which worn item the preview replaces.
		EquipAttributeData newEquipData = BaseData<uint, EquipAttributeData>.Data[equipItem.EquipTypeID];

		EquipName.text = newEquipData.Name;

		_equipID = equipItem.EquipID;

		#region 原強化數值
		// The before-stats use the character selected in the 3D info view and its worn equipment.
		// Each stat is ceil((naked + flat bonus) * (1 + percent / 10000)). For example, naked ATK
		// 100 with flat 5 and percent 250 gives ceil(105 * 1.025) = ceil(107.625) = 108.
		PlayerCharacter pc = GameNetwork.LocalPlayer.PlayerCharacters[Simple3DCharacterInfoHandle.Instance.PlayerCharacter];

		//強化數值
		PlayerCharacter.Abilitys abilitys = ItemSystemManager.GetEquipAbilitys(pc.EquipIDs);

		//ATK = (原始ATK + 強化常數) * (1 + 強化百分比 / 10000)
		int beforeATK = (int)Math.Ceiling((pc.NakedATK + abilitys.ATKEnhancedCon) * (1 + abilitys.ATKEnhancedPer / 10000f));

		//DEF = (原始DEF + 強化常數) * (1 + 強化百分比 / 10000)
		int beforeDEF = (int)Math.Ceiling((pc.NakedDEF + abilitys.DEFEnhancedCon) * (1 + abilitys.DEFEnhancedPer / 10000f));

		//MaxHP = (原始MaxHP + 強化常數) * (1 + 強化百分比 / 10000)
		int beforeMaxHP = (int)Math.Ceiling((pc.NakedMaxHP + abilitys.HPEnhancedCon) * (1 + abilitys.HPEnhancedPer / 10000f));
		#endregion

		#region 新強化數值
		// The new set holds the previewed item first, then each worn item whose category differs
		// from it, so a worn item of the same category drops out as if unequipped. If the
		// previewed item is already worn, its worn entry is skipped and it appears once.
		List<ulong> newEquipIDs = new List<ulong>();

		List<EquipItem> EquippedItems = new List<EquipItem>();

		if (pc.EquipIDs != null)
		{
			for (int i = 0; i < pc.EquipIDs.Length; i++)
			{
				// Zero IDs are empty slots and are skipped, as are IDs for which GetEquipItem
				// returns null.
				if (pc.EquipIDs[i] != 0)
				{
					EquipItem newEquip = ItemSystemManager.GetEquipItem(pc.EquipIDs[i]);

					if (newEquip != null)
					{
						EquippedItems.Add(newEquip);
					}
				}
			}
		}

		newEquipIDs.Add(equipItem.EquipID);

		for (int i = 0; i < EquippedItems.Count; i++)
		{
			EquipAttributeData equipData = BaseData<uint, EquipAttributeData>.Data[EquippedItems[i].EquipTypeID];

			if (equipData.Category != newEquipData.Category)
			{
				newEquipIDs.Add(EquippedItems[i].EquipID);
			}
		}

		//強化數值
		PlayerCharacter.Abilitys afterAbilitys = ItemSystemManager.GetEquipAbilitys(newEquipIDs.ToArray());

		//ATK = (原始ATK + 強化常數) * (1 + 強化百分比 / 10000)
		int afterATK = (int)Math.Ceiling((pc.NakedATK + afterAbilitys.ATKEnhancedCon) * (1 + afterAbilitys.ATKEnhancedPer / 10000f));

		//DEF = (原始DEF + 強化常數) * (1 + 強化百分比 / 10000)
		int afterDEF = (int)Math.Ceiling((pc.NakedDEF + afterAbilitys.DEFEnhancedCon) * (1 + afterAbilitys.DEFEnhancedPer / 10000f));

		//MaxHP = (原始MaxHP + 強化常數) * (1 + 強化百分比 / 10000)
		int afterMaxHP = (int)Math.Ceiling((pc.NakedMaxHP + afterAbilitys.HPEnhancedCon) * (1 + afterAbilitys.HPEnhancedPer / 10000f));
		#endregion

		#region 套裝Buff
		// Compares the buffs of the worn set and the new set with Contains. Buffs only in the worn
		// set are listed as removed, buffs only in the new set as added, and buffs in both appear
		// in neither list.
		List<BuffsAttributeData> originBuffs = ItemSystemManager.GetSuitsBuffs(pc.EquipIDs);
		List<BuffsAttributeData> afterBuffs = ItemSystemManager.GetSuitsBuffs(newEquipIDs.ToArray());
		List<BuffsAttributeData> addBuffs = new List<BuffsAttributeData>();
		List<BuffsAttributeData> removeBuffs = new List<BuffsAttributeData>();

		for (int i = 0; i < originBuffs.Count; i++)
		{
			if (!afterBuffs.Contains(originBuffs[i]))
			{
				removeBuffs.Add(originBuffs[i]);
			}
		}
		for (int i = 0; i < afterBuffs.Count; i++)
		{
			if (!originBuffs.Contains(afterBuffs[i]))
			{
				addBuffs.Add(afterBuffs[i]);
			}
		}
		#endregion

		this.SetHP(beforeMaxHP, afterMaxHP);
		this.SetATK(beforeATK, afterATK);
		this.SetDEF(beforeDEF, afterDEF);
		this.SetAddEquipBuff(addBuffs);
		this.SetRemoveEquipBuff(removeBuffs);

		// Dragging is enabled only when at least one buff section has text to scroll.
		if (removeBuffs.Count == 0 && addBuffs.Count == 0)
		{
			DragScrollView.enabled = false;
		}
		else
		{
			DragScrollView.enabled = true;
		}

		// When both sections show, the remove section keeps its own default position and the drag
		// area keeps its default size. Otherwise the remove section moves into the add section's
		// slot, and the drag area keeps its default width with height 352.
		if (removeBuffs.Count != 0 && addBuffs.Count != 0)
		{
			RemoveEquip.gameObject.transform.localPosition = _defaultRemoveEquipPosition;
			DragAreaWidget.SetDimensions(_defaultDragAreaWidth, _defaultDragAreaHeight);
		}
		else
		{
			RemoveEquip.gameObject.transform.localPosition = _defaultAddEquipPosition;
			DragAreaWidget.SetDimensions(_defaultDragAreaWidth, 352);
		}
	}

	/// <summary>
	/// Sets the localized titles, clears the buff comments and captures default positions and sizes
	/// before anything moves them. If the scroll view has no SpringPanel one is added, because
	/// OpenEquipPreviewUI uses _springScrollView directly.
	/// </summary>
	private void Awake()
	{
		_instance = this;

		HPTitle.text = UIUtil.GetUILocalizeMsg(1719);
		ATKTitle.text = UIUtil.GetUILocalizeMsg(9978);
		DEFTitle.text = UIUtil.GetUILocalizeMsg(9979);

		AddEquipTitle.text = UIUtil.GetUILocalizeMsg(1501);
		AddEquipComment.text = string.Empty;

		RemoveEquipTitle.text = UIUtil.GetUILocalizeMsg(1502);
		RemoveComment.text = string.Empty;

		ConfirmTitle.text = UIUtil.GetUILocalizeMsg(9965);
		CancelTitle.text = UIUtil.GetUILocalizeMsg(9988);

		_initScrollViewPosition = PreviewInfoScrollView.gameObject.transform.localPosition;
		_defaultAddEquipPosition = AddEquip.gameObject.transform.localPosition;
		_defaultRemoveEquipPosition = RemoveEquip.gameObject.transform.localPosition;

		_defaultDragAreaWidth = DragAreaWidget.width;
		_defaultDragAreaHeight = DragAreaWidget.height;

		_springScrollView = PreviewInfoScrollView.gameObject.GetComponent<SpringPanel>();

		if (_springScrollView == null)
		{
			PreviewInfoScrollView.gameObject.AddComponent<SpringPanel>();
			_springScrollView = PreviewInfoScrollView.gameObject.GetComponent<SpringPanel>();
		}
	}

	private void OnEnable()
	{
		// OnDisable rewinds this tween, so it replays from the start on every activation.
		BackgroundScale.PlayForward();
	}

	// Use this for initialization
	private void Start()
	{
		// Sets the scroll panel's depth and hooks the two buttons. OnDestroy removes the same
		// handlers.
		PreviewInfoScrollView.depth = 65;

		UIEventListener.Get(ConfirmButton).onClick += ConfirmButtonOnClick;
		UIEventListener.Get(CancelButton).onClick += CancelButtonOnClick;
	}

	// Update is called once per frame
	private void Update()
	{

	}

	private void OnDisable()
	{
		BackgroundScale.ResetToBeginning();
		MainInfoAlpha.ResetToBeginning();
	}

	private void OnDestroy()
	{
		UIEventListener.Get(ConfirmButton).onClick -= ConfirmButtonOnClick;
		UIEventListener.Get(CancelButton).onClick -= CancelButtonOnClick;
	}

	#region UI Event Function
	/// <summary>
	/// Arms the stored equipment ID on the character currently selected in the 3D info view, then
	/// closes the preview.
	/// </summary>
	private void ConfirmButtonOnClick(GameObject gameObject)
	{
		ItemManager.Arm(Simple3DCharacterInfoHandle.Instance.PlayerCharacter, _equipID);

		UIManager.Instance.CloseCurrentUI();
	}

	private void CancelButtonOnClick(GameObject gameObject)
	{
		UIManager.Instance.CloseCurrentUI();
	}
	#endregion

	#region Set Function
	/// <summary>
	/// Shows the after value, and in the plus label the signed change: "+#;-#" gives "+12" or
	/// "-12", and a zero change leaves the label empty. A drop is coloured green and a rise or no
	/// change red. For example, before 120 and after 108 gives "(-12)" in green.
	/// </summary>
	private void SetHP(int beforeHP, int afterHP)
	{
		HPValue.text = afterHP.ToString();

		LabelColorController.SetLabelColor(HPPlusValue, afterHP - beforeHP < 0 ? LabelColorController.LabelColor.Green : LabelColorController.LabelColor.Red);
		HPPlusValue.text = (afterHP - beforeHP) == 0 ? string.Empty : "(" + (afterHP - beforeHP).ToString("+#;-#") + ")";
	}

	/// <summary>
	/// Same display and colour rule as SetHP, applied to attack.
	/// </summary>
	private void SetATK(int beforeATK, int afterATK)
	{
		ATKValue.text = afterATK.ToString();

		LabelColorController.SetLabelColor(ATKPlusValue, afterATK - beforeATK < 0 ? LabelColorController.LabelColor.Green : LabelColorController.LabelColor.Red);
		ATKPlusValue.text = (afterATK - beforeATK) == 0 ? string.Empty : "(" + (afterATK - beforeATK).ToString("+#;-#") + ")";
	}

	/// <summary>
	/// Same display and colour rule as SetHP, applied to defence.
	/// </summary>
	private void SetDEF(int beforeDEF, int afterDEF)
	{
		DEFValue.text = afterDEF.ToString();

		LabelColorController.SetLabelColor(DEFPlusValue, afterDEF - beforeDEF < 0 ? LabelColorController.LabelColor.Green : LabelColorController.LabelColor.Red);
		DEFPlusValue.text = (afterDEF - beforeDEF) == 0 ? string.Empty : "(" + (afterDEF - beforeDEF).ToString("+#;-#") + ")";
	}

	/// <summary>
	/// Joins the comment of each added buff, each followed by a newline, into one label and shows
	/// the section. An empty list only hides the section and leaves the old text in the hidden
	/// label.
	/// </summary>
	private void SetAddEquipBuff(List<BuffsAttributeData> addBuffs)
	{
		if (addBuffs.Count != 0)
		{
			string comment = string.Empty;

			for (int i = 0; i < addBuffs.Count; i++)
			{
				comment += addBuffs[i].Comment + "\n";
			}

			AddEquipComment.text = comment;

			AddEquip.SetActive(true);
		}
		else
		{
			AddEquip.SetActive(false);
		}
	}

	/// <summary>
	/// Mirror of SetAddEquipBuff for the buffs the swap would lose.
	/// </summary>
	private void SetRemoveEquipBuff(List<BuffsAttributeData> removeBuffs)
	{
		if (removeBuffs.Count != 0)
		{
			string comment = string.Empty;

			for (int i = 0; i < removeBuffs.Count; i++)
			{
				comment += removeBuffs[i].Comment + "\n";
			}

			RemoveComment.text = comment;

			RemoveEquip.SetActive(true);
		}
		else
		{
			RemoveEquip.SetActive(false);
		}
	}
	#endregion
}
