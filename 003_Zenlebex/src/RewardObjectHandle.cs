/*
 * Fills one mission row in a looping scroll list and lets the player claim its reward. SetData
 * stores the mission ID and sets the claim button's sprite, the complete and incomplete labels, a
 * mask, the title, the comment, the progress text and the reward icon. The claim button's sprite
 * name also serves as its state: a click sends a reward request through MissionSystem only while
 * the receivable sprite is shown. The request's result is only logged.
 */
using UnityEngine;

using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;

public class RewardObjectHandle : UILoopScrollItem 
{
	public UILabel Complete;
	public UILabel Incomplete;
	public UILabel RewardTitle;
	public UILabel ProgressCount;
	public UILabel RewardComment;
	
	public SimpleIconCardHandle RewardIcon;
	
	public UISprite GetReward;
	public UILabel GetRewardTitle;
	
	public GameObject Mask;
	
	public UILabel RewardGottenTitle;

	public string ReceivableSpriteName;
	public string UnreceivableSpriteName;
	
	private uint _missionID;
	
	public override void Init(object data)
	{
		// The row is activated even when data is not a BaseMission, and in that case its contents
		// stay as they were.
		GameObject.SetActive(true);

		if (data is BaseMission)
		{
			SetData( data as BaseMission );
		}
	}
	
	private void Start()
	{
		// Registered in Start and removed in OnDestroy, so the handler is attached once per object
		// however often Init runs.
		UIEventListener.Get(GetReward.gameObject).onClick += GetRewardOnClick;
	}
	
	private void Update()
	{
	}
	
	private void OnDestroy()
	{
		UIEventListener.Get(GetReward.gameObject).onClick -= GetRewardOnClick;
	}
	
	private void GetRewardOnClick(GameObject go)
	{
		// Because this compares sprite names rather than a flag, the two sprite names set in the
		// inspector must differ. Otherwise unclaimable rows would also send requests.
		if ( GetReward.spriteName == ReceivableSpriteName )
		{
			MissionSystem.GetReward((int)_missionID, GetRewardCallback);
		}
	}

	private void SetData(BaseMission data)
	{
		_missionID = data.MissionID;
		
		// A row is claimable only when it is satisfied and not finished. A satisfied, finished
		// mission shows the unreceivable sprite with the mask on.
		if ( !data.IsSatisfied || data.IsFinish )
		{
			GetReward.spriteName = UnreceivableSpriteName;
		}
		else
		{
			GetReward.spriteName = ReceivableSpriteName;
		}

		Complete.gameObject.SetActive( data.IsSatisfied );
		Incomplete.gameObject.SetActive( !data.IsSatisfied );
		
		Mask.SetActive( data.IsFinish );
		
		RewardTitle.text = data.Title;
		RewardComment.text = data.Comment;
		
		SetProgressCount( data.CurrentCount, data.NeedCount );
		
		SetRewardIcon( data.Reward );
	}
	
	private void SetProgressCount(uint currentCount, uint needCount)
	{
		ProgressCount.text = string.Format("({0}/{1})", currentCount, needCount);
		// Example: 3 of 5 shows "(3/5)" in red, while 5 of 5, or any count above the need, shows
		// green.
		LabelColorController.SetLabelColor(ProgressCount, currentCount < needCount ? LabelColorController.LabelColor.Red : LabelColorController.LabelColor.Green);
	}

    /// <summary>
    /// 獲取獎勵回調
    /// </summary>
	private void GetRewardCallback(bool isSuccess)
	{
		// Nothing on the row changes here. The sprite and mask reflect a claim only when SetData
		// runs again with updated mission data.
		if (isSuccess)
		{
			CommonLogger.Debug("[RewardObjectHandle.GetRewardCallback] get reward success!!");
		}
		else
		{
			CommonLogger.Debug("[RewardObjectHandle.GetRewardCallback] get reward fail!!");
		}
	}
	
	private void SetRewardIcon(MissionAttributeData.MissionRewardData data)	
	{
		// Each reward type looks up its own attribute table by RewardValue. A missing entry is
		// logged and leaves the icon unchanged, and any type not listed is ignored.
		switch (data.Type)
		{
			case MissionAttributeData.MissionRewardData.RewardType.Item:
				ItemAttributeData itemData;
				if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(data.RewardValue, out itemData))
				
				{
					RewardIcon.SetItemData( itemData );
				}
				else
				{
					CommonLogger.Debug("[RewardObjectHandle.SetReward] can't find item attribute data : " + data.RewardValue);
				}
			break;
		case MissionAttributeData.MissionRewardData.RewardType.Character:
				CharactersAttributeData charactersData;
				if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(data.RewardValue, out charactersData))
				{
					RewardIcon.SetCharData(charactersData);
				}
				else
				{
						CommonLogger.Debug("[RewardObjectHandle.SetReward] can't find characters attribute data : " + data.RewardValue);
				}
			break;
		case MissionAttributeData.MissionRewardData.RewardType.Equipment:
				EquipAttributeData equipData;
				if (BaseData<uint, EquipAttributeData>.Data.TryGetValue(data.RewardValue, out equipData))
				{
					RewardIcon.SetEquipData(equipData);
				}
				else
				{
						CommonLogger.Debug("[RewardObjectHandle.SetReward] can't find equip attribute data : " + data.RewardValue);
				}
			break;
		}
	}
}
