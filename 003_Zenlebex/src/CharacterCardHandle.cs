/**
 * CharacterCardHandle.cs
 */

using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;


/// <summary>
/// CharacterCardHandle
/// </summary>
/// <remarks>
/// Character
/// </remarks>
public class CharacterCardHandle : MonoBehaviour 
{

    // Component
    public UISprite ElementBGSprite;
    /// <summary>
    /// Click target for the card; its handler is added in Start and removed in OnDestroy.
    /// </summary>
    public GameObject OnClickCollider;
    public UISprite CharacterPhotoSprite;
    public GameObject JoinedTeamSpriteGameObject;
    public GameObject SelectedSpriteGameObject;
    public GameObject MedalGameObject;
    public UILabel LevelValueLabel;
    public UILabel MedalLevelLabel;
    public UISprite AbilityTypeSprite;
    public UILabel EnhanceValueLabel;
    public UILabel NameValueLabel;
    /// <summary>
    /// The star objects that UIUtil.SetStarNumber shows and lays out for the star count.
    /// </summary>
    public GameObject[] StarGameObject = new GameObject[5];
    public UIWidget NameAndStarBGWidget;
    public UIWidget MaskWidget;
    public GameObject MaskSpriteGameObject;


    private Vector3[] _starPositionMap = new Vector3[]{
        new Vector3(-1,-16,0),
        new Vector3(-11,-16,0),
        new Vector3(-21,-16,0),
        new Vector3(-31,-16,0),
        new Vector3(-41,-16,0)
    };
    private int _starPositionXDistance = 20;

    // call Back
    public delegate void ColliderOnClick(GameObject go);
    /// <summary>
    /// Optional; invoked with the collider object after the global click event is raised.
    /// </summary>
    public ColliderOnClick ColliderOnClickDelegate;

    // property
    public ulong CharacterID { get; set; }
    public uint AttributeID { get; set; }
    /// <summary>
    /// The count last passed to SetStarNumber.
    /// </summary>
    public int Stars { get; set; }

    void Start()
    {
        UIEventListener.Get(OnClickCollider).onClick += OnColliderClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(OnClickCollider).onClick -= OnColliderClick;
    }

    private void OnColliderClick(GameObject go)
    {
        // The click path is reported to EventCenter whether or not a delegate is set.
        EventCenter.InvokeButtonClickEvent(NGUITools.GetHierarchy(go));
        if (ColliderOnClickDelegate != null)
        {
            ColliderOnClickDelegate.Invoke(OnClickCollider.gameObject);
        }
    }

    /// <param name="isMaskVisible"></param>
    public void SetDark(bool isMaskVisible)
    {
        MaskSpriteGameObject.SetActive(isMaskVisible);
    }


    /// <summary>
    /// Fills only the fixed parts of the card from the table data and lifts the dark mask. Level,
    /// enhance value, team and selection marks are set through the other methods.
    /// </summary>
    public void SetCharacterCardConstantData(CharactersAttributeData characterData)
    {
        SetElementBG(characterData.Element);
        SetPhoto(UIManager.Instance.LoadAtlas(characterData.IconAtlas), characterData.IconSprite);
        SetAbilityType(characterData.AbilityType);
        SetStarNumber(characterData.Stars);
        SetName(characterData.Name);
        SetDark(false);
    }
    /// <summary>
    /// Resets the fixed parts to blank values and clears CharacterID. Level, enhance value, mask
    /// and AttributeID are left as they were.
    /// </summary>
    public void SetEmpty()
    {
        SetElementBG(0);
        SetPhoto(UIManager.Instance.LoadAtlas(string.Empty), string.Empty);
        SetAbilityType(0);
        SetStarNumber(0);
        SetName(string.Empty);

        CharacterID = 0;
    }

    /// <summary>
    /// Used in book views: the medal shows the maximum level, and the mask is always hidden.
    /// </summary>
    public void BookSetMedalAndMaskVisible(bool MedalVisible)
    {
        MedalGameObject.SetActive(MedalVisible);
        if(MedalVisible)
        {
            MedalLevelLabel.text = UICommon.Instance.MaxLevel.ToString();
        }
        MaskSpriteGameObject.SetActive(false);
    }


    public void SetLevelAndEnhance(int level, int enhance)
    {
        SetLevel(level);
        SetEnhanceValue(enhance);
    }


    public void SetIsJoinedAndLevelAndEnhance(bool isJoined, int level, int enhance)
    {
        JoinedTeamSpriteGameObject.SetActive(isJoined);
        SetLevel(level);
        SetEnhanceValue(enhance);
    }

    public void SetIsSelected(bool isSelected)
    {
        SelectedSpriteGameObject.SetActive(isSelected);
    }

    /// <param name="elementType"></param>
    private void SetElementBG(int elementType)
    {
        UIManager.Instance.SetCharacterElementBGSprite(ElementBGSprite, elementType);   
    }

    /// <param name="atlas"></param>
    /// <param name="spriteName"></param>
    private void SetPhoto(UIAtlas atlas, string spriteName)
    {
        CharacterPhotoSprite.atlas = atlas;
        CharacterPhotoSprite.spriteName = spriteName;
    }

    /// <param name="isJoined"></param>
    private void SetIsJoinedTeam(bool isJoined)
    {
        if (isJoined)
        {
            JoinedTeamSpriteGameObject.SetActive(true);
        }
        else
        {
            JoinedTeamSpriteGameObject.SetActive(false);
        }
    }

    /// <param name="level"></param>
    private void SetLevel(int level)
    {
        // Both labels are written, but only one is shown. At or above MaxLevel the medal shows the
        // number; below it the "level" label does. For example, with MaxLevel 50, level 50 shows
        // the medal.
        MedalLevelLabel.text = level.ToString();
        LevelValueLabel.text = UICommon.Instance.String_Level + level.ToString();
        if(level >= UICommon.Instance.MaxLevel)
        {
            MedalGameObject.SetActive(true);
            LevelValueLabel.gameObject.SetActive(false);
        }
        else
        {
            MedalGameObject.SetActive(false);
            LevelValueLabel.gameObject.SetActive(true);
        }
    }

    /// <param name="abilityType"></param>
    private void SetAbilityType(int abilityType)
    {
        UIManager.Instance.SetSpriteAbilityType(AbilityTypeSprite, abilityType);
        
     
    }

    /// <param name="value"></param>
    private void SetEnhanceValue(int value)
    {
        // Zero hides the label; any other value gets a leading "+", so 3 shows "+3".
        if (value == 0)
        {
            EnhanceValueLabel.gameObject.SetActive(false);
        }
        else
        {
            EnhanceValueLabel.text = "+" + value.ToString();
            EnhanceValueLabel.gameObject.SetActive(true);
        }

    }

    /// <param name="number"></param>
    private void SetStarNumber(int number)
    {
        Stars = number;
        // The star spacing is the widget width split into number+1 parts. For example, width 120
        // and 3 stars give 30. The +1 also keeps a zero count from dividing by zero.
        UIUtil.SetStarNumber(number,StarGameObject[0].transform.localPosition,(NameAndStarBGWidget.width / (number+1)),ref StarGameObject);
    }

    private void SetName(string name)
    {
        NameValueLabel.text = name;
    }
}
