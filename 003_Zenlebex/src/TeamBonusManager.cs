using System.Collections;
using System.Collections.Generic;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// Shows the team bonuses of the local player's troop: their icons, their tips and the list of
/// all bonuses.
/// </summary>
public static class TeamBonusManager
{
    public enum BonusType
    {
        Star,
        Ability,
        Special,
    }

    /// <summary>
    /// One sprite per member type of the bonus: the ability icon for an ability bonus, else the
    /// icon of the type's representative character (null when it has none). Null without a bonus.
    /// </summary>
    public static List<string> GetBonusIcons(TeamBonusAttributeData bonus)
    {
        if (bonus == null)
        {
            return null;
        }
        List<string> icons = new List<string>();
        for (int i = 0; i < bonus.TeamType.Count; i++)
        {
            if (bonus.BonusType == TeamBonusAttributeData.BonusTypes.NormalBonus)
            {
                icons.Add(GetAbilitySpriteName((int)bonus.TeamType[i]));
            }
            else
            {
                uint charID = CharactersAttributeData.GetGroupRepresentChar((int)bonus.TeamType[i]);
                icons.Add(charID != 0 ? CharactersAttributeData.Data[charID].IconSprite : null);
            }
        }
        return icons;
    }

    /// <summary>
    /// Tips of the troop's bonus of that type; nothing when the troop has none.
    /// </summary>
    public static void ShowBuffTips(BonusType type)
    {
        TeamBonusAttributeData bonus = GameNetwork.LocalPlayer.NormalBonusAttribute;
        if (type == BonusType.Star)
        {
            bonus = GameNetwork.LocalPlayer.StarsBonusAttribute;
        }
        else if (type == BonusType.Special)
        {
            bonus = GameNetwork.LocalPlayer.SpecialBonusAttribute;
        }
        if (bonus != null)
        {
            CommonTipsHandle.Instance.InitBounsTip(bonus.Name, bonus.Comment);
        }
    }

    /// <summary>
    /// Opens the list of every team bonus.
    /// </summary>
    public static void ShowBuffListUI()
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.BuffList, false);
        UILoopScrollView scrollView = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_BuffList).GetComponentInChildren<UILoopScrollView>();
        scrollView.SetDatas(new ArrayList(TeamBonusAttributeData.Data.Values));
    }

    private static string GetAbilitySpriteName(int abilityType)
    {
        switch ((CharacterAbilityType)abilityType)
        {
            case CharacterAbilityType.Defense:
                return UIManager.Instance.AbilityDefenceTypeSpriteName;
            case CharacterAbilityType.Subsidiary:
                return UIManager.Instance.AbilityAssistTypeSpriteName;
            default:
                return UIManager.Instance.AbilityAttackTypeSpriteName;
        }
    }
}
