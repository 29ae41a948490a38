using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// Character icon card of the bag, team and compose screens: the simple icon card plus a level, a dark
/// mask and a selected frame.
/// </summary>
public class IconCardHandle : SimpleIconCardHandle
{
    public GameObject Mask;
    public GameObject SelectedFrame;

    public void SetCharacterCardConstantData(CharactersAttributeData attributeData)
    {
        SetCharData(attributeData);
    }

    public void SetLevel(int level)
    {
        LevelValue.text = UICommon.Instance.String_Level + level.ToString();
    }

    public void SetStarNumber(int number)
    {
        UIUtil.SetStarNumber(number, StarAreaWidget, StarCountIconPosition, StarCountValue, CenterPositionXOfStars, ref StarGameObject);
        Stars = number;
    }

    public void SetDark(bool isDark)
    {
        Mask.SetActive(isDark);
    }

    public void SetSelected(bool isSelected)
    {
        SelectedFrame.SetActive(isSelected);
    }
}
