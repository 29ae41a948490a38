using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// The follower a scanned card summons: a character made from the card's character data that
/// fights beside the team on a FollowerBehaviorTree.
/// </summary>
public class ClientFollower : Character
{
    private PlayerCharacter _charInfo;

    public ClientFollower(PlayerCharacter charInfo)
    {
        CharInfo = charInfo;
    }

    /// <summary>
    /// Setting it rebuilds the follower from the new character: stats, skills and behaviour.
    /// </summary>
    public PlayerCharacter CharInfo
    {
        get { return _charInfo; }
        set
        {
            _charInfo = value;
            Init();
        }
    }

    public CharactersAttributeData CharacterAttribute
    {
        get { return _charInfo.CharactersAttribute; }
    }

    /// <summary>
    /// Gives the follower the skill as its fifth skill and uses it next.
    /// </summary>
    public void EnableSkill(int skillID)
    {
        AddSkill(skillID);
        Skill4 = skillID;
        EnabledSkill = AttackType.SkillAttack4;
    }

    private void Init()
    {
        Reset();
        AttributeID = _charInfo.CharactersAttribute.UID;
        Skill0 = _charInfo.Skill0;
        Skill1 = _charInfo.Skill1;
        Skill2 = _charInfo.Skill2;
        Skill3 = _charInfo.Skill3;
        Skill4 = _charInfo.Skill4;
        Name = _charInfo.Name;
        ATKSpeed = _charInfo.ATKSpeed;
        LV = _charInfo.LV;
        BaseMaxHP = _charInfo.MaxHP;
        HP = MaxHP;
        BaseATK = _charInfo.ATK;
        BaseDEF = _charInfo.DEF;
        BaseCriRate = _charInfo.CriRate;
        BaseCriDamage = _charInfo.CriDamage;
        VisualRange = 5;
        Scale = _charInfo.Scale;
        IconHeight = _charInfo.CharactersAttribute.IconHeight;
        CollisionType = _charInfo.CharactersAttribute.CollisionType;
        BaseSpeed = _charInfo.Speed;
        HitEffect = _charInfo.CharactersAttribute.HitEffect;
        DeathEffect = _charInfo.CharactersAttribute.DeathEffect;

        _behaviorTree = new FollowerBehaviorTree(this);
        _skillBTs.Clear();
        AddSkill(Skill0);
        AddSkill(Skill1);
        AddSkill(Skill2);
        AddSkill(Skill3);
        AddSkill(Skill4);
    }

    private void AddSkill(int skillID)
    {
        if (!_skillBTs.ContainsKey(skillID))
        {
            InitSkillBT(skillID);
            InitSkillCDTime(skillID);
        }
    }
}
