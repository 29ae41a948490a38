/*
 * Fills one row of a looping scroll list with a reward entry, from either mission data or world
 * boss reward data. Both paths pick a layout for the rank labels, show the reward as either a
 * character card or an item card, and set the label text. A single number picks the layout: 0,
 * 999999 or any other value gives one, two or three visible rank labels at fixed positions.
 */
using UnityEngine;

using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

public class RewardListObjectHandle : UILoopScrollItem 
{
	public UILabel  RankInfoValue1;
	public UILabel 	RankInfoValue2;
	public UILabel 	RankInfoValue3;
	public SimpleCharacterCardHandle	CharCard;
	public SimpleItemCardHandle	ItemCard;
	public UILabel 	RewardTips;

	/// <summary>
	/// Local positions of the rank labels in the three layouts. Each mode number matches one branch
	/// of SetPosition.
	/// </summary>
	private Vector3 _mode1InfoValue1Pos = new Vector3(140, -66, 0);
	private Vector3 _mode2InfoValue1Pos = new Vector3(120, -39, 0);
	private Vector3 _mode2InfoValue2Pos = new Vector3(213, -39, 0);
	private Vector3 _mode2InfoValue3Pos = new Vector3(120, -94, 0);
	private Vector3 _mode3InfoValue1Pos = new Vector3(120, -66, 0);
	private Vector3 _mode3InfoValue2Pos = new Vector3(213, -66, 0);
	
	public override void Init(object data)
	{
		// Null data leaves the row untouched. Data of any other type activates the row without
		// filling it.
		if (data != null)	
		{
			GameObject.SetActive(true);

			if (data is MissionAttributeData)			
			{
				SetData(data as MissionAttributeData);
			}
			else if (data is WBRewardAttributeData)			
			{
				SetData(data as WBRewardAttributeData);
			}
		}
	}
	
	private void SetData(MissionAttributeData data)
	{	
		if (data != null)
		{
			ItemAttributeData itemData = ItemAttributeData.GetItemAttribute(data.Reward.RewardValue);
		
			// Mission rows always use the single-label layout, so labels 2 and 3 are hidden.
			SetPosition(0);
									
			ShowReward((ItemType)itemData.Category, itemData.ItemTypeID);
		
			RankInfoValue1.text = data.Comment;
			// Example: an item named X with a reward count of 3 gives "X*3".
			RewardTips.text = itemData.Name+"*"+data.Reward.RewardCount;
		}
	}
		
	private void SetData(WBRewardAttributeData data)
	{
		if (data != null)
		{
			SetPosition(data.RankValue2);
			
			ShowReward((ItemType)data.Category, data.ItemTypeID);
		
			// RankValue1 and RankValue2 go through the same localized format into labels 1 and 3.
			// Label 2's text is not set here.
			RankInfoValue1.text = string.Format(UIUtil.GetUILocalizeMsg(9925), data.RankValue1);
			RankInfoValue3.text = string.Format(UIUtil.GetUILocalizeMsg(9925), data.RankValue2);
			
			RewardTips.text = data.RewardTip;
		}
	}	
	
	private void SetPosition(int rankValue2)
	{
		if (rankValue2 == 0)
		{
			RankInfoValue1.transform.localPosition = _mode1InfoValue1Pos;
			
			RankInfoValue2.gameObject.SetActive(false);
			RankInfoValue3.gameObject.SetActive(false);
		}
		else if (rankValue2 == 999999)
		{
			RankInfoValue1.transform.localPosition = _mode3InfoValue1Pos;
			RankInfoValue2.transform.localPosition = _mode3InfoValue2Pos;
			
			RankInfoValue2.gameObject.SetActive(true);
			RankInfoValue3.gameObject.SetActive(false);
		}
		else
		{	
			RankInfoValue1.transform.localPosition = _mode2InfoValue1Pos;
			RankInfoValue2.transform.localPosition = _mode2InfoValue2Pos;
			RankInfoValue3.transform.localPosition = _mode2InfoValue3Pos;
			
			RankInfoValue2.gameObject.SetActive(true);
			RankInfoValue3.gameObject.SetActive(true);
		}		
	}
	
	private void ShowReward(ItemType temType, uint ItemTypeID)
	{			
		// Afterwards exactly one of the two cards is active, so a row reused from another entry
		// never shows both.
		if(temType == ItemType.Char)
		{
			CharCard.SetSimpleCharacterCardData(ItemTypeID);
			CharCard.gameObject.SetActive(true);
			ItemCard.gameObject.SetActive(false);
		}
		else
		{
			ItemCard.SetSimpleItemCardData(ItemTypeID);
			ItemCard.gameObject.SetActive(true);
			CharCard.gameObject.SetActive(false);	
		}
	}
}
