/*
 * Shows the local player's team in up to three slots, each a character card with level and enhance
 * level and an HP bar. OpenPVPBattleMemberUI fills the slots from
 * StageManager.Instance.PVPLocalPlayers, hides slots past the end of that array and shows the
 * panel; Update then keeps the HP bars current each frame. It mirrors
 * PVPBattleOpponentMemberInfoHandle for the other side and is opened the same way from
 * PVPBattleTopInfoHandle.
 */
using UnityEngine;

public class PVPBattleSelfMemberInfoHandle : MonoBehaviour
{
    public enum MemberInfoMode
    {
        LocalPlayerMember = 1,
        EnemyPlayerMember = 2,
    }

    /// <summary>
    /// Enum default 0 matches no member, so Update stays idle until OpenPVPBattleMemberUI runs.
    /// </summary>
    private MemberInfoMode _memberInfoMode;
    public CharacterCardHandle[] characterCardHandle = new CharacterCardHandle[3];
    public UIProgressBarHandle[] HPProgressBarHandle = new UIProgressBarHandle[3];
    #region Sigleton
    private static PVPBattleSelfMemberInfoHandle _instance;
    public static PVPBattleSelfMemberInfoHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPBattleSelfMemberInfoHandle)) as PVPBattleSelfMemberInfoHandle;
            }

            return _instance;
        }
    }
    #endregion

	#region Function

	public void OpenPVPBattleMemberUI(MemberInfoMode memberInfoMode)
    {
        _memberInfoMode = memberInfoMode;
        // Kept outside the loops so hiding continues from the array length; with one character,
        // slot 0 is filled and slots 1 and 2 are hidden.
        var i = 0;

        switch (_memberInfoMode)
        {
            // Only LocalPlayerMember fills and shows anything; other modes are stored and do
            // nothing else.
            case MemberInfoMode.LocalPlayerMember:
                for (i = 0; i < StageManager.Instance.PVPLocalPlayers.Length; i++)
                {
                    if (StageManager.Instance.PVPLocalPlayers[i] != null)
                    {
                        characterCardHandle[i].SetCharacterCardConstantData(StageManager.Instance.PVPLocalPlayers[i].CharInfo.CharactersAttribute);
                        characterCardHandle[i].SetLevelAndEnhance(StageManager.Instance.PVPLocalPlayers[i].CharInfo.LV, StageManager.Instance.PVPLocalPlayers[i].CharInfo.EnhanceLevel);
                        characterCardHandle[i].gameObject.SetActive(true);


                        // The first fill reads HP and MaxHP from CharInfo, while Update reads them
                        // from the player entry itself.
                        HPProgressBarHandle[i].SetRatio(StageManager.Instance.PVPLocalPlayers[i].CharInfo.HP, StageManager.Instance.PVPLocalPlayers[i].CharInfo.MaxHP, StageManager.Instance.PVPLocalPlayers[i].CharInfo.HP.ToString());
                        HPProgressBarHandle[i].gameObject.SetActive(true);
                    }
                }
                for (; i < 3; i++)
                {
                    characterCardHandle[i].gameObject.SetActive(false);
                    HPProgressBarHandle[i].gameObject.SetActive(false);
                }
                UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleSelfMemberInfo, true);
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
        // Per-frame refresh of the HP bars only; null entries are skipped.
        if (_memberInfoMode == MemberInfoMode.LocalPlayerMember)
        {
            for (var i = 0; i < StageManager.Instance.PVPLocalPlayers.Length; i++)
            {
                if (StageManager.Instance.PVPLocalPlayers[i] != null)
                {
                    HPProgressBarHandle[i].SetRatio(StageManager.Instance.PVPLocalPlayers[i].HP, StageManager.Instance.PVPLocalPlayers[i].MaxHP, StageManager.Instance.PVPLocalPlayers[i].HP.ToString());
                }
            }
        }
	}

    void Updating(GameObject dispatcher)
    {
    }
    #endregion
}
