/*
 * Fills a detail panel for one player character: a 3D model rendered to a texture, the element,
 * troop membership, level, experience bar, stars, enhance level, ability type, base stats, four
 * skill slots and four equipment slots. DisplayCharInfo fills every widget from a PlayerCharacter
 * and fades the panel in. Setting the PlayerCharacter property moves a subscription to that
 * character's OnCharacterPropertyChanged event, so later changes redraw the panel through the same
 * DisplayCharInfo path. Clicks on skill and equipment icons read the ids cached in _skillID and
 * _equipID during the last fill to open tips. Dragging the rotation area spins the captured model.
 * OnDisable drops the subscription, rewinds the fade and hides the character texture.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.Class;

public class Simple3DCharacterInfoHandle : MonoBehaviour
{
    public enum DataType
    {
        BaseData,
        FinalData
    }

    public TweenAlpha PanelAlpha;

		public UISprite CharacterElementSprite;
		
		public Transform Character3DTo2DLeftTop;
		public Transform Character3DTo2DRightButton;
		public GameObject RotationAreaGameObject;
		
        public UISprite JoinedCharacter;
        public GameObject MedalGameObject;
        public UILabel MedalMaxLevel;
        public UILabel CurrentLevel;
        public UILabel CharacterName;
        public UIProgressBarHandle CharacterExp;
        public UILabel EnhanceTitle;
        public UILabel EnhanceValue;
        public UILabel AbilityTypeTitle;
        public UISprite AbilityTypeIcon;
        public UILabel AbilityTypeValue;
        public UILabel HpTitle;
        public UILabel HpValue;
        public UILabel AtkTitle;
        public UILabel AtkValue;
        public UILabel DefTitle;
        public UILabel DefValue;
        public UIWidget StarAreaWidget;
        public Vector3 StarCountIconPosition;
        public UILabel StarCountValue;
        public float CenterPositionXOfStars = 12.6f;
        /// <summary>
        /// Star objects handed by reference to UIUtil.SetStarNumber, together with the star area
        /// widget, count icon position, count label and centre X above.
        /// </summary>
        public GameObject[] StarGameObject = new GameObject[5];
        /// <summary>
        /// Indexed by skill slot 0 to 3, in step with _skillID; Start hooks every entry, so each
        /// one must be assigned.
        /// </summary>
        public UISprite[] SkillValueIcon = new UISprite[4];
        /// <summary>
        /// Indexed by equipment category minus one, in step with _equipID and
        /// DefaultEquipIconSpriteName.
        /// </summary>
        public UISprite[] EquipmentValueIcon = new UISprite[4];
        public UILabel SkillTitle;
        public UILabel EquipmentTitle;
	
		/// <summary>
		/// Sprite shown in each empty equipment slot. InitEquipment loops over this array's length,
		/// so it must not be longer than EquipmentValueIcon or _equipID (4).
		/// </summary>
		public string[] DefaultEquipIconSpriteName = new string[4];
	
		/// <summary>
		/// Model returned by UIManager.SetCharacterTexture, which RotationAreaOnDrag turns; while
		/// it is null, dragging does nothing.
		/// </summary>
		private GameObject _characteModel;
		private EffectController _characterEffectController = null;
		private EffectController _elementEffectController = null;
	
		/// <summary>
		/// Id of the character being shown; 0 means none and carries no subscription.
		/// </summary>
		private ulong _playerCharacter = 0;
		public ulong PlayerCharacter
		{
			get { return _playerCharacter; }
			// Unsubscribes from the old character if it is still in the player's dictionary, then
			// subscribes to the new one. The new id must be present, because the indexer is used
			// without a check. Reassigning the same id removes the handler before adding it, so
			// redraws keep one handler.
			set
			{
				if (_playerCharacter > 0 && GameNetwork.LocalPlayer.PlayerCharacters.ContainsKey(_playerCharacter))
					GameNetwork.LocalPlayer.PlayerCharacters[_playerCharacter].OnCharacterPropertyChanged -=OnCharacterAbilityChanged;
				
				_playerCharacter = value;
				
				if (_playerCharacter > 0)
					GameNetwork.LocalPlayer.PlayerCharacters[_playerCharacter].OnCharacterPropertyChanged +=OnCharacterAbilityChanged;
			}
		}

	/// <summary>
	/// Skill id per slot from the last SetSkillIcon call; 0 marks an empty slot that SkillOnClick
	/// ignores.
	/// </summary>
	private int[] _skillID = new int[4];
	/// <summary>
	/// Equipment type id per slot (category minus one); 0 marks an empty slot that EquipmentOnClick
	/// ignores.
	/// </summary>
	private int[] _equipID = new int[4];

    #region Instance
    private static Simple3DCharacterInfoHandle _instance = null;
    public static Simple3DCharacterInfoHandle Instance
    {
        // Looks for a component in the scene first. If there is none, it asks UIManager to create
        // the Lobby_3DCharacterInfo panel, finds the component again and deactivates it, so
        // callers get a hidden instance.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(Simple3DCharacterInfoHandle)) as Simple3DCharacterInfoHandle;
            }

            if ( _instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_3DCharacterInfo);
                _instance = FindObjectOfType(typeof(Simple3DCharacterInfoHandle)) as Simple3DCharacterInfoHandle;
                _instance.gameObject.SetActive(false);
            }

            return _instance;
        }
    }
    #endregion
    #region API

	//BaseData = Original Character data
	//FinalData = Current Character Data with item attribute
    void Awake()
    {
        // The most recently awakened component replaces whatever the getter had cached.
        _instance = this;
    }
    public void DisplayCharInfo(PlayerCharacter playerCharacter)
    {
		// Assigned first, so SetJoinedTeam below checks the new id and the panel is subscribed
		// before any widget updates.
		PlayerCharacter = playerCharacter.CharacterID;
        SetElement(playerCharacter.Element);
	    // A failed model render only logs a warning, so the rest of the panel is still filled;
	    // _characteModel then keeps its previous model.
	    try
	    {
	        SetCharacter3DTo2D(playerCharacter.AttributeID, playerCharacter.Element);
	    }
	    catch (System.Exception ex)
	    {
            CommonLogger.Warn("[Simple3DCharacterInfoHandle : DisplayCharInfo] Failure to SetCharacter3DTo2D" + ex);
	    }
        SetJoinedTeam(GameNetwork.LocalPlayer.CheckCharacterInTroop(PlayerCharacter));
        SetLevel(playerCharacter.LV);
        SetName(playerCharacter.Name);
        SetEXP(playerCharacter.Exp, playerCharacter.NextExp,playerCharacter.PreviousExp);
        SetStarNumber(playerCharacter.Stars);
        SetEnhance(playerCharacter.EnhanceLevel);
        SetAbilityType(playerCharacter.CharactersAttribute.AbilityType);
        // The panel always shows base stats, not values with item attributes.
        SetHP(playerCharacter.BaseMaxHP);
        SetATK(playerCharacter.BaseATK);
        SetDEF(playerCharacter.BaseDEF);
        SetSkillIcon(playerCharacter.Skill1, playerCharacter.Skill2, playerCharacter.Skill3, playerCharacter.Skill4);
        SetEquipment(playerCharacter);
        PanelAlpha.PlayForward();
    }
	
	/// <summary>
	/// Blanks the panel: clears the text labels, hides the element, joined, medal and ability-type
	/// widgets, empties the bar, stars and skill slots, and resets equipment to the default
	/// sprites.
	/// </summary>
	public void InitLabelContent()
	{
		MedalMaxLevel.text = string.Empty;
		CurrentLevel.text = string.Empty;
		CharacterName.text = string.Empty;
		EnhanceValue.text = string.Empty;
		AbilityTypeValue.text = string.Empty;
		HpValue.text = string.Empty;
		AtkValue.text = string.Empty;
		DefValue.text = string.Empty;
        CharacterElementSprite.gameObject.SetActive(false);
		JoinedCharacter.gameObject.SetActive(false);
		MedalGameObject.gameObject.SetActive(false);
		
		// With 0 below 100, SetEXP takes its ratio branch: (0-0)/(100-0) = 0, an empty bar.
		SetEXP(0, 100, 0);
        AbilityTypeIcon.gameObject.SetActive(false);
        SetStarNumber(0);

        SetSkillIcon(0, 0, 0, 0);

        InitEquipment();
    }

    public void SetDataType(DataType dataType)
    {
    }

	/// <summary>
	/// Leaves PlayerCharacter unchanged.
	/// </summary>
	public void ShowEmptyInfo()
	{
		InitLabelContent();
		PanelAlpha.PlayForward();
	}
    #endregion

    #region Protected

    /// <summary>
    /// Registers click handlers for all eight icons and a drag handler once per component lifetime.
    /// </summary>
    protected void Start()
    {
        for (int i = 0; i < SkillValueIcon.Length; i++)
        {
            UIEventListener.Get(SkillValueIcon[i].gameObject).onClick += SkillOnClick;
        }

        for (int i = 0; i < EquipmentValueIcon.Length; i++)
        {
            UIEventListener.Get(EquipmentValueIcon[i].gameObject).onClick += EquipmentOnClick;
        }
		
		UIEventListener.Get(RotationAreaGameObject).onDrag += RotationAreaOnDrag;
    }

    protected void Update()
    {
    }

    #endregion

    protected void OnDisable()
    {
        // Setting 0 unsubscribes, so a hidden panel is not redrawn by property events.
        PlayerCharacter = 0;
        PanelAlpha.enabled = false;
        // Rewinds the fade, so the next PlayForward starts from the beginning.
        PanelAlpha.ResetToBeginning();
        UIManager.Instance.HideCharacterTexture();
    }

    protected void OnDestroy()
    {

    }

    /// <summary>
    /// Redraws only if the character is still in the dictionary. DisplayCharInfo reassigns the same
    /// id, which swaps the handler instead of adding a second one.
    /// </summary>
    private void OnCharacterAbilityChanged()
    {
        PlayerCharacter playerCharacter = null;

        if (GameNetwork.LocalPlayer.PlayerCharacters.TryGetValue(PlayerCharacter, out playerCharacter))
        {
            DisplayCharInfo(playerCharacter);
        }
    }

    /// <summary>
    /// Finds the slot that owns the clicked object and opens a skill tip for it. The tip is first
    /// moved to the icon's world position, then raised in local space by half the tip sprite's
    /// height; for example, a height of 80 gives +40 on Y.
    /// </summary>
    private void SkillOnClick(GameObject gameObject)
    {
        for (int i = 0; i < SkillValueIcon.Length; i++)
        {
            if (SkillValueIcon[i].gameObject == gameObject && _skillID[i] != 0)
            {
                CommonTipsHandle.Instance.InitTip(CommonTipsHandle.CommonTipTypes.Skill, _skillID[i]);
                GameObject t = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_Tips);
                t.transform.position = gameObject.transform.position;
                t.transform.localPosition = t.transform.localPosition + new Vector3(0.0f, CommonTipsHandle.Instance.TipSprite.height) * 0.5f;
            }
        }
    }

    /// <summary>
    /// Opens an equipment tip for the clicked slot with the current character id, the slot's
    /// equipment type id and the icon as anchor.
    /// </summary>
    private void EquipmentOnClick(GameObject gameObject)
    {
        for (int i = 0; i < EquipmentValueIcon.Length; i++)
        {
            if (EquipmentValueIcon[i].gameObject == gameObject && _equipID[i] != 0)
            {
                EquipTipHandle.Instance.SetData(_playerCharacter, (uint)_equipID[i], EquipmentValueIcon[i]);
            }
        }
    }

    private void RotationAreaOnDrag(GameObject gameObject, Vector2 delta)
    {
        if (_characteModel != null)
        {
            // Rotates about Y by minus the horizontal drag, so a drag of 15 to the right turns the
            // model -15 degrees.
            _characteModel.transform.Rotate (0, -delta.x, 0);
        }
    }

    private void SetElement(int elementType)
    {
        // Turned back on here because InitLabelContent hides it.
        if (!CharacterElementSprite.gameObject.activeSelf)
        {
            CharacterElementSprite.gameObject.SetActive(true);
        }

        UIManager.Instance.SetElementTypeSprite(CharacterElementSprite, elementType);
    }


	private void SetCharacter3DTo2D(uint attributeID, int elementType)
	{
        _characteModel = UIManager.Instance.SetCharacterTexture(attributeID, Character3DTo2DLeftTop, Character3DTo2DRightButton, elementType);
	}

    private void SetJoinedTeam(bool isJoined)
    {

        JoinedCharacter.gameObject.SetActive(isJoined);

    }

    private void SetLevel(int level)
    {
        // At or above UICommon's MaxLevel, the medal shows the number and the plain level label is
        // hidden. The plain label's text is updated in both cases.
        if (level >= UICommon.Instance.MaxLevel)
        {
            MedalGameObject.SetActive(true);
            MedalMaxLevel.text = level.ToString();
            CurrentLevel.gameObject.SetActive(false);
        }
        else
        {
            MedalGameObject.SetActive(false);
            CurrentLevel.gameObject.SetActive(true);
        }
        CurrentLevel.text = UICommon.Instance.String_Level + level;
    }

    private void SetName(string name)
    {
        CharacterName.text = name;
    }

    /// <summary>
    /// A full bar once nowEXP reaches nextEXP. Otherwise the bar shows progress within the current
    /// level: previous 100, next 300, now 150 gives 50/200 = 0.25. The values are unsigned, so the
    /// ratio branch expects previousExp &lt;= nowEXP.
    /// </summary>
    private void SetEXP(ulong nowEXP, ulong nextEXP, ulong previousExp)
    {
        if (nowEXP >= nextEXP)
        {
            CharacterExp.SetPercentage(nextEXP,nextEXP);
            
        }
        else
        {
            CharacterExp.SetPercentage((float)(nowEXP - previousExp) / (float)(nextEXP - previousExp));
        }
    }

    private void SetStarNumber(int number)
    {
        UIUtil.SetStarNumber(number, StarAreaWidget, StarCountIconPosition, StarCountValue, CenterPositionXOfStars, ref StarGameObject);
    }

    private void SetEnhance(int enhance)
    {
        // The enhance level is prefixed with UICommon's String_Plus text.
        EnhanceValue.text = UICommon.Instance.String_Plus + enhance.ToString();
    }

    private void SetAbilityType(int abilityType)
    {
        // Shown again because InitLabelContent hides it.
        if (!AbilityTypeIcon.gameObject.activeSelf)
        {
            AbilityTypeIcon.gameObject.SetActive(true);
        }
                            
        UIManager.Instance.SetSpriteAbilityType(AbilityTypeIcon, abilityType);
        UIManager.Instance.SetLabelAbilityType(AbilityTypeValue, abilityType);
    }

    private void SetHP(int hp)
    {
        HpValue.text = hp.ToString();
    }

    private void SetATK(int atk)
    {
        AtkValue.text = atk.ToString();
    }

    private void SetDEF(int def)
    {
        DefValue.text = def.ToString();
    }

    /// <summary>
    /// The switch maps loop index i to the matching argument; the default label shares case 0 and
    /// is not reached while i stays below 4. Each id is cached in _skillID. A nonzero id sets the
    /// icon's atlas and sprite from the SkillAttributeData table, and 0 clears the sprite name.
    /// </summary>
    private void SetSkillIcon(int skillID1, int skillID2, int skillID3, int skillID4)
    {
        int skillID = 0;

        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                default:
                    skillID = skillID1;
                    _skillID[i] = skillID1;
                    break;
                case 1:
                    skillID = skillID2;
                    _skillID[i] = skillID2;
                    break;
                case 2:
                    skillID = skillID3;
                    _skillID[i] = skillID3;
                    break;
                case 3:
                    skillID = skillID4;
                    _skillID[i] = skillID4;
                    break;
            }

            if (skillID != 0)
            {
                UIManager.Instance.SetSpriteAtlasAndSpite(SkillValueIcon[i], BaseData<int, SkillAttributeData>.Data[skillID].IconAtlas, BaseData<int, SkillAttributeData>.Data[skillID].IconSprite);
            }
            else
            {
                SkillValueIcon[i].spriteName = string.Empty;
            }
        }
    }

    /// <summary>
    /// Puts the default sprite in each slot and marks it empty.
    /// </summary>
    private void InitEquipment()
    {
        for (int i = 0; i < DefaultEquipIconSpriteName.Length; i++)
        {
            EquipmentValueIcon[i].spriteName = DefaultEquipIconSpriteName[i];
			_equipID[i] = 0;
        }
    }


    /// <summary>
    /// Resets every slot first, so categories with no item show defaults. Each equipped item goes
    /// to the slot for its category; a later item of the same category overwrites an earlier one.
    /// Ids for which ItemSystemManager returns null are skipped.
    /// </summary>
    private void SetEquipment(PlayerCharacter playerCharacter)
    {
        InitEquipment();
		
        if (playerCharacter.EquipIDs != null && playerCharacter.EquipIDs.Length > 0)
        {
			EquipItem equipItem;
			for (int i = 0; i < playerCharacter.EquipIDs.Length; i++)
			{
				equipItem = ItemSystemManager.GetEquipItem(playerCharacter.EquipIDs[i]);
				
                if (equipItem != null)
                {
							// Category is 1-based: category 1 fills slot 0 and category 4 fills
							// slot 3.
							EquipmentValueIcon[BaseData<uint, EquipAttributeData>.Data[equipItem.EquipTypeID].Category - 1].spriteName =BaseData<uint, EquipAttributeData>.Data[equipItem.EquipTypeID].IconSprite;
					
					_equipID[BaseData<uint, EquipAttributeData>.Data[equipItem.EquipTypeID].Category - 1] = (int)equipItem.EquipTypeID;
                }
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                _equipID[i] = 0;
            }
        }
    }


}
