/*
 * Fills one scrolling mission entry from a BaseMission: status text, countdown, title, progress
 * and reward icon. It also lets the player claim the reward by clicking. The claim button's sprite
 * name serves as its state: SetData sets it and GetRewardOnClick checks it. A claim asks
 * MissionSystem for the reward, then reloads equipment, materials and characters from the server
 * one after another.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;
using System;

public class MissionObjectHandle : UILoopScrollItem {

    public UILabel MisssionStatus;
    public UILabel DeadLine;
    public UILabel MissionTitle;
    public UILabel Comment;
    public UILabel ProgressCount;
    public SimpleIconCardHandle RewardIcon;
    public UISprite GetReward;
    public UILabel GetRewardTitle;
    public UILabel RewardMoneyCount;
    public string ReceivableSpriteName;
    public string UnreceivableSpriteName;
    public GameObject Mask;
    int _lastTime;
    uint _missionID;

    /// <summary>
    /// Localized status texts, loaded the first time SetData runs while _statusCompleted is still
    /// empty.
    /// </summary>
    string _statusFinish = string.Empty;
    string _statusUncompleted = string.Empty;
    string _statusCompleted = string.Empty;

    public override void Init(object data)
    {
        // Activated even when data is not a BaseMission; in that case the entry keeps its previous
        // contents.
        GameObject.SetActive(true);

        if (data is BaseMission)
        {
            SetData(data as BaseMission);
        }
    }

	void Awake () 
    {
        
	}

    void Start()
    {
        UIEventListener.Get(GetReward.gameObject).onClick += GetRewardOnClick;
    }
	
	void Update () 
    {
        
	}

    void OnDestroy()
    {
        UIEventListener.Get(GetReward.gameObject).onClick -= GetRewardOnClick;
    }

    void InitValue()
    {
        _statusFinish = UIUtil.GetUILocalizeMsg(2409);
        _statusUncompleted = UIUtil.GetUILocalizeMsg(2406);
        _statusCompleted = UIUtil.GetUILocalizeMsg(2407);
    }

    void SetData(BaseMission data)
    {
        _missionID = data.MissionID;

        if (string.IsNullOrEmpty(_statusCompleted))
        {
            InitValue();
        }

        // Satisfied missions get the receivable sprite. IsFinish below overrides both status and
        // sprite, so a click on a finished mission does nothing.
        if (data.IsSatisfied)
        {
            MisssionStatus.text = _statusCompleted;
            GetReward.spriteName = ReceivableSpriteName;
        }
        else
        {
            MisssionStatus.text = _statusUncompleted;
            GetReward.spriteName = UnreceivableSpriteName;
        }

        // TimeFormat also shows or hides the DeadLine label, so the finished case must hide it
        // after this call, not before.
        DeadLine.text = TimeFormat(data.RemainTime);

        if (data.IsFinish)
        {
            MisssionStatus.text = _statusFinish;
            GetReward.spriteName = UnreceivableSpriteName;
            DeadLine.gameObject.SetActive(false);
        }
        Mask.SetActive(data.IsFinish);

        MissionTitle.text = data.Title;
        Comment.text = data.Comment;
        SetProgressCount(data.CurrentCount, data.NeedCount);
        SetReward(data.Reward);
    }

    void GetRewardOnClick(GameObject go)
    {
        // Acts only when SetData left the receivable sprite.
        if (GetReward.spriteName == ReceivableSpriteName)
        {
            MissionHandle.Instance.IsLoopSvStay = true;     // avoid scrollview flash because of refresh
            // The refresh chain runs whatever isSuccess reports; each request starts in the
            // previous one's completion callback.
            MissionSystem.GetReward((int)_missionID, delegate(bool isSuccess) { ItemManager.GetEquipsFromServer(delegate() { ItemManager.GetMaterialFromServer(delegate() { CharacterManager.GetLocalPlayerCharactersFromServer(null); }); }); });
            
        }
    }

    /// <summary>
    /// Splits seconds into minutes and seconds: 125 gives "002:05" and 3725 gives "062:05". Zero or
    /// negative time yields "000:00" with the label hidden.
    /// </summary>
    string TimeFormat(int t)
    {
        int second = 0;
        int minute = 0;
        string timeFormat;

        if (t > 0)
        {
            second = t % 60;
            minute = t / 60;
            DeadLine.gameObject.SetActive(true);
        }
        else
        {
            DeadLine.gameObject.SetActive(false);
        }
        
        timeFormat = string.Format("{0:000}:{1:00}", minute, second);

        return timeFormat;
    }

    void SetProgressCount(uint currentCount, uint needCount)
    {
        ProgressCount.text = string.Format("({0}/{1})", currentCount, needCount);
        // Pink while the count is below the target, green once it reaches or passes it.
        LabelColorController.SetLabelColor(ProgressCount, currentCount < needCount ?
            LabelColorController.LabelColor.Pink : LabelColorController.LabelColor.Green);
    }

    void SetReward(MissionAttributeData.MissionRewardData data)
    {
        // Reward types other than the three listed leave the icon as it was; the count label is
        // written in every case.
        switch (data.Type)
        {
            case MissionAttributeData.MissionRewardData.RewardType.Item:
                ItemAttributeData item = null;
                if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(data.RewardValue, out item))
                {
                    RewardIcon.SetItemData(item);
                }
                else
                {
                    CommonLogger.Debug("[MissionObjectHandle.SetReward] can't find attribute data : " + data.RewardValue);
                }
                break;
            case MissionAttributeData.MissionRewardData.RewardType.Character:
                CharactersAttributeData chrData = null;
                if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(data.RewardValue, out chrData))
                {
                    RewardIcon.SetCharData(chrData);
                }
                else
                {
                    CommonLogger.Debug("[MissionObjectHandle.SetReward] can't find attribute data : " + data.RewardValue);
                }
                break;
            case MissionAttributeData.MissionRewardData.RewardType.Equipment:
                EquipAttributeData equip = null;
                if (BaseData<uint, EquipAttributeData>.Data.TryGetValue(data.RewardValue, out equip))
                {
                    RewardIcon.SetEquipData(equip);
                }
                else
                {
                    CommonLogger.Debug("[MissionObjectHandle.SetReward] can't find attribute data : " + data.RewardValue);
                }
                break;
            default:
                break;
        }
        RewardMoneyCount.text = data.RewardCount.ToString();
    }
}
