/*
 * Client-side player character with its own AI, built from a PlayerCharacter record. Init copies
 * stats and skill IDs and applies one buff picked by AI type; InitBehavior, called after it,
 * creates a PVP behaviour tree plus a skill tree and cooldown per skill. A target change only
 * records the target and informs the aggro manager, and on death the player unsubscribes and asks
 * the stage manager to check PVP survivors.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.Class;

using Logger = Zenlebex.Framework.Logging.CommonLogger;
using UnityEngine;

/// <summary>
/// 有独立AI的角色都使用这个类
/// </summary>
public class ClientPVPPlayer : ClientCharacter
{
    /// <summary>
    /// Static and shared, so ids come from one sequence across all instances.
    /// </summary>
    private static GUidGenerator _guid = new GUidGenerator();

    public ClientPVPPlayer() : base()
    {
        _id = _guid.NewGuid();
    }

    private uint _id;
    public uint PVPPlayerID { get { return _id; } }
    private AITypeEnum _aiType;
    public AITypeEnum AIType { get { return _aiType; } }

    /// <summary>
    /// A plain public field defaulting to false; nothing in this class sets it.
    /// </summary>
    public bool IsEnemy = false;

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
                // CharacterAttribute becomes null together with the record, but AttributeID is
                // left unchanged when there is no attribute data.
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
            // A dead actor is rejected with an error and the existing target is kept.
            if (value != null && value.IsDead)
            {
                Logger.Error("cannot set dead be target !!!!!!!");
                return;
            }

            // Neither the old nor the new target is notified here; only a non-null target reaches
            // the aggro manager.
            base.Target = value;

            if (base.Target != null)
                AggroManager.Instance.SetAggroTarget(this, value);
        }
    }
    /// <summary>
    /// Record of what AddAIBuff added to the record's EnhancedCon (*Add) and EnhancedPer (*Plus)
    /// totals, used by RemoveAIBuff to undo it.
    /// </summary>
    private int _atkAdd = 0;
    private int _atkPlus = 0;
    private int _defAdd = 0;
    private int _defPlus = 0;
    private int _hpAdd = 0;
    private int _hpPlus = 0; 
    public override bool Init(PlayerCharacter charInfo, AITypeEnum aiType)
    {
        _aiType = aiType;
        CharInfo = charInfo;
        // Reset runs before the record is validated, so a refused record still resets the actor
        // and stays stored in CharInfo.
        this.Reset();
        // init 
        if(_charInfo == null || _charInfo.CharactersAttribute == null)
            return false;
        DeathHandler += OnPVPPlayerDeath;          

        Skill0 = _charInfo.Skill0;
        Skill1 = _charInfo.Skill1;
        Skill2 = _charInfo.Skill2;
        Skill3 = _charInfo.Skill3;
        Skill4 = _charInfo.Skill4;


        // AI types outside these three get no buff; the buff changes the record before the stats
        // below are read from it.
        switch (_aiType)
        { 
            case AITypeEnum.Attack:
                AddAIBuff(10000040);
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

        // Same fixed range for every player.
        VisualRange = 5;


        Scale = _charInfo.Scale;

        IconHeight = _charInfo.CharactersAttribute.IconHeight;
        CollisionType = _charInfo.CharactersAttribute.CollisionType;

        BaseSpeed = _charInfo.Speed;
        HitEffect = _charInfo.CharactersAttribute.HitEffect;
        DeathEffect = _charInfo.CharactersAttribute.DeathEffect;

        return true;
    }

    /// <summary>
    /// Must follow Init, because it reads Skill0 to Skill4.
    /// </summary>
    public void InitBehavior()
    {
        _behaviorTree = new PVPBehaviorTree(this);
       
        // init skill DB
        AddSkill(Skill0);
        AddSkill(Skill1);
        AddSkill(Skill2);
        AddSkill(Skill3);
        AddSkill(Skill4);
    }

    public override void StopBehavior()
    {
        if (null != _behaviorTree)
        {
            _behaviorTree.Reset();
        }
        base.StopBehavior();
    }

    #region Skill

    private void AddSkill(int skill)
    {
        // A repeated skill id only logs a warning and keeps the first setup.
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
        DeathHandler -= OnPVPPlayerDeath;
        // The handler is removed first, so CheckPVPAlive is reached once per subscription.
        StageManager.Instance.CheckPVPAlive(this);
    }

    #region aibuff
    private void AddAIBuff(int buffID)
    {
        var data = BuffsAttributeData.Data[buffID];
        // A zero flat ATK or DEF value selects the percentage value, which is added even when it
        // is zero.
        if (data.ATKAdd != 0)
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
        // For HP the percentage branch needs HPPlus to be non-zero.
        if (data.HPAdd != 0)
        {
            _hpAdd = data.HPAdd;
            _charInfo.HPEnhancedCon += _hpAdd;
        }
        else if (data.HPPlus != 0)
        {
            _hpPlus = data.HPPlus;
            _charInfo.HPEnhancedPer += _hpPlus;
        }
        _charInfo.CalculateAbility();

        Logger.Debug(" PVP Player Add AI BUFF : " + _charInfo.Name + "ATK " + _charInfo.ATK + " DEF " + _charInfo.DEF + " HP " + _charInfo.HP);
    }

    /// <summary>
    /// Only non-zero records are subtracted; they are zeroed afterwards, so repeating the call has
    /// no effect.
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
        if (_hpAdd != 0)
        {
            _charInfo.HPEnhancedCon -= _hpAdd;
        }
        if (_hpPlus != 0)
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
