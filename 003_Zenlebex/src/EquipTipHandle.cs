/*
 * Fills a shared tip panel for one equipment type worn by a character, places it on that type's
 * icon, and lets the player take the item off. The panel is reached through Instance, which on
 * first use fetches it from UIManager and hides it. SetData finds the worn item's ID, writes the
 * type's stats from the static attribute table, shows the panel and moves it onto the icon. The
 * found ID stays in _equipID, so the unequip button can pass it to ItemManager.UnArm and then
 * close the panel through the close button's handler.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Tip of a worn equipment, shown beside its icon on the character info: name, comment and stats,
/// with a button that takes the equipment off.
/// </summary>
public class EquipTipHandle : MonoBehaviour
{
    public UILabel NameLabel;
    public UILabel CommentLabel;
    public UILabel HPValueLabel;
    public UILabel ATKValueLabel;
    public UILabel DEFValueLabel;
    public GameObject UnArmButton;
    public GameObject CloseButton;

    private ulong _equipID;

    private static EquipTipHandle _instance;
    public static EquipTipHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // First access creates the panel hidden; opening shows it.
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_EquipTips);
                _instance = panel.GetComponent<EquipTipHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Shows the tip of the character's worn equipment of that type at the icon.
    /// </summary>
    public void SetData(ulong charID, uint equipTypeID, UISprite icon)
    {
        PlayerCharacter character = GameNetwork.LocalPlayer.GetCharacter(charID);
        _equipID = 0;
        // Every worn slot is checked with no early exit, so if several worn items share the type,
        // the last one's ID is kept. Slots whose lookup returns null are skipped, and a _equipID
        // still 0 afterwards hides the unequip button.
        for (int i = 0; i < character.EquipIDs.Length; i++)
        {
            EquipItem equip = ItemSystemManager.GetEquipItem(character.EquipIDs[i]);
            if (equip != null && equip.EquipTypeID == equipTypeID)
            {
                _equipID = equip.EquipID;
            }
        }

        // Name and stats come from the type's static data rather than the item, so they are filled
        // in even when no worn item matched; the indexer expects the type ID to be present in the
        // table.
        EquipAttributeData data = BaseData<uint, EquipAttributeData>.Data[equipTypeID];
        NameLabel.text = data.Name;
        CommentLabel.text = data.Comment;
        HPValueLabel.text = data.HP.ToString();
        ATKValueLabel.text = data.ATK.ToString();
        DEFValueLabel.text = data.DEF.ToString();
        UnArmButton.SetActive(_equipID != 0);

        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_EquipTips, true);
        transform.position = icon.transform.position;
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(UnArmButton).onClick += UnArmButtonOnClick;
        UIEventListener.Get(CloseButton).onClick += CloseButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(UnArmButton).onClick -= UnArmButtonOnClick;
        UIEventListener.Get(CloseButton).onClick -= CloseButtonOnClick;
    }

    private void UnArmButtonOnClick(GameObject go)
    {
        ItemManager.UnArm(_equipID);
        CloseButtonOnClick(go);
    }

    private void CloseButtonOnClick(GameObject go)
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_EquipTips, false);
    }
}
