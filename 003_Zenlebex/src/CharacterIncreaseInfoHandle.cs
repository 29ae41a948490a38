/*
 * Drives a before/after panel used when enhancing or evolving a character. Enhancing fills both
 * sides from PlayerCharacter stats, and the after side also shows the stat gains and colours them.
 * Evolving fills both sides from table data at level 1. InitLabelContent sets the localized titles
 * and blanks every value, so it is meant to run before the setters. Awake caches the arrow sprite
 * that the cut-scene methods swap, and Start routes clicks on the before card and the start button
 * to the public callbacks.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// CharacterIncreaseInfoHandle.cs
/// </summary>
/// <remarks>
/// UICharUp
/// </remarks>
public class CharacterIncreaseInfoHandle : MonoBehaviour
{
    public delegate void BeforeCharCardOnClickDelegate(GameObject gameObject);
    public delegate void StartIncreaseButtonOnClickDelegate(GameObject gameObject);

    // Component    
    public UILabel EnhanceValueAreaTitle;
    //before
    public IconCardHandle BeforeCharCardHandle;
    public UILabel BeforeLevelTitle;
    public UILabel BeforeLevelValue;
    public UILabel BeforeHPTitle;
    public UILabel BeforeHPValue;
    public UILabel BeforeAttackTitle;
    public UILabel BeforeAttackValue;
    public UILabel BeforeDefenceTitle;
    public UILabel BeforeDefenceValue;
    /// <summary>
    /// Sprite names swapped onto the arrow when the cut scene starts and stops.
    /// </summary>
    public string ArrowEnableSpriteName;
    public string ArrowDisableSpriteName;
    /// <summary>
    /// Its GameObject must carry a UISprite, which Awake fetches into _arrowIcon.
    /// </summary>
    public UITweener EnhanceArrow;
    //arrow
    //after
    public IconCardHandle AfterCharCardHandle;
    public UILabel AfterLevelTitle;
    public UILabel AfterLevelValue;
    public UILabel AfterHPTitle;
    public UILabel AfterHPValue;
    public UILabel AfterHPPlusValue;
    public UILabel AfterAttackTitle;
    public UILabel AfterAttackValue;
    public UILabel AfterAttackPlusValue;
    public UILabel AfterDefenceTitle;
    public UILabel AfterDefenceValue;
    public UILabel AfterDefencePlusValue;
    //StartIncrease
    public UIButtonHandle StartIncreaseButtonHandle;
    public UILabel GoldValue;
    public UILabel StartIncreaseTitle;

    //call back
    public BeforeCharCardOnClickDelegate BeforeCharCardOnClickCallBack;
    public StartIncreaseButtonOnClickDelegate StartIncreaseButtonOnClickCallBack;

    //Component
    private UISprite _arrowIcon;

    #region // API

    public void SetIncreaseTitle(string title)
    {
        EnhanceValueAreaTitle.text = title;
    }
    public void SetLevelTitle(string title)
    {
        BeforeLevelTitle.text = title;
        AfterLevelTitle.text = title;
    }
    public void InitLabelContent()
    {
        // The same three localization IDs title both columns: HP, attack and defence.
        BeforeHPTitle.text = UIUtil.GetUILocalizeMsg(1719u);
        BeforeAttackTitle.text = UIUtil.GetUILocalizeMsg(9978u);
        BeforeDefenceTitle.text = UIUtil.GetUILocalizeMsg(9979u);

        AfterHPTitle.text = UIUtil.GetUILocalizeMsg(1719u);
        AfterAttackTitle.text = UIUtil.GetUILocalizeMsg(9978u);
        AfterDefenceTitle.text = UIUtil.GetUILocalizeMsg(9979u);

        // Blanking the values keeps numbers from a previously shown character off the panel.
        BeforeLevelValue.text = string.Empty;
        BeforeHPValue.text = string.Empty;
        BeforeAttackValue.text = string.Empty;
        BeforeDefenceValue.text = string.Empty;

        AfterLevelValue.text = string.Empty;
        AfterHPValue.text = string.Empty;
        AfterHPPlusValue.text = string.Empty;
        AfterAttackValue.text = string.Empty;
        AfterAttackPlusValue.text = string.Empty;
        AfterDefenceValue.text = string.Empty;
        AfterDefencePlusValue.text = string.Empty;

        GoldValue.text = string.Empty;
    }
    /// <summary>
    /// Shows the enhance level and the bare (Naked) stats of the character before enhancing.
    /// </summary>
    public void SetEnhanceBeforeCharacter(PlayerCharacter playerCharacter)
    {
        BeforeCharCardHandle.SetCharacterCardConstantData(playerCharacter.CharactersAttribute);
        BeforeLevelValue.text = playerCharacter.EnhanceLevel.ToString();
        BeforeHPValue.text = playerCharacter.NakedMaxHP.ToString();
        BeforeAttackValue.text = playerCharacter.NakedATK.ToString();
        BeforeDefenceValue.text = playerCharacter.NakedDEF.ToString();

    }
    /// <summary>
    /// Evolution always starts the before side at level 1, with stats from the status table.
    /// </summary>
    public void SetEvolutionBeforeCharacter(CharactersAttributeData charactersAttributeData, CharacterStatusAttributeData characterStatusAttributeData)
    {
        BeforeCharCardHandle.SetCharacterCardConstantData(charactersAttributeData);
        BeforeLevelValue.text = "1";
        BeforeHPValue.text = characterStatusAttributeData.HP.ToString();
        BeforeAttackValue.text = characterStatusAttributeData.ATK.ToString();
        BeforeDefenceValue.text = characterStatusAttributeData.DEF.ToString();
    }
    public void SetEnhanceAfterCharacter(PlayerCharacter afterEnhancePlayerCharacter, PlayerCharacter beforeEnhancePlayerCharacter)
    {
        AfterLevelValue.text = afterEnhancePlayerCharacter.EnhanceLevel.ToString();
        // The after card reuses the before character's table data; only the numbers come from the
        // enhanced character.
        AfterCharCardHandle.SetCharacterCardConstantData(beforeEnhancePlayerCharacter.CharactersAttribute);
        AfterHPValue.text = afterEnhancePlayerCharacter.NakedMaxHP.ToString();
        AfterAttackValue.text = afterEnhancePlayerCharacter.NakedATK.ToString();
        AfterDefenceValue.text = afterEnhancePlayerCharacter.NakedDEF.ToString();

        // Gains are after minus before. For example, HP 500 to 560 shows "(+60)".
        int hpValue = afterEnhancePlayerCharacter.NakedMaxHP - beforeEnhancePlayerCharacter.NakedMaxHP;
        int attackValue = afterEnhancePlayerCharacter.NakedATK - beforeEnhancePlayerCharacter.NakedATK;
        int defenceValue = afterEnhancePlayerCharacter.NakedDEF - beforeEnhancePlayerCharacter.NakedDEF;

        SetPlusValue(hpValue.ToString(), attackValue.ToString(), defenceValue.ToString());



        // The after values turn green only when the enhance level rose; otherwise they use
        // DepthYellow.
        if (afterEnhancePlayerCharacter.EnhanceLevel > beforeEnhancePlayerCharacter.EnhanceLevel)
        {
            SetLabelColor(true);
        }
        else
        {
            SetLabelColor(false);
        }

    }

    /// <summary>
    /// Evolution's after side sets no gain labels or colours; callers use SetPlusValue for the
    /// gains.
    /// </summary>
    public void SetEvolutionAfterCharacter(CharactersAttributeData charactersAttributeData, CharacterStatusAttributeData characterStatusAttributeData)
    {
        AfterCharCardHandle.SetCharacterCardConstantData(charactersAttributeData);
        AfterLevelValue.text = "1";
        AfterHPValue.text = characterStatusAttributeData.HP.ToString();
        AfterAttackValue.text = characterStatusAttributeData.ATK.ToString();
        AfterDefenceValue.text = characterStatusAttributeData.DEF.ToString();
    }
    public void SetPlusValue(string hp, string atk, string def)
    {
        // Each value is wrapped as "(+value)", with no sign handling.
        AfterHPPlusValue.text = "(+" + hp + ")";
        AfterAttackPlusValue.text = "(+" + atk + ")";
        AfterDefencePlusValue.text = "(+" + def + ")";
    }
    public void DisplayMoney(string money)
    {
        GoldValue.text = money;
    }
    public void SetStartIncreaseTitle(string title)
    {
        StartIncreaseTitle.text = title;
    }
    /// <summary>
    /// Shows the enabled arrow and plays its tween forward.
    /// </summary>
    public void CutSceneStrat()
    {
        _arrowIcon.spriteName = ArrowEnableSpriteName;
        EnhanceArrow.PlayForward();
    }
    public void CutSceneStop()
    {
        _arrowIcon.spriteName = ArrowDisableSpriteName;
        // Disables the tween so it stops updating, then returns it to its start state alongside
        // the disabled sprite.
        EnhanceArrow.enabled = false;
        EnhanceArrow.ResetToBeginning();
    }
    #endregion // API

    #region // MonoBehaviour

    private void Awake()
    {
        _arrowIcon = EnhanceArrow.gameObject.GetComponent<UISprite>();
        // The arrow starts in its disabled look until a cut scene begins.
        _arrowIcon.spriteName = ArrowDisableSpriteName;
    }

    private void Start()
    {
        // Plain assignment replaces any other handler on these listeners. The card's click is
        // taken from its collider object.
        UIEventListener.Get(BeforeCharCardHandle.OnClickCollider.gameObject).onClick = BeforeCharCardOnClick;
        UIEventListener.Get(StartIncreaseButtonHandle.gameObject).onClick = StartIncreaseButtonOnClick;
    }

    private void OnDestroy()
    {
        UIEventListener.Get(BeforeCharCardHandle.gameObject).onClick = null;
        UIEventListener.Get(StartIncreaseButtonHandle.gameObject).onClick = null;
    }

    private void Update()
    {
    }



    #endregion // MonoBehaviour

    #region // function


    /// <param name="gameObjcet"></param>
    private void BeforeCharCardOnClick(GameObject gameObjcet)
    {
        // Forwards the before-card click to the caller, if one is set.
        if (BeforeCharCardOnClickCallBack != null)
        {
            BeforeCharCardOnClickCallBack.Invoke(gameObjcet);
        }
    }

    /// <param name="gameObject"></param>
    private void StartIncreaseButtonOnClick(GameObject gameObject)
    {
        // Forwards the start-button click to the caller, if one is set.
        if (StartIncreaseButtonOnClickCallBack != null)
        {
            StartIncreaseButtonOnClickCallBack.Invoke(gameObject);
        }
    }

    /// <summary>
    /// Colours only the four after-side values; the gain labels keep their own colour.
    /// </summary>
    private void SetLabelColor(bool isChange)
    {
        if (isChange)
        {
            LabelColorController.SetLabelColor(AfterLevelValue, LabelColorController.LabelColor.Green);
            LabelColorController.SetLabelColor(AfterHPValue, LabelColorController.LabelColor.Green);
            LabelColorController.SetLabelColor(AfterAttackValue, LabelColorController.LabelColor.Green);
            LabelColorController.SetLabelColor(AfterDefenceValue, LabelColorController.LabelColor.Green);
        }
        else
        {
            LabelColorController.SetLabelColor(AfterLevelValue, LabelColorController.LabelColor.DepthYellow);
            LabelColorController.SetLabelColor(AfterHPValue, LabelColorController.LabelColor.DepthYellow);
            LabelColorController.SetLabelColor(AfterAttackValue, LabelColorController.LabelColor.DepthYellow);
            LabelColorController.SetLabelColor(AfterDefenceValue, LabelColorController.LabelColor.DepthYellow);
        }

    }
    #endregion // function
}
