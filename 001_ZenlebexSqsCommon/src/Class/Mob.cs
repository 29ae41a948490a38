/*
 * Configures an enemy character from MobsAttributeData. SetAttribute looks up the record, resets
 * the Character state, copies the stats, then builds the AI tree and the skill trees. Setting
 * Target to a non-null value notifies OnSetTargetHandle before storing it, and StopBehavior also
 * resets the AI tree.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.AI;

namespace Zenlebex.Sqs.Common.Class
{
    public class Mob : Character
    {
        private bool _isBoss;
        public System.Action<Actor> OnSetTargetHandle;

        public bool IsBoss
        {
            get { return _isBoss; }
            set { _isBoss = value; }
        }

        public MobsAttributeData MobData { get; private set; }

        public override Actor Target
        {
            get { return base.Target; }
            set
            {
                if ( value != null )
                    if ( this.OnSetTargetHandle != null )
                        this.OnSetTargetHandle(value);

                base.Target = value;
            }
        }

        public override void SetAttribute(uint attrID)
        {
            // AttributeID and the alive flag are set even when the lookup fails, which leaves
            // every other stat as it was.
            IsDead = false;
            this.AttributeID = attrID;
            if (BaseData<uint, MobsAttributeData>.Data.ContainsKey(attrID))
            {
                MobData = BaseData<uint, MobsAttributeData>.Data[attrID];
            }
            else
            {
                CommonLogger.Error("[Mob::Mob] Mob(" + attrID + ")'s attribute data not exist!!");
                return;
            }

            // Reset runs before the copy so that locks, daze, immunities and the dead flag start
            // clear. HP is set from MaxHP only after BaseMaxHP has been copied.
            Reset();

            // The four table slots UseSkill1 to UseSkill4 map to Skill0 to Skill3. Skill4 is not
            // set here.
            Skill0 = (int)MobData.UseSkill1;
            Skill1 = (int)MobData.UseSkill2;
            Skill2 = (int)MobData.UseSkill3;
            Skill3 = (int)MobData.UseSkill4;
            Name = MobData.Name;
            ATKSpeed = MobData.Atk_Speed;
            LV = MobData.Lv;
            BaseMaxHP = MobData.MaxHp;
            HP = MaxHP;
            BaseATK = MobData.Atk;
            BaseDEF = MobData.Def;
            BaseCriRate = MobData.CriRate;
            BaseCriDamage = MobData.CriDmg;
            VisualRange = MobData.VisualRange;
            CollisionType = MobData.CollisionType;
            BaseSpeed = MobData.Speed;
            HitEffect = MobData.HitEffect;
            DeathEffect = MobData.DeathEffect;
            Scale = MobData.Scale;
            this.IconHeight = MobData.IconHeight;

            InitBehavior();
        }

        private void InitBehavior()
        {
            _behaviorTree = AIBehaviorData.CreateAIBehavior(this, MobData.BehaviorTree.ToString() );
            // Skill trees are cleared and rebuilt on each setup. Cooldown records are overwritten
            // per skill by InitSkillCDTime.
            _skillBTs.Clear();

            AddSkill((int)Skill0);
            AddSkill((int)Skill1);
            AddSkill((int)Skill2);
            AddSkill((int)Skill3);
            // Custom skills are added after the four slots. An ID that was already added only
            // produces a warning.
            if (MobData.CustomSkills != null)
            {
                for(int iCount=(int)MobData.CustomSkills.Count,i=0; i<iCount; i++)
                {
                    AddSkill((int)MobData.CustomSkills[i]);
                }
            }
        }

        public override void StopBehavior()
        {
            if (_behaviorTree != null)
            {
                _behaviorTree.Reset();
            }
            base.StopBehavior();
        }

        private void AddSkill(int skill)
        {
            // Guards InitSkillBT, whose Dictionary.Add would throw on a repeated ID. A slot of 0
            // is never stored, so repeated zeros produce no warning.
            if (!_skillBTs.ContainsKey(skill))
            {
                this.InitSkillBT(skill);
                this.InitSkillCDTime(skill);
            }
            else
            {
                CommonLogger.Warn("[Mob::_AddSkill] skill " + skill + " is already exist!");
            }
        }
    }
}
