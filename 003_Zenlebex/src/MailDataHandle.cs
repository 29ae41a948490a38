/*
 * Shows one mail entry as a row of a looping scroll list and lets the player claim it by tapping
 * its card. The list hands each row its data through Init, and SetMailData fills in the sender
 * text, the quantity, the time left, and either a character card or an item card, depending on the
 * mail's item type. The row ID and the mail data are cached so that a tap on either card's
 * collider can pass them to MailBoxHandle.Instance.ReceiveOneMailItem. Start wires those taps, and
 * OnDestroy removes them again.
 */
using UnityEngine;
using System;
using Zenlebex.Sqs.Common;

public class MailDataHandle : UILoopScrollItem
{
    public UISprite SenderIcon;
    public UILabel SenderLabel;

    public UILabel ItemTypeLabel;
    public UILabel DataInfoLabel;
    public UILabel RemainingTimeTitleLabel;
    public UILabel RemainingTimeValueLabel;
    public SimpleItemCardHandle ItemCardHandle;
    public SimpleCharacterCardHandle CharCardHandle;

    /// <summary>
    /// Cached by SetMailData so that MailItemOnClick can report which mail was tapped without
    /// looking it up again.
    /// </summary>
    private MailItemData _mailData;

    private ulong _rowID;

    /// <summary>
    /// Called when the scroll list binds data to this row. The row is always activated, but its
    /// contents are only refreshed when the data is a MailItemData. Any other object leaves
    /// whatever the row showed before.
    /// </summary>
    public override void Init(object data)
    {
        gameObject.SetActive(true);
        if (data is MailItemData)
        {
            SetMailData((MailItemData)data);
        }
    }

    /// <summary>
    /// Sender, quantity and time left are filled in for every mail. Only the card area and the name
    /// label differ by type, and exactly one of the two cards is left active.
    /// </summary>
    public void SetMailData(MailItemData data)
    {
        _rowID = data.RowID;
        _mailData = data;
        SetSenderInfo(data.From, data.FromName, (int)data.DescribeID);
        SetItemInfo(data.Quantity);
        SetRemainingTime(data.RemainTime);
        if (data.ItemType == ItemType.Char)
        {

            Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData charData; //該mail角色
            // Character mails look up the character table by TypeID and show its name and
            // character card. The card toggles happen only when the lookup succeeds.
            if (Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData>.Data.TryGetValue(data.TypeID, out charData))
            {
                SetCharName(charData.Name);
                CharCardHandle.SetSimpleCharacterCardData(charData);
                CharCardHandle.gameObject.SetActive(true);
                ItemCardHandle.gameObject.SetActive(false);
            }
        }
        else
        {
            // Any non-character type is treated as an item. Its name comes from the item or
            // equipment tables, and the item card is built from the same TypeID.
            SetItemType(data.TypeID);

            SetItemCard(data.TypeID);
            ItemCardHandle.gameObject.SetActive(true);
            CharCardHandle.gameObject.SetActive(false);
        }
    }

    // Use this for initialization

    void Start()
    {
        // The title label gets its localized text once. The same handler is attached to both
        // cards' colliders, because either card may be the visible one.
        RemainingTimeTitleLabel.text = UIUtil.GetUILocalizeMsg(1122);
        UIEventListener.Get(ItemCardHandle.OnClickCollider).onClick += MailItemOnClick;
        UIEventListener.Get(CharCardHandle.OnClickCollider).onClick += MailItemOnClick;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Detaches the handlers added in Start so that destroyed rows stop receiving click
        // callbacks.
        UIEventListener.Get(ItemCardHandle.OnClickCollider).onClick -= MailItemOnClick;
        UIEventListener.Get(CharCardHandle.OnClickCollider).onClick -= MailItemOnClick;
    }


    private void MailItemOnClick(GameObject gameObject)
    {
        MailBoxHandle.Instance.ReceiveOneMailItem(_rowID, _mailData);
    }

    private void SetSenderInfo(ulong senderMemberID, string senderName, int describeID)
    {
        SetSenderIcon();
        SetSenderName(senderMemberID, senderName, describeID);

    }

    private void SetSenderIcon()
    {
    }

    /// <summary>
    /// A sender ID of zero marks a system mail. Its label is the localized text for the describe
    /// type, and a type that no case lists leaves the label unchanged. A nonzero sender is shown by
    /// name only for InventoryFull or a describe ID of -1. Otherwise, the same per-type texts are
    /// used.
    /// </summary>
    private void SetSenderName(ulong senderMemberID, string senderName, int describeID)
    {
        MailDescibeType senderDesID = (MailDescibeType)describeID;
        if (senderMemberID == 0)
        {
            switch (senderDesID)
            {
                case MailDescibeType.WatchCMReward:
                    SenderLabel.text = UIUtil.GetUILocalizeMsg(1113);
                    break;
                case MailDescibeType.GetFromVIPDailyLogin:
                    SenderLabel.text = UIUtil.GetUILocalizeMsg(1111);
                    break;
                case MailDescibeType.GetFromVIPLvUp:
                    SenderLabel.text = UIUtil.GetUILocalizeMsg(1115);
                    break;
                case MailDescibeType.GetFromWorldBoss:
                    SenderLabel.text = UIUtil.GetUILocalizeMsg(1114);
                    break;
                case MailDescibeType.GetFromPvPMission:
                    SenderLabel.text = UIUtil.GetUILocalizeMsg(1112);
                    break;
                // For this type, the sender ID is cast to uint and used as a character table key,
                // so the label can show that character's name and star count. When the lookup
                // fails, the label is cleared and an error is logged.
                case MailDescibeType.GetFromMaxLvChar:
                    Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData charData;
                    if (senderMemberID != 0 && Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData>.Data.TryGetValue((uint)senderMemberID, out charData))
                        SenderLabel.text = string.Format(UIUtil.GetUILocalizeMsg(1127), charData.Name, charData.Stars.ToString());
                    else
                    {
                        SenderLabel.text = string.Empty;
                        Zenlebex.Framework.Logging.CommonLogger.Error("[MailDataHandle.SetSenderName] can't find char attribute data on ID : " + senderMemberID);
                    }
                    break;
                case MailDescibeType.InventoryFull:
                    SenderLabel.text = UIUtil.GetUILocalizeMsg(1121);
                    break;
                case MailDescibeType.GetFromIC:
                    SenderLabel.text = UIUtil.GetUILocalizeMsg(1134);
                    break;

            }
        }
        else
        {
            if (senderDesID == MailDescibeType.InventoryFull || (int)senderDesID == -1)
            {
                SenderLabel.text = senderName;
            }
            else
            {
                switch (senderDesID)
                {
                    case MailDescibeType.WatchCMReward:
                        SenderLabel.text = UIUtil.GetUILocalizeMsg(1113);
                        break;
                    case MailDescibeType.GetFromVIPDailyLogin:
                        SenderLabel.text = UIUtil.GetUILocalizeMsg(1111);
                        break;
                    case MailDescibeType.GetFromVIPLvUp:
                        SenderLabel.text = UIUtil.GetUILocalizeMsg(1115);
                        break;
                    case MailDescibeType.GetFromWorldBoss:
                        SenderLabel.text = UIUtil.GetUILocalizeMsg(1114);
                        break;
                    case MailDescibeType.GetFromPvPMission:
                        SenderLabel.text = UIUtil.GetUILocalizeMsg(1112);
                        break;
                    case MailDescibeType.GetFromMaxLvChar:
                        Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData charData;
                        if (senderMemberID != 0 && Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.CharactersAttributeData>.Data.TryGetValue((uint)senderMemberID, out charData))
                            SenderLabel.text = string.Format(UIUtil.GetUILocalizeMsg(1127), charData.Name, charData.Stars.ToString());
                        else
                        {
                            SenderLabel.text = string.Empty;
                            Zenlebex.Framework.Logging.CommonLogger.Error("[MailDataHandle.SetSenderName] can't find char attribute data on ID : " + senderMemberID);
                        }
                        break;
                    case MailDescibeType.InventoryFull:
                        SenderLabel.text = UIUtil.GetUILocalizeMsg(1121);
                        break;
                    case MailDescibeType.GetFromIC:
                        SenderLabel.text = UIUtil.GetUILocalizeMsg(1134);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Tries the item table first and falls back to the equipment table. When the ID is in neither
    /// table, the label keeps its previous text.
    /// </summary>
    private void SetItemType(uint typeID)
    {
        Zenlebex.Sqs.Common.AttributeDatas.ItemAttributeData itemData;
        if (Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.ItemAttributeData>.Data.TryGetValue(typeID, out itemData))
        {
            ItemTypeLabel.text = itemData.Name;

        }
        else
        {
            Zenlebex.Sqs.Common.AttributeDatas.EquipAttributeData equipData;
            if (Zenlebex.Framework.BaseData<uint, Zenlebex.Sqs.Common.AttributeDatas.EquipAttributeData>.Data.TryGetValue(typeID, out equipData))
            {
                ItemTypeLabel.text = equipData.Name;
            }
        }
    }

    private void SetCharName(string charName)
    {
        ItemTypeLabel.text = charName;
    }

    private void SetItemInfo(uint quantity)
    {
        DataInfoLabel.text = quantity.ToString();
    }

    /// <summary>
    /// Builds either days followed by hours, or hours followed by minutes. For 2 days 3 hours 10
    /// minutes, the text is "2" plus text 1123, then "3" plus text 1124. For 5 hours 20 minutes,
    /// the day part is skipped and the minutes are held in the local variable, so the result is "5"
    /// plus 1124, then "20" plus 1125.
    /// </summary>
    private void SetRemainingTime(TimeSpan remainingTime)
    {

        string hours = string.Empty;
        RemainingTimeValueLabel.text = string.Empty;
        if (remainingTime.TotalDays >= 1)
        {
            RemainingTimeValueLabel.text = remainingTime.Days + UIUtil.GetUILocalizeMsg(1123);

        }
        else
        {
            hours += remainingTime.Minutes + UIUtil.GetUILocalizeMsg(1125);
        }

        // Holds for any positive span, so the hours part is always added between the days and the
        // held-back minutes. A zero span shows only "0" followed by the minutes text.
        if (remainingTime.TotalHours / 24.0 > 0)
        {
            RemainingTimeValueLabel.text += remainingTime.Hours + UIUtil.GetUILocalizeMsg(1124);
        }

        RemainingTimeValueLabel.text += hours;
    }

    private void SetItemCard(uint typeID)
    {
        ItemCardHandle.SetSimpleItemCardData(typeID);
    }
}
