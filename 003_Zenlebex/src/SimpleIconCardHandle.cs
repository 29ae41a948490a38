/*
 * Draws a generic icon card for characters, equipment, items and mobs. SetData picks the attribute
 * table by ItemType and logs a warning when the id is missing. Each SetXData sets the background
 * (the element background for characters and mobs, the configured item background for equipment
 * and items), the icon and usually the stars and outline frame, and records AttributeID or ItemID.
 * Atlas-based widgets load a new atlas only when the name differs, and are hidden if the atlas is
 * null or cannot be loaded. The star count is cached in _stars to skip redundant layouts. Clicks
 * go to EventCenter, then to ColliderOnClickDelegate.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;

public class SimpleIconCardHandle : MonoBehaviour
{
    public delegate void ColliderOnClick(GameObject gameObject);

    public UISprite ElementBG;
    public UISprite OutLineFrame;
    public string ItemBackGroundAtlasName;
    public string ItemBackGroundSptineName;
    public GameObject OnClickCollider;
    public UISprite CardIcon;
    public UILabel LevelValue;
    public UISprite AbilityType;
    public UIWidget StarAreaWidget;
    public Vector3 StarCountIconPosition;
    public UILabel StarCountValue;
    public float CenterPositionXOfStars = 12.6f;
    public GameObject[] StarGameObject = new GameObject[5];
    /// <summary>
    /// Starts at -1, so the first SetStarNumber call with any count from 0 upward lays out the
    /// stars.
    /// </summary>
    private int _stars = -1;
    public uint AttributeID { set; get; }
    public ulong CharacterID { set; get; }

    public int Stars
    {
        set { _stars = value; }
        get { return _stars; }
    }

    public ulong IconID { set; get; }
    public uint ItemID { set; get;}
    public ColliderOnClick ColliderOnClickDelegate;
    /// <summary>
    /// Frame for characters, items and equipment without a suit.
    /// </summary>
    private string _normalFrameSpriteName = "Frame_Character";
    /// <summary>
    /// Frame for equipment whose SuitID is nonzero.
    /// </summary>
    private string _suitFrameSpriteName = "Frame_Suit";

    #region API
    public void SetData(uint dataID,ItemType type)
    {
        switch (type)
        {
            case ItemType.Char:
                CharactersAttributeData characterAttributeData;
                if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(dataID,out characterAttributeData))
                {
                    SetCharData(characterAttributeData);
                }
                else
                {
                    CommonLogger.Warn("[SimpleIconCardHandle.SetData] can't find CharactersAttributeData " + dataID);
                }
                break;
            // The four equipment types share the EquipAttributeData table.
            case ItemType.Weapons:
            case ItemType.Armor:
            case ItemType.Necklace:
            case ItemType.Rings:
                EquipAttributeData equipAttributeData;
                if (BaseData<uint, EquipAttributeData>.Data.TryGetValue(dataID, out equipAttributeData))
                {
                    SetEquipData(equipAttributeData);
                }
                else
                {
                    CommonLogger.Warn("[SimpleIconCardHandle.SetData] can't find EquipAttributeData " + dataID);
                }
                break;
            // Materials and general items share the ItemAttributeData table.
            case ItemType.Materials:
			case ItemType.Item:
                ItemAttributeData itemAttributeData;
                if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(dataID, out itemAttributeData))
                {
                    SetItemData(itemAttributeData);
                }
                else
                {
                    CommonLogger.Warn("[SimpleIconCardHandle.SetData] can't find ItemAttributeData " + dataID);
                }
                break;
            default:
                CommonLogger.Warn("[SimpleIconCardHandle.SetData] undefined itemType");
                break;
        }
    }
    /// <summary>
    /// Sets the element background and a fixed icon from the "Post_Atlas" atlas. Stars, ability
    /// type and frame keep their previous values.
    /// </summary>
    public void SetMobData(MobsAttributeData attributeData)
    {
        AttributeID = attributeData.UID;
        SetElementBG(attributeData.Element);
        SetIcon("Post_Atlas", "Post_Boss_Icon");
    }
    public void SetCharData(CharactersAttributeData attributeData)
    {
        AttributeID = attributeData.UID;
        SetElementBG(attributeData.Element);
        SetIcon(attributeData.IconAtlas,attributeData.IconSprite);
        SetAbilityType(attributeData.AbilityType);
        SetStarNumber(attributeData.Stars);

        OutLineFrame.spriteName = _normalFrameSpriteName;
    }

    /// <summary>
    /// The quality value sets the star count, and ItemID records the equipment type id.
    /// </summary>
    public void SetEquipData(EquipAttributeData attributeData)
    {
        SetElementBG(ItemBackGroundAtlasName, ItemBackGroundSptineName);
        SetIcon(attributeData.IconAtlas, attributeData.IconSprite);
        SetStarNumber(attributeData.Quality);
        ItemID = attributeData.EquipTypeID;
		
		if (attributeData.SuitID == 0)
		{
			OutLineFrame.spriteName = _normalFrameSpriteName;
		}
		else
		{
			OutLineFrame.spriteName = _suitFrameSpriteName;
		}
    }

    /// <summary>
    /// The quality value sets the star count, and ItemID records the item type id.
    /// </summary>
    public void SetItemData(ItemAttributeData attributeData)
    {
        SetElementBG(ItemBackGroundAtlasName, ItemBackGroundSptineName);
        SetIcon(attributeData.IconAtlas, attributeData.IconSprite);
        SetStarNumber(attributeData.Quality);
        ItemID = attributeData.ItemTypeID;
		OutLineFrame.spriteName = _normalFrameSpriteName;
    }

    /// <summary>
    /// Element 0 sets the background, SetIcon(null) hides the icon and logs a warning, and ability
    /// type 0 leaves its sprite unchanged. Stars are laid out for 0, and CharacterID and ItemID are
    /// cleared; AttributeID is not.
    /// </summary>
    public void SetEmpty()
    {
        SetElementBG(0);
        SetIcon(null, null);
        SetAbilityType(0);
        SetStarNumber(0);
        CharacterID = 0;
        ItemID = 0;
    }

    #endregion

    #region Protected

    void Awake()
    {
    }

    void Start()
    {
        UIEventListener.Get(OnClickCollider).onClick += OnColliderClick;
    }

    void Update()
    {
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Reports the click with the object's hierarchy path before calling the delegate.
    /// </summary>
    void OnColliderClick(GameObject go)
    {
        EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(go));

        if (ColliderOnClickDelegate != null)
        {
            ColliderOnClickDelegate.Invoke(go);
        }
    }
    #endregion

    private void SetElementBG(int elementType)
    {
        UIManager.Instance.SetCharacterElementBGSprite(ElementBG, elementType);
    }

    /// <summary>
    /// Loads an atlas only when the widget's current atlas has a different name, so repeated item
    /// cards just swap the sprite. The widget must already have an atlas, since its name is read. A
    /// failed load or a null atlas hides the background.
    /// </summary>
    private void SetElementBG(string atlas, string spriteName)
    {
        if (atlas != null)
        {
            if (ElementBG.atlas.name != atlas)
            {
                UIAtlas tempAtlas = UIManager.Instance.LoadAtlas(atlas);
                if (tempAtlas == null)
                {
                    CommonLogger.Warn("[IconCardHandle : SetElementBG] Can't find atlas data.");
                    ElementBG.gameObject.SetActive(false);
                    return;
                }
                ElementBG.atlas = tempAtlas;
            }

            ElementBG.spriteName = spriteName;

            ElementBG.gameObject.SetActive(true);
        }
        else
        {
            CommonLogger.Warn("[IconCardHandle : SetElementBG] Atlas can't be null.");
            ElementBG.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Same atlas handling as the background overload, applied to CardIcon.
    /// </summary>
    private void SetIcon(string atlas, string spriteName)
    {
        if (atlas != null)
        {
            if (CardIcon.atlas.name != atlas)
            {
                UIAtlas tempAtlas = UIManager.Instance.LoadAtlas(atlas);
                if (tempAtlas == null)
                {
                    CommonLogger.Warn("[IconCardHandle : SetIcon] Can't find atlas data.");
                    CardIcon.gameObject.SetActive(false);
                    return;
                }
                CardIcon.atlas = tempAtlas;
            }

            CardIcon.spriteName = spriteName;
            CardIcon.gameObject.SetActive(true);
        }
        else
        {
            CommonLogger.Warn("[IconCardHandle : SetIcon] Atlas can't be null.");
            CardIcon.gameObject.SetActive(false);
        }
    }

    private void SetLevel(int level)
    {
        // A level of 12 reads "LV12".
        LevelValue.text = "LV" + level.ToString();
    }

    private void SetAbilityType(int abilityType)
    {
        // 0 leaves the current ability sprite in place.
        if (abilityType != 0)
        {
            UIManager.Instance.SetSpriteAbilityType(AbilityType, abilityType);
        }
    }

    private void SetStarNumber(int number)
    {
        // Skips the layout when the count is unchanged; for example, calling SetEmpty twice lays
        // out the stars only once.
        if (Stars == number)
        {
            return;
        }

        UIUtil.SetStarNumber(number, StarAreaWidget, StarCountIconPosition, StarCountValue, CenterPositionXOfStars, ref StarGameObject);

        Stars = number;
    }
}
