/*
 * Lets the player view and rearrange the current troop on the team editing screen next to the
 * character bag. A static edit mode and ActiveCharID, the character being placed, decide what a
 * click on a troop icon or an empty slot does. It can show info, swap or move the active
 * character, or put it into the troop. Each change writes into CurrentTroopInfo.CharList and sends
 * its three slots through SetTroopInfo, after which the mode returns to View and ActiveCharID to
 * 0. The singleton's constructor subscribes to troop refreshes so the bag list is reloaded.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;

public class TeamEditController
{
    /// <summary>
    /// View only shows character info, ChangeTeamNum moves ActiveCharID within the troop, and Join
    /// places ActiveCharID into the troop.
    /// </summary>
    public enum EditType
    {
        View = 0,
        ChangeTeamNum,
        Join
    }
    private static TeamEditController.EditType _currentType;

    private static TeamEditController _instance;
    private static TeamEditController Instance
    {
        get
        {
            if (_instance == null)
                _instance = new TeamEditController();
            return _instance;
        }
    }

    /// <summary>
    /// Character that the next troop click places; reset to 0 when an edit finishes.
    /// </summary>
    public static ulong ActiveCharID { get; set; }

    private static UInt32 _functionTitleLocalizeIndex = 9948;//队伍编辑

    /// <summary>
    /// Runs once, when Instance first creates the object, so RefreshInfo is subscribed a single
    /// time.
    /// </summary>
    public TeamEditController()
    {
        PvEManager.RefreshCurrentTroopInfoCallback += RefreshInfo;
    }

    public static void OpenTeamEditUI(EditType type)
    {

        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = Instance.BagCharOnClick;
        TeamMemberHandle.Instance.CharIconsOnClick = Instance.CharIconsOnClick;
        TeamMemberHandle.Instance.EmptyIconsOnClick = Instance.EmptyIconsOnClick;
        TeamMemberHandle.Instance.TeamTabOnClick = Instance.TeamTabOnClick;
        TeamMemberHandle.Instance.OpenTeamMemberUI(GameNetwork.LocalPlayer.CurrentTroopIndex);
        CommonBagHandle.Instance.OpenCommonBagUI(CommonBagHandle.BagType.CharacterBag,CommonBagHandle.BagFunctionType.Bag);
        TeamMemberHandle.Instance.SetFunctionType(_functionTitleLocalizeIndex);
        TeamMemberHandle.Instance.SetStageLevel(string.Empty);

        // SetType runs after the team panel is opened because it positions that panel's arrow.
        Instance.SetType(type);
    }

    private void SetType(EditType type)
    {
        _currentType = type;
        if (type == EditType.View)
        {
            TeamMemberHandle.Instance.SetArrowVisible(false, 0);
        }
        else
        {
            // The arrow marks the troop slot that ActiveCharID currently holds.
            int index = GameNetwork.LocalPlayer.GetCharacterInTroopIndex(GameNetwork.LocalPlayer.CurrentTroopIndex, ActiveCharID);
            TeamMemberHandle.Instance.SetArrowVisible(true, index);
        }
    }

    private void CharIconsOnClick(IconCardHandle iconCard)
    {
        CommonBagHandle.Instance.IsScrollViewStay = true;
        if (_currentType == EditType.View)
        {
            CharacterInfoHandle.Instance.SetCharacterInformation(GameNetwork.LocalPlayer.GetCharacter(iconCard.CharacterID));      
        }
        else if (_currentType == EditType.ChangeTeamNum)
        {
            // Swap example: troop [A, B, C] with A active (i = 0) and C clicked (j = 2) becomes
            // [C, B, A].
            int j = GameNetwork.LocalPlayer.GetCharacterInTroopIndex(GameNetwork.LocalPlayer.CurrentTroopIndex, iconCard.CharacterID);
            int i = GameNetwork.LocalPlayer.GetCharacterInTroopIndex(GameNetwork.LocalPlayer.CurrentTroopIndex, ActiveCharID);
            UInt64[] temp = GameNetwork.LocalPlayer.CurrentTroopInfo.CharList;
            temp[j] = ActiveCharID;
            temp[i] = iconCard.CharacterID;
            GameNetwork.LocalPlayer.SetTroopInfo(GameNetwork.LocalPlayer.CurrentTroopIndex, temp[0],temp[1], temp[2]);
        }
        else if (_currentType == EditType.Join)
        {
            // The clicked member's slot is taken over by ActiveCharID.
            int j = GameNetwork.LocalPlayer.GetCharacterInTroopIndex(GameNetwork.LocalPlayer.CurrentTroopIndex, iconCard.CharacterID);
            UInt64[] temp = GameNetwork.LocalPlayer.CurrentTroopInfo.CharList;
            temp[j] = ActiveCharID;
            GameNetwork.LocalPlayer.SetTroopInfo(GameNetwork.LocalPlayer.CurrentTroopIndex, temp[0],temp[1], temp[2]);
        }

        // Every branch, including View, ends the edit: the active character is cleared and the
        // arrow hidden.
        ActiveCharID = 0;
        SetType(EditType.View);
    }

    private void EmptyIconsOnClick(int index)
    {
        CommonBagHandle.Instance.IsScrollViewStay = true;
        if (_currentType == EditType.ChangeTeamNum)
        {
            int i = GameNetwork.LocalPlayer.GetCharacterInTroopIndex(GameNetwork.LocalPlayer.CurrentTroopIndex, ActiveCharID);

            // A character found in slot 0 is not moved; instead a localized message box is shown
            // and the edit ends.
            if (i != 0)
            {
                UInt64[] temp = GameNetwork.LocalPlayer.CurrentTroopInfo.CharList;
                // The active character moves to the empty slot and its old slot becomes 0.
                temp[index] = ActiveCharID;
                temp[i] = 0;
                GameNetwork.LocalPlayer.SetTroopInfo(GameNetwork.LocalPlayer.CurrentTroopIndex, temp[0],temp[1], temp[2]);
            }
            else
            { 
                UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1731), null);
                ActiveCharID = 0;
                SetType(EditType.View);
            }
                
        }
        else if (_currentType == EditType.Join)
        {
            UInt64[] temp = GameNetwork.LocalPlayer.CurrentTroopInfo.CharList;
            // Join puts ActiveCharID into the clicked empty slot.
            temp[index] = ActiveCharID;
            GameNetwork.LocalPlayer.SetTroopInfo(GameNetwork.LocalPlayer.CurrentTroopIndex, temp[0],temp[1], temp[2]);
        }
        ActiveCharID = 0;
        SetType(EditType.View);
    }

    private void BagCharOnClick(UInt64 charID)
    {
        // An ID of 0 is ignored; otherwise the character's info is shown and the mode returns to
        // View.
        if (charID == 0)
            return;
        CharacterInfoHandle.Instance.SetCharacterInformation(GameNetwork.LocalPlayer.GetCharacter(charID));

        SetType(EditType.View);
    }

    private void TeamTabOnClick(int i)
    {
        if (PvEManager.IsInit)
        {
            PvEManager.SetCurrentTroop(i);
        }
    }

    //刷新队员
    private void RefreshInfo()
    {
        // Called through PvEManager.RefreshCurrentTroopInfoCallback, which the constructor
        // subscribes.
        CommonBagHandle.Instance.RefreshBagList();
    }
}
