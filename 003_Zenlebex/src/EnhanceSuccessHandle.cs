/*
 * Drives the screen shown after a successful enhancement, listing a character's level, HP, ATK and
 * DEF before and after. Callers fill the two columns with SetBeforeCharInfo and SetAfterCharInfo.
 * SetAfterCharInfo also keeps the new character and sets _isTriggerCutscene, so the next OnEnable
 * starts the background scale tween. CutSceneFinished then renders the stored character into a 2D
 * texture between two anchors, so it must follow SetAfterCharInfo. The confirm button rewinds the
 * tweens, drops the texture and returns to character enhancement on the same character.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class EnhanceSuccessHandle : MonoBehaviour
{
    public UILabel EnhanceSuccessTitle;
    public Transform Character3DTo2DLeftTop;
    public Transform Character3DTo2DRightButton;

    public UILabel CongratulationTitle;
    public UILabel BeforeEnhanceLevelTitle;
    public UILabel BeforeEnhanceLevelValue;
    public UILabel BeforeHPTitle;
    public UILabel BeforeHPValue;
    public UILabel BeforeATKTitle;
    public UILabel BeforeATKValue;
    public UILabel BeforeDEFTitle;
    public UILabel BeforeDEFValue;

    public UILabel AfterEnhanceLevelTitle;
    public UILabel AfterEnhanceLevelValue;
    public UILabel AfterHPTitle;
    public UILabel AfterHPValue;
    public UILabel AfterATKTitle;
    public UILabel AfterATKValue;
    public UILabel AfterDEFTitle;
    public UILabel AfterDEFValue;

    public UIButtonHandle ConfirmButton;
    public UILabel   ConfirmButtonLabel;

    public TweenScale BackgroundScale;
    public TweenAlpha MainInfoAlpha;

    private PlayerCharacter _afterPlayerCharacter;
    private EffectController _characterEffectController;
    private EffectController _elementEffectController;

    private ulong _characterID;
    /// <summary>
    /// Nothing in this class clears this flag, so once it is set every later enable replays the
    /// background tween.
    /// </summary>
    private bool _isTriggerCutscene;

    private static EnhanceSuccessHandle _instance;
    public static EnhanceSuccessHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(EnhanceSuccessHandle)) as EnhanceSuccessHandle;
            }
            // A panel created here starts inactive and is shown later by enabling it.
            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_EnhanceSuccess);
                _instance = FindObjectOfType(typeof(EnhanceSuccessHandle)) as EnhanceSuccessHandle;
                _instance.gameObject.SetActive(false);
            }
            return _instance;
        }
    }

    public void SetBeforeCharInfo(PlayerCharacter beforePlayerCharacter)
    {
        BeforeEnhanceLevelValue.text = beforePlayerCharacter.EnhanceLevel.ToString();
        BeforeHPValue.text = beforePlayerCharacter.BaseMaxHP.ToString();
        BeforeATKValue.text = beforePlayerCharacter.BaseATK.ToString();
        BeforeDEFValue.text = beforePlayerCharacter.BaseDEF.ToString();
    }

    public void SetAfterCharInfo(PlayerCharacter afterPlayerCharacter)
    {
        _afterPlayerCharacter = afterPlayerCharacter;

        AfterEnhanceLevelValue.text = afterPlayerCharacter.EnhanceLevel.ToString();
        AfterHPValue.text = afterPlayerCharacter.BaseMaxHP.ToString();
        AfterATKValue.text = afterPlayerCharacter.BaseATK.ToString();
        AfterDEFValue.text = afterPlayerCharacter.BaseDEF.ToString();

        _isTriggerCutscene = true;
    }

    public void CutSceneFinished()
    {
        // Uses the character saved by SetAfterCharInfo; before that call the field is null.
        SetCharacter3DTo2D(_afterPlayerCharacter.AttributeID, _afterPlayerCharacter.Element);
    }

    void Awake()
    {
        _instance = this;

        // Titles are fixed localized strings set once. The HP, ATK and DEF titles use the same
        // message ids on both sides.
        EnhanceSuccessTitle.text = UIUtil.GetUILocalizeMsg(2116);
        CongratulationTitle.text = UIUtil.GetUILocalizeMsg(2131);
        BeforeEnhanceLevelTitle.text = UIUtil.GetUILocalizeMsg(2132);
        BeforeHPTitle.text = UIUtil.GetUILocalizeMsg(1719);
        BeforeATKTitle.text = UIUtil.GetUILocalizeMsg(9978);
        BeforeDEFTitle.text = UIUtil.GetUILocalizeMsg(9979);
        AfterEnhanceLevelTitle.text = UIUtil.GetUILocalizeMsg(2133);
        AfterHPTitle.text = UIUtil.GetUILocalizeMsg(1719);
        AfterATKTitle.text = UIUtil.GetUILocalizeMsg(9978);
        AfterDEFTitle.text = UIUtil.GetUILocalizeMsg(9979);
        ConfirmButtonLabel.text = UIUtil.GetUILocalizeMsg(9965);
    }

    void Start()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += ConfirmButtonOnClick;
    }

    void OnEnable()
    {
        if (_isTriggerCutscene)
        {
            BackgroundScale.PlayForward();
        }
    }

    void Update()
    {
    
    }

    void OnDestroy()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick -= ConfirmButtonOnClick;
    }

    private void ConfirmButtonOnClick(GameObject gameObject)
    {
        // Rewinding here lets the next OnEnable play the tween from its start.
        BackgroundScale.ResetToBeginning();
        MainInfoAlpha.ResetToBeginning();
        UIManager.Instance.HideCharacterTexture();
        UIManager.Instance.OpenUI(UIManager.SystemUIType.CharacterEnhance, true);
        CharacterEnhanceHandle.Instance.OpenCharacterEnhanceUI(CharacterEnhanceHandle.Instance.EnhancePlayerCharacter);
    }

    private void SetCharacter3DTo2D(uint attributeID, int elementType)
    {
        UIManager.Instance.SetCharacterTexture(attributeID, Character3DTo2DLeftTop, Character3DTo2DRightButton, elementType);
    }
}
