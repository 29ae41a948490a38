using UnityEngine;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Battle portrait of one team member: card, HP bar and skill cooldown.
/// </summary>
public class CharacterBattleInformationHandle : MonoBehaviour
{
    public SimpleCharacterCardHandle characterCardHandle;
    public UIProgressBarHandle HPProgressBar;
    public UISprite CDSprite;
    public UILabel CDLabel;

    public void SetBattleInformation(PlayerCharacter character)
    {
        characterCardHandle.SetSimpleCharacterCardData(character.CharactersAttribute);
        characterCardHandle.SetLevel(character.LV);
        SetHPProgressBar(character.HP, character.MaxHP);
        HideCDCountDown();
    }

    public void SetHPProgressBar(int hp, int maxHP)
    {
        HPProgressBar.SetRatio(hp, maxHP, hp.ToString());
    }

    public void SetHPBarLabelVisible(bool isVisible)
    {
        HPProgressBar.SetLabelVisible(isVisible);
    }

    /// <summary>
    /// ratio is the part of the cooldown still to run; seconds is shown as the countdown.
    /// </summary>
    public void SetCDTime(float ratio, float seconds)
    {
        CDSprite.fillAmount = ratio;
        CDLabel.text = seconds.ToString();
        CDSprite.gameObject.SetActive(true);
        CDLabel.gameObject.SetActive(true);
    }

    public void HideCDCountDown()
    {
        CDSprite.gameObject.SetActive(false);
        CDLabel.gameObject.SetActive(false);
    }
}
