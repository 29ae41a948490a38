using UnityEngine;

/// <summary>
/// Team edit screen, with the team info and the bag beside it: pick a member slot and a bag
/// character, in either order, to put that character into the slot of the current troop.
/// </summary>
public class TeamEditHandle : MonoBehaviour
{
    /// <summary>
    /// What the player picked first and is waiting to be matched.
    /// </summary>
    public enum ActiveTeamType
    {
        None,
        TeamMember,
        BagCharacter,
    }

    private ActiveTeamType _activeType = ActiveTeamType.None;
    private ulong _activeValue;

    private static TeamEditHandle _instance;
    public static TeamEditHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // First access creates the panel hidden; opening shows it.
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_TeamEdit);
                _instance = panel.GetComponent<TeamEditHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    public void OpenPVETeamEditUI()
    {
        OpenTeamEditUI(TeamInfoHandle.StageFunctionTitle.PVETeamEdit);
    }

    public void OpenPVPTeamEditUI()
    {
        OpenTeamEditUI(TeamInfoHandle.StageFunctionTitle.PVPTeamEdit);
    }

    /// <summary>
    /// For TeamMember the value is the slot index, for BagCharacter the character ID.
    /// </summary>
    public void SetActiveCharacterData(ActiveTeamType type, ulong value)
    {
        _activeType = type;
        _activeValue = value;
        TeamInfoHandle.Instance.SetArrowTweenStatus(type == ActiveTeamType.BagCharacter);
    }

    /// <summary>
    /// Called by the team info with the clicked member card or empty slot.
    /// </summary>
    public void MemberButtonBeenClicked(GameObject gameObject)
    {
        int slot = -1;
        for (int i = 0; i < TeamInfoHandle.Instance.PlaceCharacterSpriteGameObject.Length; i++)
        {
            if (gameObject == TeamInfoHandle.Instance.PlaceCharacterSpriteGameObject[i]
                || gameObject == TeamInfoHandle.Instance.TeamMemberCardHandle[i].OnClickCollider)
            {
                slot = i;
            }
        }
        if (slot == -1)
        {
            return;
        }

        if (_activeType == ActiveTeamType.BagCharacter)
        {
            PlaceCharacter(slot, _activeValue);
        }
        else
        {
            SetActiveCharacterData(ActiveTeamType.TeamMember, (ulong)slot);
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Each opening of the screen shows the current troop and the character bag; a bag character
    /// opens its info. The PVE/PVP openers set their own mode after this.
    /// </summary>
    void OnEnable()
    {
        TeamEditController.OpenTeamEditUI(TeamEditController.EditType.View);
    }

    private void OpenTeamEditUI(TeamInfoHandle.StageFunctionTitle title)
    {
        TeamInfoHandle.Instance.SetStageFunction(title);
        CommonBagHandle.Instance.BagCharacterCardOnClickCallBack = BagCharacterOnClick;
        CommonBagHandle.Instance.OpenCommonBagUI(CommonBagHandle.BagType.CharacterBag, CommonBagHandle.BagFunctionType.Bag);
        SetActiveCharacterData(ActiveTeamType.None, 0);
    }

    private void BagCharacterOnClick(ulong charID)
    {
        if (charID == 0)
        {
            return;
        }
        if (_activeType == ActiveTeamType.TeamMember)
        {
            PlaceCharacter((int)_activeValue, charID);
        }
        else
        {
            SetActiveCharacterData(ActiveTeamType.BagCharacter, charID);
        }
    }

    /// <summary>
    /// A character already in the troop swaps places with the slot's member.
    /// </summary>
    private void PlaceCharacter(int slot, ulong charID)
    {
        ulong[] charList = (ulong[])GameNetwork.LocalPlayer.CurrentTroopInfo.CharList.Clone();
        int oldSlot = System.Array.IndexOf(charList, charID);
        if (oldSlot != -1)
        {
            charList[oldSlot] = charList[slot];
        }
        charList[slot] = charID;
        CommonBagHandle.Instance.IsScrollViewStay = true;
        GameNetwork.LocalPlayer.SetTroopInfo(GameNetwork.LocalPlayer.CurrentTroopIndex, charList[0], charList[1], charList[2]);
        SetActiveCharacterData(ActiveTeamType.None, 0);
    }
}
