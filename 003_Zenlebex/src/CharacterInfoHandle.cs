/*
 * Holds the character the info screen acts on and sends each of the five buttons to another screen
 * with that character. SetCharacterInformation stores the character, opens the info UI and has
 * Simple3DCharacterInfoHandle draw its final data. The button handlers read MainChar, so it must
 * be set before any of them fire. The shared instance comes from Awake, or from the lobby
 * character-info panel when it is read before Awake has run.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Character info screen: the 3D info of one character with the ways on from it - enhance, evolve,
/// equip, compose, and placing it in the team.
/// </summary>
public class CharacterInfoHandle : MonoBehaviour
{
    public GameObject EnhanceButton;
    public GameObject EvolutionButton;
    public GameObject EquipButton;
    public GameObject TeamButton;
    public GameObject ComposeButton;

    /// <summary>
    /// The character the screen and its buttons act on.
    /// </summary>
    public PlayerCharacter MainChar { get; set; }

    /// <summary>
    /// Set by Awake. Until then the getter fetches the component from the panel the UI manager
    /// returns.
    /// </summary>
    private static CharacterInfoHandle _instance;
    public static CharacterInfoHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_CharacterInfo).GetComponent<CharacterInfoHandle>();
            }
            return _instance;
        }
    }

    public void SetCharacterInformation(PlayerCharacter character)
    {
        // A null character leaves MainChar and the open screens unchanged.
        if (character == null)
        {
            return;
        }
        MainChar = character;
        UIManager.Instance.OpenUI(UIManager.SystemUIType.CharacterInfo, true);
        // The data type is set before DisplayCharInfo, so the display call that follows already
        // uses it.
        Simple3DCharacterInfoHandle.Instance.SetDataType(Simple3DCharacterInfoHandle.DataType.FinalData);
        Simple3DCharacterInfoHandle.Instance.DisplayCharInfo(character);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // Handlers are added in Start and removed in OnDestroy, so each button has one
        // subscription for the component's life.
        UIEventListener.Get(EnhanceButton).onClick += EnhanceButtonOnClick;
        UIEventListener.Get(EvolutionButton).onClick += EvolutionButtonOnClick;
        UIEventListener.Get(EquipButton).onClick += EquipButtonOnClick;
        UIEventListener.Get(TeamButton).onClick += TeamButtonOnClick;
        UIEventListener.Get(ComposeButton).onClick += ComposeButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(EnhanceButton).onClick -= EnhanceButtonOnClick;
        UIEventListener.Get(EvolutionButton).onClick -= EvolutionButtonOnClick;
        UIEventListener.Get(EquipButton).onClick -= EquipButtonOnClick;
        UIEventListener.Get(TeamButton).onClick -= TeamButtonOnClick;
        UIEventListener.Get(ComposeButton).onClick -= ComposeButtonOnClick;
    }

    /// <summary>
    /// Each handler opens its screen first and then passes MainChar to that screen's handle.
    /// MainChar is null until SetCharacterInformation has run.
    /// </summary>
    private void EnhanceButtonOnClick(GameObject go)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.CharacterEnhance, true);
        CharacterEnhanceHandle.Instance.OpenCharacterEnhanceUI(MainChar);
    }

    private void EvolutionButtonOnClick(GameObject go)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.CharacterEvolution, true);
        CharacterEvolutionHandle.Instance.OpenCharacterEvolutionUI(MainChar);
    }

    private void EquipButtonOnClick(GameObject go)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.CharacterEquip, true);
        EquipHandle.Instance.OpenEquip(MainChar);
    }

    private void ComposeButtonOnClick(GameObject go)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.Compose, true);
        ComposeHandle.Instance.SetMainCharData(MainChar);
    }

    /// <summary>
    /// A member of the current troop changes its slot; any other character joins in place of the
    /// member picked next.
    /// </summary>
    private void TeamButtonOnClick(GameObject go)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
        // ActiveCharID is set before OpenTeamEditUI so the team edit screen has the character when
        // it opens in the chosen mode.
        TeamEditController.ActiveCharID = MainChar.CharacterID;
        // Troop membership picks the mode. A character already in the troop opens ChangeTeamNum,
        // and any other character opens Join.
        if (GameNetwork.LocalPlayer.CheckCharacterInTroop(MainChar.CharacterID))
        {
            TeamEditController.OpenTeamEditUI(TeamEditController.EditType.ChangeTeamNum);
        }
        else
        {
            TeamEditController.OpenTeamEditUI(TeamEditController.EditType.Join);
        }
    }
}
