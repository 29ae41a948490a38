/*
 * Client-side player character for PVE team play. Init fills its stats and skill IDs from a
 * PlayerCharacter record and folds in a buff chosen by AI type. InitBehavior, which needs Init to
 * have run first, then builds the behaviour tree and one skill tree and cooldown per skill.
 * Changing the target notifies the old and new targets and the aggro manager, and TraceTarget lets
 * a non-leader chase only while the team leader is within its enabled skill's range of the team
 * target. A static flag and event carry the auto-control setting for every instance.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.Class;

using Logger = Zenlebex.Framework.Logging.CommonLogger;
using UnityEngine;

public class ClientPVEPlayer : ClientCharacter
{
    /// <summary>
    /// One generator is shared by every instance, so each new player draws its id from the same
    /// sequence.
    /// </summary>
    private static GUidGenerator _guid = new GUidGenerator();

    public ClientPVEPlayer()
        : base()
    {
        _id = _guid.NewGuid();
    }

    public delegate void OnSetTargetDef(Actor source, Actor target);
    public OnSetTargetDef OnSetTarget;

    public static System.Action OnAutoControlChanged;
    private static bool _enableAutoControl = false;
    /// <summary>
    /// Static, so the setting covers all players at once; the setter raises OnAutoControlChanged on
    /// every assignment, even when the value is unchanged.
    /// </summary>
    public static bool EnableAutoControl
    {
        get { return _enableAutoControl; }
        set { 
			_enableAutoControl = value;
			if(null != OnAutoControlChanged)OnAutoControlChanged();
		}
    }

    private uint _id;
    public uint PVPPlayerID { get { return _id; } }
    private AITypeEnum _aiType;
    public AITypeEnum AIType { get { return _aiType; } }

    public override bool IsEnemy
    {
        get;
        set;
    }

    public override bool IsDead
    {
        get;
        set;
    }

    public override bool IsTracing
    {
        get
        {
            return base.IsTracing;
        }
        set
        {
            base.IsTracing = value;
        }
    }

    public override bool IsLeader
    {
        get;
        set;
    }

    public override float PathRange
    {
        get;
        set;
    }

    private PlayerCharacter _charInfo;
    public PlayerCharacter CharInfo
    {
        get { return _charInfo; }
        set {
            // A null record, or one without attribute data, is only stored here, so that Init
            // can refuse it.
            if (_charInfo != value)
            {
                _charInfo = value;
                // CharacterAttribute follows the record and becomes null with it, while
                // AttributeID is only written when attribute data exists and otherwise keeps its
                // previous value.
                CharacterAttribute = _charInfo != null ? _charInfo.CharactersAttribute : null;
                if (CharacterAttribute != null)
                    AttributeID = CharacterAttribute.UID;
            }
        }
    }

    public CharactersAttributeData CharacterAttribute { get; private set; }

    public override Actor Target 
    { 
        get 
        { 
            return base.Target;
        }
        set
        {
            // A dead actor is refused with an error and the current target stays in place.
            if (value != null && value.IsDead)
            {
                Logger.Error("cannot set dead be target !!!!!!!");
                return;
            }
            // The old target is released before the new one is stored; assigning null stops after
            // this, with no aggro update and no OnSetTarget event.
            if (Target != null)
                Target.OnDisTargeted(this);
            base.Target = value;
            if (Target != null)
            {
                Target.OnTargeted(this);
                AggroManager.Instance.SetAggroTarget(this, value);
				if(OnSetTarget != null)
					OnSetTarget(this, value);
            }
        }
    }
    /// <summary>
    /// Amounts AddAIBuff added to the record, kept so RemoveAIBuff can subtract exactly them; the
    /// *Add fields go into the EnhancedCon totals and the *Plus fields into the EnhancedPer totals.
    /// </summary>
    private int _atkAdd = 0;
    private int _atkPlus = 0;
    private int _defAdd = 0;
    private int _defPlus = 0;
    private int _hpAdd = 0;
    private int _hpPlus = 0;

    public override bool Init(PlayerCharacter charInfo,  AITypeEnum aiType)
    {
        _aiType = aiType;
        CharInfo = charInfo;
        // The record is stored before Reset and checked only after it, so a refused record still
        // leaves the actor reset and CharInfo assigned.
        this.Reset();
        // init 
        if(_charInfo == null || _charInfo.CharactersAttribute == null)
            return false;
        // OnPVPPlayerDeath removes this handler again, so it runs at most once per subscription.
        DeathHandler += OnPVPPlayerDeath;          

        Skill0 = _charInfo.Skill0;
        Skill1 = _charInfo.Skill1;
        Skill2 = _charInfo.Skill2;
        Skill3 = _charInfo.Skill3;
        Skill4 = _charInfo.Skill4;


        // Other AI types get no buff. The buff is applied to the record and CalculateAbility runs
        // before the stats below are copied, so the Base values read the record after that
        // recalculation.
        switch (_aiType)
        { 
            case AITypeEnum.Attack:
                this.AddAIBuff(10000040);
                break;
            case AITypeEnum.Defence:
                AddAIBuff(10000041);
                break;
            case AITypeEnum.Support:
                AddAIBuff(10000042);
                break;
        }

        Name = _charInfo.Name;
        ATKSpeed = _charInfo.ATKSpeed;
        LV = _charInfo.LV;
        HP = _charInfo.HP;
        BaseMaxHP = _charInfo.MaxHP;
        BaseATK = _charInfo.ATK;
        BaseDEF = _charInfo.DEF;
        BaseCriRate = _charInfo.CriRate;
        BaseCriDamage = _charInfo.CriDamage;

        // Fixed at 5 for every player, whatever the record holds.
        VisualRange = 5;


        Scale = _charInfo.Scale;

        IconHeight = _charInfo.CharactersAttribute.IconHeight;
        CollisionType = _charInfo.CharactersAttribute.CollisionType;

        BaseSpeed = _charInfo.Speed;
        HitEffect = _charInfo.CharactersAttribute.HitEffect;
        DeathEffect = _charInfo.CharactersAttribute.DeathEffect;

        return true;
    }

    public override void InitBehavior()
    {
        // Relies on Skill0 to Skill4 having been set by Init; AddSkill gives each distinct skill
        // id its own tree and cooldown.
        _behaviorTree = new PlayerBehaviorTree(this);

        // init skill DB
        AddSkill(Skill0);
        AddSkill(Skill1);
        AddSkill(Skill2);
        AddSkill(Skill3);
        AddSkill(Skill4);
    }

    public override bool TraceTarget()
    {
        if (!IsLeader)
        {
            // For a non-leader, the gap between leader and team target is their centre distance
            // minus each one's CollisionParam2; with a distance of 10 and params 1 and 2 the gap
            // is 7, and if the leader's enabled skill has SkillDistance 6 the follower does not
            // trace.
            var leader = GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].Character;
            var dis = Vector3.Distance(leader.Position, GameNetwork.PVETeam.TeamTarget.Position) - leader.CollisionAttribute.CollisionParam2 - GameNetwork.PVETeam.TeamTarget.CollisionAttribute.CollisionParam2;
            var skill = SkillAttributeData.GetSkillAttribute(GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].GetSkillID(GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].EnabledSkill));
            if(dis > skill.SkillDistance) return false;
            else return base.TraceTarget();
        }
        else return base.TraceTarget();
    }

    /// <summary>
    /// Resets the tree of the currently enabled skill, falls back to SkillAttack0, then resets the
    /// main tree and drops its sub-trees.
    /// </summary>
    public virtual void StopSkill()
    {
        int SkillID = GetSkillID(EnabledSkill);
        BehaviorTree skillBT;
        if (_skillBTs.TryGetValue(SkillID, out skillBT))
        {
            skillBT.Reset();
        }
        EnabledSkill = AttackType.SkillAttack0;
        if (null != _behaviorTree)
        {
            _behaviorTree.Reset();
            _behaviorTree.SubBehaviorTrees.Clear();
        }
    }

    public override void StopBehavior()
    {
        if (null != _behaviorTree)
        {
            _behaviorTree.Reset();
        }
        base.StopBehavior();
    }

    public override void InitPlayer()
    {
        // HP is set from MaxHP only after the base init, so the player starts at full health; only
        // buff states are cleared here, whereas Revive clears all states.
        base.InitPlayer();

        HP = MaxHP;
        IsDead = false;
        this.ActorStateManager.ClearAllBuffState();
        StopBehavior();
        IsMotionPlaying = false;
    }

    public void Revive()
    {
        // All states are cleared before cooldowns and the record are reset, then HP is refilled
        // and behaviour stopped.
        ActorStateManager.ClearAllStates();
        InitChar();
        HP = MaxHP;
        IsDead = false;
        ActorStateManager.ClearAllBuffState();
        StopBehavior();
    }

    private void InitChar()
    {
        // Needs CharInfo set; zeroes the skill cooldowns and the cooldown kept under the
        // character's CharacterID before resetting the record.
        InitSkillCD();
        SetCharCDTime(CharInfo.CharacterID, 0);

        CharInfo.Reset();
    }

    #region Skill

    private void AddSkill(int skill)
    {
        // If two slots hold the same skill id, the second only logs a warning and its tree and
        // cooldown are not set up again.
        if (!_skillBTs.ContainsKey(skill))
        {
            InitSkillBT(skill);
            InitSkillCDTime(skill);
        }
        else
        {
            Logger.Warn("[PVPPlayer::_AddSkill] skill " + skill + " is already exist!");
        }
    }

    #endregion Skill
     
    #region Event

    private void OnPVPPlayerDeath(Actor source, Actor target)
    {
        // Unsubscribes itself so a later death needs a fresh subscription from Init.
        DeathHandler -= OnPVPPlayerDeath;
    }

	#region aibuff
	private void AddAIBuff(int buffID)
    {
        // For ATK and DEF the percentage value is applied whenever the flat value is zero, even if
        // it is zero too.
        var data = BuffsAttributeData.Data[buffID];
		if(data.ATKAdd != 0)
		{
			_atkAdd = data.ATKAdd;
			_charInfo.ATKEnhancedCon += _atkAdd;
		}
		else
		{
			_atkPlus = data.ATKPlus;
			_charInfo.ATKEnhancedPer += _atkPlus;
		}
        if (data.DEFAdd != 0)
		{
			_defAdd = data.DEFAdd;
			_charInfo.DEFEnhancedCon += _defAdd;
		}
		else
		{
			_defPlus = data.DEFPlus;
			_charInfo.DEFEnhancedPer += _defPlus;
		}
		// HP differs from ATK and DEF: the percentage branch runs only when HPPlus is non-zero, so
		// a buff with neither leaves _hpPlus as it was.
		if(data.HPAdd != 0)
		{
			_hpAdd = data.HPAdd;
			_charInfo.HPEnhancedCon += _hpAdd;
		}
		else if(data.HPPlus != 0)
		{
			_hpPlus = data.HPPlus;
			_charInfo.HPEnhancedPer += _hpPlus;
		}
        _charInfo.CalculateAbility();

		Logger.Debug(" PVP Player Add AI BUFF : " + _charInfo.Name + "ATK " + _charInfo.ATK + " DEF " + _charInfo.DEF + " HP " + _charInfo.HP);
    }

    /// <summary>
    /// Subtracts only the non-zero recorded amounts, recalculates the record, then zeroes the
    /// records so a second call changes nothing.
    /// </summary>
    public void RemoveAIBuff()
    {
        if (_atkAdd != 0)
        {
			_charInfo.ATKEnhancedCon -= _atkAdd;
        }
        if (_atkPlus != 0)
        {
			_charInfo.ATKEnhancedPer -= _atkPlus;
        }
        if (_defAdd != 0)
        {
			_charInfo.DEFEnhancedCon -= _defAdd;
        }
        if (_defPlus != 0)
        {
			_charInfo.DEFEnhancedPer -= _defPlus;
        }
		if(_hpAdd != 0)
		{
			_charInfo.HPEnhancedCon -= _hpAdd;
		}
		if(_hpPlus != 0)
		{
			_charInfo.HPEnhancedPer -= _hpPlus;
		}
        _charInfo.CalculateAbility();
        _atkAdd = 0;
        _atkPlus = 0;
        _defAdd = 0;
        _defPlus = 0;
        _hpAdd = 0;
        _hpPlus = 0;
    }
	#endregion aibuff

    #endregion Event
}
