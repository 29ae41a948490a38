/*
 * Draws one bag entry from the object the scroll view hands it and sends clicks back with that
 * same object. Init picks the character card or the icon card by data type and shows the count
 * only for material stacks. It reads the highlight state from CommonBagHandle when the entry is
 * drawn, so a highlight change appears on the bag's next refresh.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// One entry of the common bag: a character card, or an icon card with a count for equipment and
/// items. Clicks go to CommonBagHandle.BagObjectOnClick.
/// </summary>
public class CommonBagObjectHandle : UILoopScrollItem
{
    public CharacterCardHandle CharacterCard;
    public SimpleIconCardHandle ItemCard;
    public UILabel CountLabel;

    private object _data;

    public override void Init(object data)
    {
        // Every Init sets the visibility of both cards and the count, so nothing shown for earlier
        // data stays visible.
        GameObject.SetActive(true);
        _data = data;
        bool isCharacter = data is PlayerCharacter;
        CharacterCard.gameObject.SetActive(isCharacter);
        ItemCard.gameObject.SetActive(!isCharacter);
        CountLabel.gameObject.SetActive(data is MaterialStackItem);
        if (isCharacter)
        {
            PlayerCharacter character = (PlayerCharacter)data;
            UIUtil.SetCharacteterData(character, CharacterCard);
            CharacterCard.SetIsSelected(CommonBagHandle.Instance.IsHighLighted(character.CharacterID));
        }
        else if (data is EquipItem)
        {
            ItemCard.SetEquipData(BaseData<uint, EquipAttributeData>.Data[((EquipItem)data).EquipTypeID]);
        }
        else if (data is MaterialStackItem)
        {
            MaterialStackItem item = (MaterialStackItem)data;
            ItemCard.SetItemData(BaseData<uint, ItemAttributeData>.Data[item.ItemTypeID]);
            CountLabel.text = item.StackCount.ToString();
        }
    }

    void Start()
    {
        // Both cards share one handler. Only the card that matches _data is active, so a click
        // passes that data.
        CharacterCard.ColliderOnClickDelegate = OnCardClick;
        ItemCard.ColliderOnClickDelegate = OnCardClick;
    }

    private void OnCardClick(GameObject go)
    {
        CommonBagHandle.Instance.BagObjectOnClick(_data);
    }
}
