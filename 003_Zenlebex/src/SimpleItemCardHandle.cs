using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// Compact item or equipment card: icon and quality stars. Clicks on OnClickCollider are wired by the
/// owner.
/// </summary>
public class SimpleItemCardHandle : MonoBehaviour
{
    public GameObject OnClickCollider;
    public UISprite ItemIconSprite;
    public GameObject[] StarGameObject = new GameObject[5];

    private Vector3 _starStartPos = new Vector3(-1, -48, 0);
    private const float _starsXPerStep = -10.0f;

    /// <summary>
    /// Looks the type ID up as an item first, then as an equipment; an unknown ID empties the card.
    /// </summary>
    public void SetSimpleItemCardData(uint typeID)
    {
        ItemAttributeData itemData;
        EquipAttributeData equipData;
        if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(typeID, out itemData))
        {
            SetSimpleItemCardData(itemData);
        }
        else if (BaseData<uint, EquipAttributeData>.Data.TryGetValue(typeID, out equipData))
        {
            SetSimpleItemCardData(equipData);
        }
        else
        {
            SetData(string.Empty, string.Empty, 0);
        }
    }

    public void SetSimpleItemCardData(ItemAttributeData itemData)
    {
        SetData(itemData.IconAtlas, itemData.IconSprite, itemData.Quality);
    }

    public void SetSimpleItemCardData(EquipAttributeData equipData)
    {
        SetData(equipData.IconAtlas, equipData.IconSprite, equipData.Quality);
    }

    private void SetData(string iconAtlas, string iconSprite, int quality)
    {
        UIManager.Instance.SetSpriteAtlasAndSpite(ItemIconSprite, iconAtlas, iconSprite);
        UIUtil.SetStarNumber(quality, _starStartPos, _starsXPerStep, ref StarGameObject);
    }
}
