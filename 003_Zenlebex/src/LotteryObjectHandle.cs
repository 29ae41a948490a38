using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// One drawn egg of the lottery result: an icon card revealed by its cutscene tween.
/// </summary>
public class LotteryObjectHandle : MonoBehaviour
{
    public SimpleIconCardHandle IconCard;
    public UITweener IconCardCutscene;

    /// <summary>
    /// True once the reveal has been played for the current data.
    /// </summary>
    public bool IsPlayed { get; private set; }

    public void SetData(EquipAttributeData data)
    {
        IsPlayed = false;
        IconCard.SetEquipData(data);
    }

    public void SetData(ItemAttributeData data)
    {
        IsPlayed = false;
        IconCard.SetItemData(data);
    }

    public void SetData(CharactersAttributeData data)
    {
        IsPlayed = false;
        IconCard.SetCharData(data);
    }

    public void Play()
    {
        IsPlayed = true;
        IconCardCutscene.ResetToBeginning();
        IconCardCutscene.PlayForward();
    }
}
