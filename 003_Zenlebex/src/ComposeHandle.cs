/*
 * Drives a character composition screen. SetMainCharData fills the first card and a scrolling list
 * of candidate materials, and SetMaterialChar fills or clears the second card along with the
 * preview of output stars and cost. The compose button then goes through a confirm window and a
 * game-point check before calling ComposeManager.Compose. The chosen IDs live in MainChar and
 * MaterialChar, where 0 means none, and every change of MaterialChar is broadcast through
 * OnMaterialDecided so list rows can redraw. The cost is held only as CostMoney's text and is
 * parsed back from it when the button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

public class ComposeHandle : MonoBehaviour 
{
	private static ComposeHandle _instance = null;
	public ulong MainChar {get; private set;}
	public ulong MaterialChar {get; private set;}
	public IconCardHandle Char1;
	public IconCardHandle Char2;
	public GameObject Char2Empty;
	public IconCardHandle NewChar;
	public UIEventListener StartCompose;
	public UILabel CostMoney;
	public UILoopScrollView LoopSV;
	public UIPanel ScroolViewPanel;
	public UILabel ComposeTitle;
	public UILabel MainCharTitle;
	public UILabel MatCharTitle;
	public UILabel ComposeBtnTitle;
	public UILabel MaterialListTitle;
	public UILabel CondictionTitle;
	
	/// <summary>
	/// Resolved lazily from the lobby compose panel, which is then deactivated; Awake also assigns
	/// _instance, so whichever runs first supplies it.
	/// </summary>
	public static ComposeHandle Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject obj = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_Compose);
				_instance = obj.GetComponent<ComposeHandle>();
				obj.SetActive(false);
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// InitValue runs first, so any earlier material choice is dropped; MaterialChar becomes 0 here
	/// without raising OnMaterialDecided.
	/// </summary>
	public void SetMainCharData(PlayerCharacter mainChar)
	{
		InitValue();
		MainChar = mainChar.CharacterID;
		Char1.SetCharacterCardConstantData(mainChar.CharactersAttribute);
		// Candidates are looked up by the main character's star count and ID, then sorted and
		// copied into an ArrayList for the loop scroll view.
		List<PlayerCharacter> materialList = ComposeManager.GetMaterialList(mainChar.Stars, mainChar.CharacterID);
		SortByID(materialList);
		LoopSV.SetDatas(new System.Collections.ArrayList(materialList));
	}
	
	public void SetMaterialChar(ulong charID)
	{
		// Passing the ID that is already selected does nothing, and no event fires.
		if(MaterialChar != charID)
		{
			MaterialChar = charID;
			if(charID != 0)
			{
				Char2Empty.SetActive(false);
				Char2.gameObject.SetActive(true);
				PlayerCharacter matChar = CharacterManager.GetLocalPlayerCharacter(charID);
				Char2.SetCharacterCardConstantData(matChar.CharactersAttribute);
				ComposeAttributeData data;
				// The lookup is keyed by both cards' star counts, so Char1 must already be filled
				// by SetMainCharData; if no entry matches, the output stars and cost label keep
				// their previous contents.
				if(ComposeAttributeData.TryGetValue(Char1.Stars, Char2.Stars, out data))
				{
					NewChar.SetStarNumber(data.Output);
					CostMoney.text = data.Money.ToString();
				}
			}
			else
			{
				Char2Empty.SetActive(true);
				Char2.gameObject.SetActive(false);
				Char2.SetEmpty();
				NewChar.SetEmpty();
				CostMoney.text = string.Empty;
			}
			// Raised after the slot visuals are updated, so listeners see the final state.
			OnMaterialDecided(MaterialChar);
		}
	}
	
	public delegate void MaterialDelegate(ulong charID);
	public MaterialDelegate OnMaterialDecided;
	
	private void Awake()
	{
		_instance = this;
	}
	
	private void OnEnable()
	{
		// The click handler is attached here and cleared in OnDisable, so only an active panel
		// reacts.
		StartCompose.onClick = StartComposeOnClick;
	}
	
	private void Start() 
	{
		ComposeTitle.text = UIUtil.GetUILocalizeMsg(9969);
		MainCharTitle.text = UIUtil.GetUILocalizeMsg(9969);
		MatCharTitle.text = UIUtil.GetUILocalizeMsg(9970);
		ComposeBtnTitle.text = UIUtil.GetUILocalizeMsg(9972);
		MaterialListTitle.text = UIUtil.GetUILocalizeMsg(9971);
		ParameterAttributeData data;
		// The two values of parameter entry 6 fill the placeholders of the condition text.
		if (ParameterAttributeData.TryGetParameterAttribute(6, out data))
		{
			CondictionTitle.text = string.Format(UIUtil.GetUILocalizeMsg(2701), data.Parameter1, data.Parameter2);
		}
		else
		{
			CommonLogger.Warn("[ComposeManager.GetMaterialList] can't find ParameterAttributeData on ID : 6");
		}
		ScroolViewPanel.depth = 36;
	}

	private void Update () 
	{
	}
	
	private void OnDisable()
	{
		StartCompose.onClick = null;
	}
	
	/// <summary>
	/// Puts every slot back to its empty look and both IDs to 0.
	/// </summary>
	private void InitValue()
	{
		Char1.SetEmpty();
		Char2Empty.SetActive(true);
		Char2.gameObject.SetActive(false);
		Char2.SetEmpty();
		NewChar.SetEmpty();
		MainChar = 0;
		MaterialChar = 0;
		CostMoney.text = string.Empty;
	}
	
	// 開始合成按鈕callback
	private void StartComposeOnClick(GameObject go)
	{
		if(MaterialChar != 0)	//有選擇素材
		{
			// The cost is read back by parsing the label text written in SetMaterialChar.
			if(Server.Agent.GamePoint >= ulong.Parse(CostMoney.text))	//GP要夠
			{
				// The cost text is passed into the confirm window, and the player's answer goes to
				// StartComposeCallback.
				ConfirmWindowsHandle.ContentFormat contnetFormat = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974), UIUtil.GetUILocalizeMsg(2704), null, UIUtil.GetUILocalizeMsg(9973), null, CostMoney.text, null);
				ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType, contnetFormat, StartComposeCallback);
			}
			else
			{
				// 提示是否跳轉去商城
				ConfirmWindowsHandle.ContentFormat contnetFormat = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974), UIUtil.GetUILocalizeMsg(2702));
				ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType, contnetFormat, JumpToMall);
			}
		}
		else
		{
			UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(2703), null);
		}
	}

	// 跳轉到遊戲商城
	private void JumpToMall(bool isConfirm){
		// The window closes on either answer; only a confirm opens the mall on the game-point
		// item.
		if(isConfirm){
			ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
			UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
			ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.GamePointID);
		}else{
			ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
		}
	}

	// 開始合成callback	
	private void StartComposeCallback(bool isCompose)
	{
		// The window is hidden before composing, so a cancel also closes it.
		ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
		if(isCompose)
		{
			ComposeManager.Compose(MainChar, MaterialChar, ComposeCallback);
		}
	}
	
	// 照人物ID排序
	private void SortByID(List<PlayerCharacter> list)
	{
		// Orders by AttributeID, then by CharacterID; for example (attr 5, id 9), (3, 7), (5, 2)
		// sort to (3, 7), (5, 2), (5, 9).
		list.Sort((PlayerCharacter a, PlayerCharacter b) =>
		{
			int r = a.AttributeID.CompareTo(b.AttributeID);
			if(r != 0)
				return r;
			r = a.CharacterID.CompareTo(b.CharacterID);
			return r;
		});
	}
	
	// 合成完成後的Callback
	private void ComposeCallback(bool isSuccess, uint NewChar)
	{
		// Inside this method the parameter NewChar hides the NewChar field. On success the
		// cutscene gets both cards' attribute IDs plus the new ID, and team edit opens when it
		// finishes; on failure team edit opens after the message box is dismissed.
		if(isSuccess)
		{
			ComposeCutscene.Instance.SetData(Char1.AttributeID, Char2.AttributeID, NewChar);
			UIManager.Instance.OpenUI(UIManager.SystemUIType.ComposeCutscene , true);
			ComposeCutscene.Instance.PlayCutScene(() =>
			{
				CommonLogger.Debug("Compose Cutscene char1 : " + Char1.AttributeID + " char2 : " + Char2.AttributeID + " newChar : " + NewChar);
				UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
			});
		}
		else
		{
			UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(2709), delegate() {
				UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
			});
		}
	}	
}
