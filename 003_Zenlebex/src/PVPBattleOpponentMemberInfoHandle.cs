/*
 * Shows the opposing team in up to three slots, each a character card with level and enhance level
 * plus an HP bar. OpenPVPBattleMemberUI fills the slots from
 * StageManager.Instance.PVPEnemyPlayers, hides the slots past the end of that array and then shows
 * the panel. From then on Update redraws only the HP bars each frame. The mode stored by that call
 * gates both steps, and Awake registers the singleton that PVPBattleTopInfoHandle uses to open the
 * panel.
 */
using UnityEngine;

public class PVPBattleOpponentMemberInfoHandle : MonoBehaviour
{
    public enum MemberInfoMode
    {
        LocalPlayerMember = 1,
        EnemyPlayerMember = 2,
    }

    /// <summary>
    /// Starts at the enum default 0, which matches neither member, so Update draws nothing until
    /// OpenPVPBattleMemberUI has run.
    /// </summary>
    private MemberInfoMode _memberInfoMode;
    /// <summary>
    /// Slot i shows the enemy at index i of PVPEnemyPlayers; both arrays hold three slots filled in
    /// the inspector.
    /// </summary>
    public CharacterCardHandle[] characterCardHandle = new CharacterCardHandle[3];
    public UIProgressBarHandle[] HPProgressBarHandle = new UIProgressBarHandle[3];
    #region Sigleton
    private static PVPBattleOpponentMemberInfoHandle _instance;
    public static PVPBattleOpponentMemberInfoHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPBattleOpponentMemberInfoHandle)) as PVPBattleOpponentMemberInfoHandle;
            }

            return _instance;
        }
    }
    #endregion

	#region Function

	public void OpenPVPBattleMemberUI(MemberInfoMode memberInfoMode)
    {
        _memberInfoMode = memberInfoMode;
        // Declared outside the loops so the hiding loop carries on from the first index past the
        // enemy array; with two enemies, slots 0 and 1 are filled and slot 2 is hidden.
        var i = 0;

        // Only EnemyPlayerMember is handled; any other mode is stored but fills nothing and leaves
        // the panel as it was.
        switch (_memberInfoMode)
        {
            case MemberInfoMode.EnemyPlayerMember:
                for (i = 0; i < StageManager.Instance.PVPEnemyPlayers.Length; i++)
                {
                    // A null entry is skipped, and the hiding loop below only reaches indexes at
                    // or past the array length.
                    if (StageManager.Instance.PVPEnemyPlayers[i] != null)
                    {
                        characterCardHandle[i].SetCharacterCardConstantData(StageManager.Instance.PVPEnemyPlayers[i].CharInfo.CharactersAttribute);
                        characterCardHandle[i].SetLevelAndEnhance(StageManager.Instance.PVPEnemyPlayers[i].CharInfo.LV, StageManager.Instance.PVPEnemyPlayers[i].CharInfo.EnhanceLevel);
                        characterCardHandle[i].gameObject.SetActive(true);

                        HPProgressBarHandle[i].SetRatio(StageManager.Instance.PVPEnemyPlayers[i].HP, StageManager.Instance.PVPEnemyPlayers[i].MaxHP, StageManager.Instance.PVPEnemyPlayers[i].HP.ToString());
                        HPProgressBarHandle[i].gameObject.SetActive(true);
                    }
                }
                for (; i < 3; i++)
                {
                    characterCardHandle[i].gameObject.SetActive(false);
                    HPProgressBarHandle[i].gameObject.SetActive(false);
                }
                UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleOpponentMemberInfo, true);
                break;
        }
    }
	#endregion

	#region MonoBehavior

	void Awake()
    {
        _instance = this;
    }

    void Start()
    {

    }

    void OnDestroy()
    {

    }

    void Update()
    {
		// Re-reads HP and MaxHP every frame so the bars follow damage during the fight; the cards
		// are not redrawn.
		if (_memberInfoMode == MemberInfoMode.EnemyPlayerMember)
        {
			for (var i= 0; i < StageManager.Instance.PVPEnemyPlayers.Length; i++)
            {
                if (StageManager.Instance.PVPEnemyPlayers[i] != null)
                {
					HPProgressBarHandle[i].SetRatio(StageManager.Instance.PVPEnemyPlayers[i].HP, StageManager.Instance.PVPEnemyPlayers[i].MaxHP, StageManager.Instance.PVPEnemyPlayers[i].HP.ToString());
                }
            }
        }
	}

    void Updating(GameObject dispatcher)
    {
    }
    #endregion
}
