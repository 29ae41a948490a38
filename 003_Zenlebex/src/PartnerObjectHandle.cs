/*
 * One entry in a partner list, built from a FriendInfoData. It shows the friend's name and
 * character, plus either a button to pick or drop the friend as partner or the time left before
 * the friend can assist again. Each entry listens to PartnerListHandle.OnPartnerChangedCallback,
 * so every live entry's button switches between invite and leave whenever the chosen partner
 * changes. Clicks go back to PartnerListHandle.SetPartner, which holds the current partner.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class PartnerObjectHandle : UILoopScrollItem
{
    public SimpleIconCardHandle IconHandle;
    public UILabel PlayerName;
    public UILabel CharLevel;
    public UILabel CharName;
    public UISprite ChoiceButton;
    public UILabel ChoiceTitle;
    public UILabel RemainTime;
    public string InviteParnterSpriteName;
    public string LeaveParnterSpriteName;

    FriendInfoData _friendData;
    bool _isInitLabel;
    /// <summary>
    /// Localized button titles, loaded when the leave title is still empty.
    /// </summary>
    string _leavePartnerTitle;
    string _invitePartnerTitle;

    public override void Init(object data)
    {
        GameObject.SetActive(true);

        if (data is FriendInfoData)
        {
            SetPartnerData((FriendInfoData)data);
        }
    }

    void Awake()
    {

    }

    void Start()
    {
        PartnerListHandle.OnPartnerChangedCallback += OnPartnerChanged;
        UIEventListener.Get(ChoiceButton.gameObject).onClick += ChoiceButtonOnClick;
    }

    void Update()
    {
        
    }

    void OnDestroy()
    {
        PartnerListHandle.OnPartnerChangedCallback -= OnPartnerChanged;
        UIEventListener.Get(ChoiceButton.gameObject).onClick -= ChoiceButtonOnClick;
    }

    void InitValue()
    {
        _leavePartnerTitle = UIUtil.GetUILocalizeMsg(1636);
        _invitePartnerTitle = UIUtil.GetUILocalizeMsg(1637);
    }

    void SetPartnerData(FriendInfoData data)
    {
        if (string.IsNullOrEmpty(_leavePartnerTitle))
        {
            InitValue();
        }

        _friendData = data;
        PlayerName.text = data.Nickname;
        // Time since the friend last assisted. The choice button appears only once this exceeds
        // DefaultCDTime, and its look is set by comparing the friend with the current partner.
        TimeSpan elapseTime = FriendManager.CurrentTime - data.LastAssistTime;
        if (elapseTime.TotalHours > PartnerListHandle.Instance.DefaultCDTime.TotalHours)
        {
            OnPartnerChanged(PartnerListHandle.Instance.PartnerData);
            ChoiceButton.gameObject.SetActive(true);
            RemainTime.gameObject.SetActive(false);
        }
        else
        {
            ChoiceButton.gameObject.SetActive(false);
            RemainTime.gameObject.SetActive(true);
            // Shows the cooldown still left. For example, a 24 h cooldown with 20 h 30 min elapsed
            // leaves 3 h 30 min, shown as 3 with message 1124 followed by 30 with message 1125.
            SetTime(PartnerListHandle.Instance.DefaultCDTime - elapseTime);
        }

        SetIcon(data.CharData);
    }

    void SetIcon(CharInfoData? infoData)
    {
        CharactersAttributeData data;

        // infoData must have a value, since Nullable.Value throws InvalidOperationException
        // otherwise. The level is found from the character's star count and experience.
        if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(infoData.Value.CharTypeID, out data))
        {
            CharLevel.text = "LV" + CharacterLevelAttributeData.FindLevel((int)data.Stars, infoData.Value.Exp);
            CharName.text = data.Name;
            IconHandle.SetCharData(data);
        }
        else 
        {
            Zenlebex.Framework.Logging.CommonLogger.Debug("[FriendObjectHandle.SetIcon] Can't find Attribute Data " + infoData.Value.CharTypeID);
        }
    }

	/// <summary>
	/// Starts with message 1640. A span of a day or more shows days and hours without minutes; a
	/// shorter one shows hours, then minutes. Each part is followed by a space.
	/// </summary>
	void SetTime(TimeSpan time)
    {
        string minute = string.Empty;

        RemainTime.text = UIUtil.GetUILocalizeMsg(1640) + " ";
        if (time.Days >= 1)
        {
            RemainTime.text += time.Days + UIUtil.GetUILocalizeMsg(1123) + " ";
        }
        else
        {
            minute += time.Minutes + UIUtil.GetUILocalizeMsg(1125) + " ";
        }

        if (time.TotalHours > 0)
        {
            RemainTime.text += time.Hours + UIUtil.GetUILocalizeMsg(1124) + " ";
        }
        RemainTime.text += minute;
    }

    void ChoiceButtonOnClick(GameObject go)
    {
        // The current sprite tells which action applies: leave clears the partner with EmptyData,
        // and invite selects this friend.
        if(ChoiceButton.spriteName == LeaveParnterSpriteName)
        {
            PartnerListHandle.Instance.SetPartner(PartnerListHandle.Instance.EmptyData);
        }
        else
        {
            PartnerListHandle.Instance.SetPartner(_friendData);
        }
    }

    void OnPartnerChanged(FriendInfoData data)
    {
        // A matching FriendID marks this entry as the current partner; every other entry shows
        // invite.
        if (_friendData.FriendID == data.FriendID)
        {
            ChoiceButton.spriteName = LeaveParnterSpriteName;
            ChoiceTitle.text = _leavePartnerTitle;
        }
        else
        {
            ChoiceButton.spriteName = InviteParnterSpriteName;
            ChoiceTitle.text = _invitePartnerTitle;
        }
    }
}
