/*
 * Shows the name, level and base HP/ATK/DEF of one PlayerCharacter and keeps them current by
 * subscribing to that character's OnCharacterPropertyChanged event. SetSimpleCharacterInfo assigns
 * the character and then draws it. Later events redraw through OnCharPropertyChange. SetEmpty
 * writes default values and drops the subscription, as does OnDestroy. The stat titles are
 * localized once in Start.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.Class;
public class SimpleCharacterInfoHandle : MonoBehaviour
{
    public UILabel NameValueLabel;
    public UILabel LevelValueLabel;
    public UILabel HpTitleLabel;
    public UILabel HpValueLabel;
    public UILabel AtkTitleLabel;
    public UILabel AtkValueLabel;
    public UILabel DefTitleLabel;
    public UILabel DefValueLabel;
   /// <summary>
   /// Never assigned, so it stays 0: SetEmpty shows the level prefix followed by 0, and 0 for each
   /// stat.
   /// </summary>
   private int _defaultIntLabelValue ;
   private string _defaultStringLabelValue = string.Empty;
    private PlayerCharacter _playerCharacter;
    public PlayerCharacter PlayerCharacter
    {
        get { return _playerCharacter; }
        // Unsubscribes the old character only when it differs from the new one and is still in the
        // player's dictionary. For the new character, the handler is removed before it is added,
        // so assigning the same character twice keeps one handler. A character missing from the
        // dictionary is stored but not tracked.
        set
        {
            if(_playerCharacter != null && _playerCharacter != value && GameNetwork.LocalPlayer.PlayerCharacters.ContainsKey(_playerCharacter.CharacterID))
            {
                GameNetwork.LocalPlayer.PlayerCharacters[_playerCharacter.CharacterID].OnCharacterPropertyChanged -= OnCharPropertyChange;
            }

            _playerCharacter = value;

            if(_playerCharacter != null && GameNetwork.LocalPlayer.PlayerCharacters.ContainsKey(_playerCharacter.CharacterID))
            {
                GameNetwork.LocalPlayer.PlayerCharacters[_playerCharacter.CharacterID].OnCharacterPropertyChanged -= OnCharPropertyChange;
                GameNetwork.LocalPlayer.PlayerCharacters[_playerCharacter.CharacterID].OnCharacterPropertyChanged +=OnCharPropertyChange;
            }
        }
    }

    #region Instance
    private static SimpleCharacterInfoHandle _instance = null;
    public static SimpleCharacterInfoHandle Instance
    {
        get
        {
            // Cached after the first scene search; it stays null if no such component exists.
            if (_instance == null)
                _instance = FindObjectOfType(typeof(SimpleCharacterInfoHandle)) as SimpleCharacterInfoHandle;
            return _instance;
        }
    }
    #endregion
    #region API
    void Awake()
    {
    }
    void Start()
    {
        SetValueTitle();
    }

    void OnDestroy()
    {
        // Clearing the property unsubscribes, so a destroyed panel is not called back.
        PlayerCharacter = null;
    }

    /// <summary>
    /// Subscribes before drawing. The argument must not be null, because DisplayCharInfo reads its
    /// fields.
    /// </summary>
    public void SetSimpleCharacterInfo(PlayerCharacter playerCharacter)
    {
        PlayerCharacter = playerCharacter;

        DisplayCharInfo(playerCharacter);
    }

    public void SetEmpty()
    {
        NameValueLabel.text = _defaultStringLabelValue;
        LevelValueLabel.text = UICommon.Instance.String_Level + _defaultIntLabelValue.ToString();
        HpValueLabel.text = _defaultIntLabelValue.ToString();
        AtkValueLabel.text = _defaultIntLabelValue.ToString();
        DefValueLabel.text = _defaultIntLabelValue.ToString();
        // Cleared after the labels, which drops the event subscription.
        PlayerCharacter = null;
    }
    #endregion
    #region Protected

    #endregion

    private void OnCharPropertyChange()
    {
        DisplayCharInfo(PlayerCharacter);
    }

    private void DisplayCharInfo(PlayerCharacter playerCharacter)
    {
        SetCharacterName(playerCharacter.Name);
        SetCharacterLevel(playerCharacter.LV);
        SetCharacterHp(playerCharacter.BaseMaxHP);
        SetCharacterAtk(playerCharacter.BaseATK);
        SetCharacterDef(playerCharacter.BaseDEF);
    }

    /// <summary>
    /// The titles come from the localization table by message id and are set once.
    /// </summary>
    private void SetValueTitle()
    {
        HpTitleLabel.text = UIUtil.GetUILocalizeMsg(1719);
        AtkTitleLabel.text = UIUtil.GetUILocalizeMsg(9978);
        DefTitleLabel.text = UIUtil.GetUILocalizeMsg(9979);
    }

    private void SetCharacterName(string characterName)
    {
        NameValueLabel.text = characterName;
    }

    private void SetCharacterLevel(int characterLevel)
    {
        LevelValueLabel.text = UICommon.Instance.String_Level + characterLevel.ToString();
    }

    private void SetCharacterHp(int characterHp)
    {
        HpValueLabel.text = characterHp.ToString();
    }

    private void SetCharacterAtk(int characterAtk)
    {
        AtkValueLabel.text = characterAtk.ToString();
    }

    private void SetCharacterDef(int characterDef)
    {
        DefValueLabel.text = characterDef.ToString();
    }

}
