/*
 * Draws a small character card with an element background, portrait, level, ability type and
 * stars, and forwards clicks on its collider. Three SetSimpleCharacterCardData overloads feed
 * SetData. One takes character attribute data, one takes an attribute id looked up in the
 * character table (falling back to SetEmpty), and one takes mob data. For mobs, -1 is passed for
 * ability type and stars: the ability sprite is left as it was and the stars are hidden. Each
 * click is first reported to EventCenter with the collider's hierarchy path, then passed to the
 * optional callback. The level is set separately through SetLevel.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
public class SimpleCharacterCardHandle : MonoBehaviour
{
    public delegate void SimpleCharacterCardOnClickDelegate(GameObject gameObject);

    public UISprite ElementBGSprite;
    public GameObject OnClickCollider;
    public UISprite CharacterPhotoSprite;
    public UILabel LevelValueLabel;
    public UISprite AbilityTypeSprite;
    public GameObject[] StarGameObject = new GameObject[5];
    public SimpleCharacterCardOnClickDelegate SimpleCharacterCardOnClickCallBack;
    /// <summary>
    /// Start position and per-star X step used to lay out the stars.
    /// </summary>
    private Vector3 _starStartPos = new Vector3(-1, -48, 0);
    private const float _starsXPerStep = -10.0f;
    void Start()
    {
        UIEventListener.Get(OnClickCollider).onClick += SimpleCharacterCardOnClick;
    }
    /// <summary>
    /// Removes the handler that Start added to the same collider.
    /// </summary>
    void OnDestroy()
    {
        UIEventListener.Get(OnClickCollider).onClick -= SimpleCharacterCardOnClick;
    }
    private void SimpleCharacterCardOnClick(GameObject gameObject)
    {
        EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(gameObject));
        if (SimpleCharacterCardOnClickCallBack != null)
        {
            SimpleCharacterCardOnClickCallBack(gameObject);
        }
    }

    private void SetAbilityType(int abilityType)
    {
        // -1 marks data without an ability type (mobs), and the current sprite is left unchanged.
        if (abilityType == -1)
        {
            return;
        }
        UIManager.Instance.SetSpriteAbilityType(AbilityTypeSprite, abilityType);
    }

    private void SetElementBG(int elementType)
    {
        UIManager.Instance.SetCharacterElementBGSprite(ElementBGSprite, elementType);
    }

    private void SetPhoto(string atlasName, string spriteName)
    {
        UIManager.Instance.SetSpriteAtlasAndSpite(CharacterPhotoSprite, atlasName, spriteName);
    }

    private void SetStarNumber(int number)
    {
        // -1 marks data without stars, and every star object is hidden.
        if (number == -1)
        {
            SetStarVisible(false);
            return;
        }

        UIUtil.SetStarNumber(number, _starStartPos, _starsXPerStep, ref StarGameObject);

    }

    private void SetStarVisible(bool visible)
    {
        for (int i = 0; i < StarGameObject.Length; i++)
        {
            StarGameObject[i].SetActive(visible);
        }
    }

    public void SetLevel(int level)
    {
        // Shown again because SetEmpty hides it.
        LevelValueLabel.gameObject.SetActive(true);
        LevelValueLabel.text = UICommon.Instance.String_Level + level.ToString();
    }

    /// <summary>
    /// Passes -1 as the element, empties the portrait, hides the level, clears the ability sprite
    /// and hides all stars.
    /// </summary>
    public void SetEmpty()
    {
        SetElementBG(-1);
        SetPhoto(string.Empty, string.Empty);
        LevelValueLabel.gameObject.SetActive(false);
        AbilityTypeSprite.spriteName = string.Empty;
        SetStarVisible(false);
    }

    public void SetSimpleCharacterCardData(CharactersAttributeData characterAttributeData)
    {
        SetData(characterAttributeData.AbilityType, characterAttributeData.Element, characterAttributeData.IconAtlas, characterAttributeData.IconSprite, characterAttributeData.Stars);    
    }
	
	/// <summary>
	/// An id that is missing from the character table leaves the card empty instead of showing old
	/// data.
	/// </summary>
	public void SetSimpleCharacterCardData(uint characterAttibuteID)
    {
        CharactersAttributeData characterAttributeData;
        if (!BaseData<uint, CharactersAttributeData>.Data.TryGetValue(characterAttibuteID, out characterAttributeData))
        {
            SetEmpty();
            return;
        }
        SetData(characterAttributeData.AbilityType, characterAttributeData.Element, characterAttributeData.IconAtlas, characterAttributeData.IconSprite, characterAttributeData.Stars);
    }

    public void SetSimpleCharacterCardData(MobsAttributeData mobData)
    {
        SetData(-1, mobData.Element, mobData.IconAtlas, mobData.IconSprite, -1);
    }

    public void SetPhoto(CharactersAttributeData characterAttributeData)
    {
        SetPhoto(characterAttributeData.IconAtlas, characterAttributeData.IconSprite);
    }

    //for PlayerCharacter
    public void SetPhoto(uint characterAttibuteID)
    {
        // Only the portrait changes for a known id; an unknown id empties the whole card.
        CharactersAttributeData characterAttributeData;
        if (!BaseData<uint, CharactersAttributeData>.Data.TryGetValue(characterAttibuteID, out characterAttributeData))
        {
            SetEmpty();
            return;
        }
        SetPhoto(characterAttributeData.IconAtlas, characterAttributeData.IconSprite);
    }

    /// <summary>
    /// Order does not matter here; each step sets its own widget.
    /// </summary>
    private void SetData(int abilityType, byte element, string iconAtlas, string iconSprite, int stars)
    {
        SetAbilityType(abilityType);
        SetElementBG(element);
        SetPhoto(iconAtlas, iconSprite);
        SetStarNumber(stars);
    }
}
