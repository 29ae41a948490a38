/*
 * Shows one reward of a PvE stage in a scrolling list. SetData looks up the loot's attribute data
 * by loot type, draws its icon and keeps its name and comment. Clicking the icon opens the shared
 * tip panel with that name and comment, placed over the clicked icon. The icon handle reports the
 * click through ColliderOnClickDelegate, which is assigned in Start.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class PveRewardObjectHandle : UILoopScrollItem
{
    public SimpleIconCardHandle RewardIcon;

    string _rewardName;
    string _rewardComment;

	public override void Init(object data)
    {
        // Activated before the type check, so data of any other type leaves an active entry with
        // its earlier contents.
        GameObject.SetActive(true);

        if (data is LootAttributeData)
        {
            SetData((LootAttributeData)data);
        }
    }

    void Awake()
    {
        
    }

    void Start()
    {
        // Assigned rather than added, so this replaces any earlier delegate on the icon handle.
        RewardIcon.ColliderOnClickDelegate = RewardOnClick;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// When no data is found, the name and comment keep the values of the previous reward shown by
    /// this pooled entry; for an unhandled type they are cleared.
    /// </summary>
    void SetData(LootAttributeData data)
    {
        // Weapons, armor, rings and necklaces share the equipment table; items and materials share
        // the item table.
        switch (data.LootType)
        {
            case ItemType.Char:
                CharactersAttributeData characterData = null;
                if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(data.ItemTypeID, out characterData))
                {
                    RewardIcon.SetCharData(characterData);
                    _rewardName = characterData.Name;
                    _rewardComment = characterData.Comment;
                }
                else
                {
                    CommonLogger.Warn("[SimpleIconCardHandle.SetData] can't find CharactersAttributeData " + data.ItemTypeID);
                }
                break;
            case ItemType.Weapons:
            case ItemType.Armor:
            case ItemType.Rings:
            case ItemType.Necklace:
                EquipAttributeData equipData = null;
                if (BaseData<uint, EquipAttributeData>.Data.TryGetValue(data.ItemTypeID, out equipData))
                {
                    RewardIcon.SetEquipData(equipData);
                    _rewardName = equipData.Name;
                    _rewardComment = equipData.Comment;
                }
                else
                {
                    CommonLogger.Warn("[SimpleIconCardHandle.SetData] can't find EquipAttributeData " + data.ItemTypeID);
                }
                break;
            case ItemType.Item:
            case ItemType.Materials:
                ItemAttributeData itemData = null;
                if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(data.ItemTypeID, out itemData))
                {
                    RewardIcon.SetItemData(itemData);
                    _rewardName = itemData.Name;
                    _rewardComment = itemData.Comment;
                }
                else
                {
                    CommonLogger.Warn("[SimpleIconCardHandle.SetData] can't find ItemAttributeData " + data.ItemTypeID);
                }

                break;
            // Buff items and eggs have no icon path here and are logged like unknown types.
            case ItemType.BuffItem:
            case ItemType.Egg:
            default:
                _rewardName = string.Empty;
                _rewardComment = string.Empty;
                CommonLogger.Warn("[SimpleIconCardHandle.SetData] undefined itemType");
                break;
        }
    }

    void RewardOnClick(GameObject go)
    {
        // The tip text is filled before the panel is fetched and moved.
        CommonTipsHandle.Instance.InitTip(_rewardName, _rewardComment);
        GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_Tips);
        // The panel is moved to the icon's world position, then raised in local space by half the
        // tip sprite's height, e.g. 40 units for a sprite 80 high.
        panel.transform.position = go.transform.position;
        panel.transform.localPosition += new Vector3(0, CommonTipsHandle.Instance.TipSprite.height) * 0.5f;
    }
}
