/*
 * Player is the in-stage actor that takes on one roster character of an account at a time, and
 * copies that character's stats, skills and attributes onto itself. The roster is looked up by
 * AccountID on every access. Switching writes the live values back to the outgoing character and
 * moves the level and property handlers to the incoming one. Per-character switch cooldowns live
 * in _CharCDTimes, and item buffs queued by AddItemBuff are applied when a character is switched
 * in. Stage exp and stage points are kept apart from character exp, and each has its own change
 * hook.
 */
using System.Collections.Generic;

using Zenlebex.Sqs.Common;
namespace Zenlebex.Sqs.Common.Class
{
	public class Player : Character
	{
		/// <summary>
		/// Switch cooldowns keyed by character ID; SetCharCDTime creates or updates entries, and
		/// ChangeCharacter refuses a target whose entry still has CD above 0.
		/// </summary>
		public Dictionary<ulong, CharacterCDTimeState> _CharCDTimes = new Dictionary<ulong, CharacterCDTimeState>();

		public Player.EquipChangedDelegate OnEquipChanged;

		public Player.CharacterAddedDelegate OnCharacterAdded;

		public Player.CharacterChangedHanler OnCharacterChanged;

		public Player.StagePointChangedHandler OnStagePointChanged;

		private ulong _stageExp;

		private ulong _stagePoint;

		/// <summary>
		/// Item buffs queued by AddItemBuff; they are entered on this actor only by
		/// OnItemBuffActive.
		/// </summary>
		private List<BuffState> _itemBuffs = new List<BuffState>();

		/// <summary>
		/// Fetched from CharacterSystemManager on every read using AccountID, so AccountID must be
		/// set before characters are added or switched.
		/// </summary>
		public Dictionary<ulong, PlayerCharacter> PlayerCharacters
		{
			get
			{
				return CharacterSystemManager.GetPlayerCharacters(this.AccountID);
			}
		}

		/// <summary>
		/// Null until the first successful switch; Exp, PreviousExp and NextExp then return 0.
		/// </summary>
		public PlayerCharacter CurrentPlayerCharacter
		{
			get;
			protected set;
		}

		public ulong AccountID
		{
			get;
			set;
		}

		public byte CurrentTroopIndex
		{
			get;
			protected set;
		}

		public ulong CurrentCharacterID
		{
			get;
			protected set;
		}

		public byte Element
		{
			get;
			set;
		}

		public ulong Exp
		{
			get
			{
				if (this.CurrentPlayerCharacter != null)
				{
					return this.CurrentPlayerCharacter.Exp;
				}
				return 0uL;
			}
		}

		public ulong PreviousExp
		{
			get
			{
				if (this.CurrentPlayerCharacter != null)
				{
					return this.CurrentPlayerCharacter.PreviousExp;
				}
				return 0uL;
			}
		}

		public ulong NextExp
		{
			get
			{
				if (this.CurrentPlayerCharacter != null)
				{
					return this.CurrentPlayerCharacter.NextExp;
				}
				return 0uL;
			}
		}

		public ulong StageExp
		{
			get
			{
				return this._stageExp;
			}
			set
			{
				// Changes are ignored while dead. Otherwise the hook gets the unsigned difference
				// before the field is updated, e.g. 100 to 130 passes 30.
				if (this.IsDead)
				{
					return;
				}
				this.OnStageExpChanged(value - this._stageExp);
				this._stageExp = value;
			}
		}

		public ulong StagePoint
		{
			get
			{
				return this._stagePoint;
			}
			set
			{
				this._stagePoint = value;
				// The handler fires after the new value is stored, so it and the getter agree.
				if (this.OnStagePointChanged != null)
				{
					this.OnStagePointChanged(this._stagePoint);
				}
			}
		}

		public bool IsHost
		{
			get;
			set;
		}

		public bool IsReady
		{
			get;
			set;
		}

		public bool IsActiveItemBuff
		{
			get;
			private set;
		}

		public int PlayerIndex
		{
			get;
			set;
		}

		public int SkillChangeChar
		{
			get;
			set;
		}

		public Player()
		{
			// GetSkillID returns this value for the character-switch attack type, and InitSkillCD
			// sets up its cooldown.
			this.SkillChangeChar = 99999999;
			this.InitPlayer();
		}

		public virtual void InitPlayer()
		{
			this._stageExp = 0uL;
			// Resets stage exp through the field, so OnStageExpChanged is not called here.
			base.ActorStateManager.ClearAllStates();
		}

		public void AddCharacter(PlayerCharacter playerCharacter)
		{
			// A duplicate ID is ignored and OnCharacterAdded does not fire.
			if (this.PlayerCharacters.ContainsKey(playerCharacter.CharacterID))
			{
				return;
			}
			this.PlayerCharacters.Add(playerCharacter.CharacterID, playerCharacter);
			if (this.OnCharacterAdded != null)
			{
				this.OnCharacterAdded(playerCharacter.CharacterID);
			}
		}

		public bool ChangeCharacter(ulong charID)
		{
			// Unknown IDs, the current character, and characters whose switch cooldown CD is still
			// above 0 are refused; ForcedChangeChar skips only the cooldown check.
			if (!this.PlayerCharacters.ContainsKey(charID) || this.CurrentCharacterID == charID)
			{
				return false;
			}
			CharacterCDTimeState charCDTime = this.GetCharCDTime(charID);
			if (charCDTime != null && charCDTime.CD > 0f)
			{
				return false;
			}
			// The old ID is saved first because CharacterChanged reads CurrentCharacterID as the
			// new one.
			ulong currentCharacterID = this.CurrentCharacterID;
			this.CurrentCharacterID = charID;
			this.CharacterChanged(currentCharacterID, this.CurrentCharacterID);
			return true;
		}

		private void CharacterChanged(ulong oldCharID, ulong newCharID)
		{
			// An old ID of 0 means nothing was selected yet, so there is nothing to save back or
			// unsubscribe from.
			if (oldCharID != 0uL)
			{
				if (this.PlayerCharacters.ContainsKey(oldCharID))
				{
					// Buffs are cleared and behaviour is stopped before the live values are
					// written back, so the outgoing character keeps its HP, level and state when
					// switched in again. It then gets a switch cooldown of 15, skill cooldowns are
					// cleared, and the item-buff flag is reset so the buffs are entered again
					// below.
					base.ActorStateManager.ClearAllBuffState();
					base.StopBehavior();
					PlayerCharacter playerCharacter = this.PlayerCharacters[oldCharID];
					playerCharacter.BaseSpeed = this.BaseSpeed;
					playerCharacter.SpeedEnhanced = this.SpeedEnhanced;
					playerCharacter.ATKSpeed = this.ATKSpeed;
					playerCharacter.LV = this.LV;
					playerCharacter.HP = this.HP;
					playerCharacter.CharState = this.CharState;
					this.SetCharCDTime(oldCharID, 15f);
					base.ClearAllSkillCDTimes();
					this.IsActiveItemBuff = false;
				}
				// Unhooks the outgoing character so its later level or property changes no longer
				// overwrite this actor's stats.
				this.CurrentPlayerCharacter.OnCharacterLevelChanged -= new PlayerCharacter.CharacterLevelChangedHandler(this.OnCurrentCharacterLevelChanged);
				this.CurrentPlayerCharacter.OnCharacterPropertyChanged -= new PlayerCharacter.CharacterPropertyChangedHandler(this.OnCurrentCharacterPropertyChanged);
			}
			// The indexer throws if the ID is missing; both public callers check ContainsKey
			// first.
			this.CurrentPlayerCharacter = this.PlayerCharacters[this.CurrentCharacterID];
			this.CurrentPlayerCharacter.OnCharacterLevelChanged += new PlayerCharacter.CharacterLevelChangedHandler(this.OnCurrentCharacterLevelChanged);
			this.CurrentPlayerCharacter.OnCharacterPropertyChanged += new PlayerCharacter.CharacterPropertyChangedHandler(this.OnCurrentCharacterPropertyChanged);
			this.AttributeID = this.CurrentPlayerCharacter.AttributeID;
			this.CollisionType = this.CurrentPlayerCharacter.CharactersAttribute.CollisionType;
			this.BaseSpeed = this.CurrentPlayerCharacter.BaseSpeed;
			this.SpeedEnhanced = this.CurrentPlayerCharacter.SpeedEnhanced;
			this.ATKSpeed = this.CurrentPlayerCharacter.ATKSpeed;
			this.LV = this.CurrentPlayerCharacter.LV;
			this.HP = this.CurrentPlayerCharacter.HP;
			this.BaseMaxHP = this.CurrentPlayerCharacter.BaseMaxHP;
			this.HPEnhancedCon = this.CurrentPlayerCharacter.HPEnhancedCon;
			this.HPEnhancedPer = this.CurrentPlayerCharacter.HPEnhancedPer;
			this.BaseATK = this.CurrentPlayerCharacter.BaseATK;
			this.ATKEnhancedCon = this.CurrentPlayerCharacter.ATKEnhancedCon;
			this.ATKEnhancedPer = this.CurrentPlayerCharacter.ATKEnhancedPer;
			this.BaseDEF = this.CurrentPlayerCharacter.DEF;
			this.DEFEnhancedCon = this.CurrentPlayerCharacter.DEFEnhancedCon;
			this.DEFEnhancedPer = this.CurrentPlayerCharacter.DEFEnhancedPer;
			this.BaseCriRate = this.CurrentPlayerCharacter.CriRate;
			this.CriRateEnhancedCon = this.CurrentPlayerCharacter.CriRateEnhancedCon;
			this.CriRateEnhancedPer = this.CurrentPlayerCharacter.CriRateEnhancedPer;
			this.BaseCriDamage = this.CurrentPlayerCharacter.CriDamage;
			this.CriDamageEnhancedCon = this.CurrentPlayerCharacter.CriDamageEnhancedCon;
			this.CriDamageEnhancedPer = this.CurrentPlayerCharacter.CriDamageEnhancedPer;
			this.CharState = this.CurrentPlayerCharacter.CharState;
			this.Element = this.CurrentPlayerCharacter.Element;
			this.Skill0 = this.CurrentPlayerCharacter.Skill0;
			this.Skill1 = this.CurrentPlayerCharacter.Skill1;
			this.Skill2 = this.CurrentPlayerCharacter.Skill2;
			this.Skill3 = this.CurrentPlayerCharacter.Skill3;
			this.Skill4 = this.CurrentPlayerCharacter.Skill4;
			this.Scale = this.CurrentPlayerCharacter.Scale;
			this.IconHeight = this.CurrentPlayerCharacter.CharactersAttribute.IconHeight;
			this.HitEffect = this.CurrentPlayerCharacter.CharactersAttribute.HitEffect;
			this.DeathEffect = this.CurrentPlayerCharacter.CharactersAttribute.DeathEffect;
			// Must follow the Skill0–Skill4 assignments, because InitSkillCD reads them.
			this.InitSkillCD();
			// When IsActiveItemBuff is false, this enters every queued buff on the new character.
			this.OnItemBuffActive();
			if (this.OnCharacterChanged != null)
			{
				this.OnCharacterChanged(oldCharID, this.CurrentCharacterID);
			}
			// Set after OnCharacterChanged has been raised.
			this.EnabledSkill = Character.AttackType.SkillChangeChar;
		}

		/// <summary>
		/// Reloads base stats after the current character's properties change, then refills HP from
		/// MaxHP once BaseMaxHP is updated.
		/// </summary>
		private void OnCurrentCharacterPropertyChanged()
		{
			this.BaseSpeed = this.CurrentPlayerCharacter.BaseSpeed;
			this.ATKSpeed = this.CurrentPlayerCharacter.ATKSpeed;
			this.BaseMaxHP = this.CurrentPlayerCharacter.BaseMaxHP;
			this.HP = base.MaxHP;
			this.BaseATK = this.CurrentPlayerCharacter.BaseATK;
			this.BaseDEF = this.CurrentPlayerCharacter.BaseDEF;
			this.BaseCriRate = this.CurrentPlayerCharacter.BaseCriRate;
			this.BaseCriDamage = this.CurrentPlayerCharacter.BaseCriDamage;
		}

		public void InitSkillCD()
		{
			// Sets up cooldown entries for the five skill slots plus the switch skill.
			base.InitSkillCDTime(this.Skill0);
			base.InitSkillCDTime(this.Skill1);
			base.InitSkillCDTime(this.Skill2);
			base.InitSkillCDTime(this.Skill3);
			base.InitSkillCDTime(this.Skill4);
			base.InitSkillCDTime(this.SkillChangeChar);
		}

		public bool ForcedChangeChar(ulong charID)
		{
			if (!this.PlayerCharacters.ContainsKey(charID) || this.CurrentCharacterID == charID)
			{
				return false;
			}
			ulong currentCharacterID = this.CurrentCharacterID;
			this.CurrentCharacterID = charID;
			this.CharacterChanged(currentCharacterID, this.CurrentCharacterID);
			return true;
		}

		public void AddItemBuff(int buffID)
		{
			// IDs of 0 or below are ignored. The buff is only queued and has no effect until
			// OnItemBuffActive runs.
			if (buffID > 0)
			{
				BuffState current = new BuffState(buffID, 0f);
				this._itemBuffs.Add(current);
			}
		}

		public void OnItemBuffActive()
		{
			// Acts as a toggle. If the buffs are inactive, every queued buff is entered and the
			// flag is set. If they are already active, ClearItemBuffs leaves and discards them
			// all. With an empty list, nothing happens.
			if (this._itemBuffs.Count > 0)
			{
				if (!this.IsActiveItemBuff)
				{
					for (int i = 0; i < this._itemBuffs.Count; i++)
					{
						this._itemBuffs[i].OnEnterState(this);
					}
					this.IsActiveItemBuff = true;
					return;
				}
				this.ClearItemBuffs();
			}
		}

		public void ClearItemBuffs()
		{
			if (this._itemBuffs.Count > 0)
			{
				for (int i = 0; i < this._itemBuffs.Count; i++)
				{
					this._itemBuffs[i].OnLeaveState(this);
				}
				// The list is emptied, so the buffs must be added again through AddItemBuff before
				// they can be reapplied.
				this._itemBuffs.Clear();
				this.IsActiveItemBuff = false;
			}
		}

		/// <summary>
		/// Unlike the property handler, this takes HP from the character rather than refilling it
		/// to MaxHP.
		/// </summary>
		private void OnCurrentCharacterLevelChanged()
		{
			this.LV = this.CurrentPlayerCharacter.LV;
			this.HP = this.CurrentPlayerCharacter.HP;
			this.BaseMaxHP = this.CurrentPlayerCharacter.BaseMaxHP;
			this.BaseATK = this.CurrentPlayerCharacter.BaseATK;
			this.BaseDEF = this.CurrentPlayerCharacter.BaseDEF;
			this.BaseCriRate = this.CurrentPlayerCharacter.BaseCriRate;
			this.BaseCriDamage = this.CurrentPlayerCharacter.BaseCriDamage;
		}

		/// <summary>
		/// Empty hook for subclasses; the StageExp setter calls it with the change.
		/// </summary>
		protected virtual void OnStageExpChanged(ulong variation)
		{
		}

		public virtual void ClearAllCharCDTimes()
		{
			this._CharCDTimes.Clear();
		}

		/// <summary>
		/// Returns null when the character has no cooldown entry.
		/// </summary>
		public virtual CharacterCDTimeState GetCharCDTime(ulong charID)
		{
			CharacterCDTimeState result = null;
			this._CharCDTimes.TryGetValue(charID, out result);
			return result;
		}

		/// <summary>
		/// Updates Duration on an existing entry or creates a new one, and returns true in both
		/// cases.
		/// </summary>
		public virtual bool SetCharCDTime(ulong charID, float cdTime)
		{
			CharacterCDTimeState characterCDTimeState = null;
			if (this._CharCDTimes.TryGetValue(charID, out characterCDTimeState))
			{
				characterCDTimeState.Duration = cdTime;
			}
			else
			{
				characterCDTimeState = new CharacterCDTimeState(charID, cdTime);
				this._CharCDTimes[charID] = characterCDTimeState;
			}
			return true;
		}

		public override int GetSkillID(Character.AttackType atkType)
		{
			// The switch attack type resolves to SkillChangeChar; all others defer to the base
			// mapping.
			if (atkType == Character.AttackType.SkillChangeChar)
			{
				return this.SkillChangeChar;
			}
			return base.GetSkillID(atkType);
		}

		public override string ToString()
		{
			// Debug text listing name, attack, defence and HP figures with their base and
			// enhancement parts.
			return string.Concat(new object[]
			{
				"Player Name = ",
				this.Name,
				" ATK = ",
				this.ATK,
				" BaseATK = ",
				this.BaseATK,
				" ATKEnhancedPer = ",
				this.ATKEnhancedPer,
				" ATKEnhancedCon ",
				this.ATKEnhancedCon,
				" DEF ",
				this.DEF,
				" BaseDEF ",
				this.BaseDEF,
				" DEFEnhancedPer ",
				this.DEFEnhancedPer,
				" DEFEnhancedCon ",
				this.DEFEnhancedCon,
				" HP ",
				this.HP,
				" BaseMaxHP ",
				this.BaseMaxHP,
				" MaxHP ",
				this.MaxHP,
				" HPEnhancedPer ",
				this.HPEnhancedPer,
				" HPEnhancedCon ",
				this.HPEnhancedCon
			});
		}

		/// <summary>
		/// Raised by AddCharacter with the new character's ID.
		/// </summary>
		public delegate void CharacterAddedDelegate(ulong characterID);

		/// <summary>
		/// Raised at the end of CharacterChanged; the old ID is 0 on the first selection.
		/// </summary>
		public delegate void CharacterChangedHanler(ulong oldCharacterID, ulong characterID);

		public delegate void EquipChangedDelegate();

		/// <summary>
		/// Raised by the StagePoint setter with the new total.
		/// </summary>
		public delegate void StagePointChangedHandler(ulong money);
	}
}
