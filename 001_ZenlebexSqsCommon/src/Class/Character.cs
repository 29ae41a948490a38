/*
 * Models a combat character on top of Actor. Stats are derived from base values plus flat and
 * per-ten-thousand bonuses, and per-skill behavior trees and cooldown records are keyed by skill
 * ID. Nested lock counters gate movement, rotation, actions and invincibility, and each update
 * runs the main behavior tree only while the character is alive and unlocked for action. A bullet
 * hit flows from OnHit through TotalAtk to Hurt, which clamps HP and raises OnHurt, then leads to
 * death, knockback or a chance-based buff.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AI;
using Action = Zenlebex.Sqs.Common.AI.Action;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

namespace Zenlebex.Sqs.Common.Class
{
    public class Character : Actor
    {
        public enum BehaviourTreeMsgType
        {
            CheckSkillDistance = 0,
            CheckUseSkill = 1,
            TargetChanged = 2,
        }

        public enum AttackType
        {
            SkillAttack0 = 0,
            SkillAttack1 = 1,
            SkillAttack2 = 2,
            SkillAttack3 = 3,
            SkillAttack4 = 4,
            SkillChangeChar = 5,
        }

        public delegate void HurtHandlerFun(int hpAdded, string hitEffect, bool critical);

        public delegate bool MoveDelegate(Vector3 dest, float stopDistanc);

        public delegate void StopMoveDelegate(bool stopMov, bool stopRot);

        public delegate void ReviveDelegate();

        public delegate bool FacingTargetDelegate(Vector3 dest, float blendTime);

        public delegate BehaviorResult BehaviourTreeMessageDelegate(BehaviourTreeMsgType type, BehaviorTreeStatus behaviorStatus, Action action);

        /// <summary>
        /// Hooks assigned by the host. Every hook invoked in this class is null-checked first, so
        /// an unset hook does nothing, and Move and FacingTarget then return true.
        /// </summary>
        public HurtHandlerFun OnHurtHandler;
        public StopMoveDelegate StopMoveHandler;
        public MoveDelegate MoveHandler;
        public FacingTargetDelegate FacingTargetHandler;
        public ReviveDelegate ReviveHandler;
        public BehaviourTreeMessageDelegate OnBehaviourTreeMessage;

        protected BehaviorTree _behaviorTree;
        /// <summary>
        /// InitSkillBT fills this with Dictionary.Add, so registering the same skill ID twice
        /// throws. Mob.AddSkill therefore checks for the key first.
        /// </summary>
        protected Dictionary<int, BehaviorTree> _skillBTs = new Dictionary<int, BehaviorTree>();
        /// <summary>
        /// InitSkillCDTime starts each record at 0 duration. SetSkillCDTime reuses an existing
        /// record and only changes its Duration.
        /// </summary>
        protected Dictionary<int, CDTimeState> _skillCDs = new Dictionary<int, CDTimeState>();

        /// <summary>
        /// These are nesting counters: each Lock call adds one and each UnLock call removes one,
        /// and the matching Is property stays true while the count is above zero. Two independent
        /// lockers must both release before movement resumes.
        /// </summary>
        private int _moveLock = 0;
        private int _rotLock = 0;
        protected int _actionLock = 0;

        /// <summary>
        /// Number of active daze sources. SetDaze takes or releases locks only on the transitions
        /// from 0 to 1 and from 1 to 0.
        /// </summary>
        private int _dazeCount = 0;

        /// <summary>
        /// A single static generator shared by every character, used for crit rolls and buff rolls.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// Keys are buff types cast to int, as CheckBuffImmunity reads them. Key 99 also suppresses
        /// knockback in OnHit. The values are not read in this class.
        /// </summary>
        public Dictionary<int, int> ImmunityBuffs = new Dictionary<int, int>();
        public string Name { get; set; }
        public float ATKSpeed { get; set; } //(1/s)
        public int LV { get; set; }
        private uint _id = 0;

        public virtual int HP { get; set; }
        public int BaseMaxHP { get; set; }
        public int HPEnhancedPer { get; set; } // 10000/-10000
        public int HPEnhancedCon { get; set; }
        /// <summary>
        /// The per bonus is in ten-thousandths. For example, BaseMaxHP 1000, HPEnhancedCon 200 and
        /// HPEnhancedPer 2500 give 1200 * 1.25 = 1500, and the int cast truncates any fraction.
        /// </summary>
        public int MaxHP
        {
            get
            {
                return (int)((BaseMaxHP + HPEnhancedCon) * (1 + HPEnhancedPer / 10000f));
            }
        }

        /// <summary> 基礎攻擊力 </summary>
        public int BaseATK { get; set; }
        /// <summary> 攻擊力％加成 </summary>
        public int ATKEnhancedPer { get; set; } // 10000/-10000
        /// <summary> 攻擊力加成 </summary>
        public int ATKEnhancedCon { get; set; }
        /// <summary> 攻擊力 = （基礎攻擊力＋攻擊力加成）*（1＋攻擊力％加成） </summary>
        public int ATK
        {
            get
            {
                // Example: BaseATK 100, ATKEnhancedCon 20 and ATKEnhancedPer -5000 give 120 * 0.5
                // = 60.
                return (int)((BaseATK + ATKEnhancedCon) * (1 + ATKEnhancedPer / 10000f));
            }
        }

        /// <summary> 基礎防禦力 </summary>
        public int BaseDEF { get; set; }
        /// <summary> 防禦力％加成 </summary>
        public int DEFEnhancedPer { get; set; } // 10000/-10000
        /// <summary> 防禦力加成 </summary>
        public int DEFEnhancedCon { get; set; }
        /// <summary> 防禦力 = （基礎防禦力＋防禦力加成）*（1＋防禦力％加成） </summary>
        public int DEF
        {
            get
            {
                return (int)((BaseDEF + DEFEnhancedCon) * (1 + DEFEnhancedPer / 10000f));
            }
        }

        /// <summary> 基礎暴擊率 </summary>
        public float BaseCriRate { get; set; }
        /// <summary> 暴擊率％加成 </summary>
        public int CriRateEnhancedPer { get; set; } // 10000/-10000
        /// <summary> 暴擊率加成 </summary>
        public float CriRateEnhancedCon { get; set; }
        /// <summary> 暴擊率(%) = （基礎暴擊率＋暴擊率加成）*（1＋暴擊率加成％加成） </summary>
        public float CriRate
        {
            get
            {
                // TotalAtk compares this against Random.NextDouble, which lies in [0,1), so it
                // acts as a fraction. A value of 0.25 crits about a quarter of the time, and 1 or
                // more always crits.
                return (this.BaseCriRate + this.CriRateEnhancedCon) * (1 + this.CriRateEnhancedPer / 10000f);
            }
        }

        /// <summary> 基礎暴擊傷害 </summary>
        public float BaseCriDamage { get; set; } //(%)
        /// <summary> 暴擊傷害％加成 </summary>
        public int CriDamageEnhancedPer { get; set; } // 10000/-10000
        /// <summary> 暴擊傷害加成 </summary>
        public float CriDamageEnhancedCon { get; set; }
        /// <summary> 暴擊傷害 = （基礎暴擊傷害＋暴擊傷害加成）*（1＋暴擊傷害％加成） </summary>
        public float CriDamage
        {
            get
            {
                // TotalAtk multiplies damage by 1 + CriDamage, so a value of 0.5 makes a crit deal
                // 1.5 times the attack.
                return (this.BaseCriDamage + this.CriDamageEnhancedCon) * (1 + this.CriDamageEnhancedPer / 10000f);
            }
        }

        public float VisualRange { get; set; }
        public CharacterState CharState { get; set; }

        /// <summary>基礎移動速度</summary>
        public float BaseSpeed { get; protected set; } //Ignore ActorState Effecting
        /// <summary>移動速度(%)變量</summary>
        public float SpeedEnhanced { get; set; }
        /// <summary> 實際移動速度 = 基礎移動速度 * (1 + 移動速度變量) </summary>
        public float Speed
        {
            get
            {
                // SpeedEnhanced is a plain fraction, not ten-thousandths. BaseSpeed 5 with -0.4
                // gives 3, and with -1.5 the result of -2.5 is clamped to 0.
                float spd = BaseSpeed * (1 + this.SpeedEnhanced);
                return spd < 0 ? 0 : spd;
            }
        }

        public string HitEffect { get; set; }
        public string DeathEffect { get; set; }

        /// <summary>
        /// Skill IDs for each AttackType slot. An ID of 0 is treated as an empty slot, and both
        /// init methods skip it without logging.
        /// </summary>
        public int Skill0 { get; set; }
        public int Skill1 { get; set; }
        public int Skill2 { get; set; }
        public int Skill3 { get; set; }
        public int Skill4 { get; set; }

        public AttackType EnabledSkill { get; set; }
        public bool EnableAutoSkill { get; set; }
        public float IconHeight { get; set; }

        public bool IsMoveLock
        {
            get { return _moveLock > 0; }
        }

        public bool IsRotLock
        {
            get { return _rotLock > 0; }
        }

        /// <summary>
        /// A public nesting counter that works like the private locks. LockInvincible and
        /// UnLockInvincible adjust it, and Reset zeroes it.
        /// </summary>
        public int InvincibleLock { get; set; }
        public virtual bool IsInvincible()
        {
            return InvincibleLock > 0;
        }

        public bool IsDaze
        {
            get { return _dazeCount > 0; }
        }

        public uint ID
        {
            get
            {
                return _id;
            }
        }

        public Character()
        {
            // Every construction draws a fresh ID from the inherited _guids generator. This
            // includes the default Character that OnHit creates when a bullet has no spawner.
            _id = _guids.NewGuid();
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // The AI tree is skipped while the character is dead or while any action lock is held,
            // for example during a MoveState or a daze.
            if (!IsDead && _behaviorTree != null && IsActionable() )
            {
                _behaviorTree.Update();
            }
        }

        public virtual bool TraceTarget()
        {
            if (Target != null)
            {
                // The stop distance is the sum of both actors' CollisionParam2 values. For
                // example, 0.5 and 0.8 give 1.3.
                float stopTargetDistance = Target.CollisionAttribute.CollisionParam2 + CollisionAttribute.CollisionParam2;
                return Move(Target.Position, stopTargetDistance);
            }
            return false;
        }

        public virtual bool Sprint(float distance, float duration, bool isCloseCollider)
        {
            return ActorStateManager.SetMoveState(MoveState.MoveType.Sprint, distance, duration, isCloseCollider);
        }
        public virtual bool SprintBack(float distance, float duration, bool isCloseCollider)
        {
            return ActorStateManager.SetMoveState(MoveState.MoveType.SprintBack, distance, duration, isCloseCollider);
        }

        public virtual bool Knockback(float distance, float duration)
        {
            // Unlike Sprint, knockback always passes true for the collider flag.
            return ActorStateManager.SetMoveState(MoveState.MoveType.Knockback, distance, duration, true);
        }

        public virtual void InitSkillBT(int skillID)
        {
            // Only IDs with SkillAttributeData get a tree. A null tree from the factory is still
            // stored after the error is logged, so GetSkillBehavior can return null for a known
            // ID.
            if (SkillAttributeData.Data.ContainsKey(skillID))
            {
                BehaviorTree bt = SkillBehaviorData.CreateSkillBehavior(this, skillID);
                if (bt == null)
                    CommonLogger.Error("[Character::InitSkillBT] Failed to Create skill behavior. SkillID:" + skillID);
                _skillBTs.Add(skillID, bt);
            }
            else
            {
                if (skillID != 0)
                    CommonLogger.Error("[Character::InitSkillBT] SkillAttributeData doesn't exist. SkillID:" + skillID);
            }
        }

        public override void StopBehavior()
        {
            // Falls back to the basic attack slot before the base stop runs.
            EnabledSkill = AttackType.SkillAttack0;
            base.StopBehavior();
        }

        /// <summary>
        /// 透過攻擊類型(基礎、技能@)、目標是否提出取得技能ID
        /// </summary>
        /// <param name="atkType">技能類型</param>
        /// <returns>技能ID</returns>
        public virtual int GetSkillID(AttackType atkType)
        {
            var skillId = 0;
            // SkillChangeChar and any unlisted value fall through and return 0, meaning no skill.
            switch (atkType)
            {
                case AttackType.SkillAttack0:
                    skillId = Skill0;
                    break;
                case AttackType.SkillAttack1:
                    skillId = Skill1;
                    break;
                case AttackType.SkillAttack2:
                    skillId = Skill2;
                    break;
                case AttackType.SkillAttack3:
                    skillId = Skill3;
                    break;
                case AttackType.SkillAttack4:
                    skillId = Skill4;
                    break;
            }
            return skillId;
        }

        /// <summary>
        /// 透過攻擊類型(基礎、技能@)、目標是否提出取得技能
        /// </summary>
        /// <param name="atkType">技能類型</param>
        /// <returns>技能</returns>
        public virtual BehaviorTree GetSkillBehavior(AttackType atkType)
        {
            return GetSkillBehavior(GetSkillID(atkType));
        }

        public virtual void InitSkillCDTime(int skillID)
        {
            if (SkillAttributeData.Data.ContainsKey(skillID))
            {
                // Creates a record at 0 duration and replaces any existing one, unlike
                // SetSkillCDTime, which keeps the existing record.
                _skillCDs[skillID] = new CDTimeState(skillID, 0);
            }
            else
            {
                if (skillID != 0)
                    CommonLogger.Error("[Character::InitSkillCDTime] SkillAttributeData doesn't exist. SkillID:" + skillID);
            }
        }

        /// <summary>
        /// 透過技能ID，取得技能
        /// </summary>
        /// <param name="skillID">技能ID</param>
        /// <returns>技能</returns>
        public virtual BehaviorTree GetSkillBehavior(int skillID)
        {
            BehaviorTree value = null;
            _skillBTs.TryGetValue(skillID, out value);
            return value;
        }

        /// <summary>
        /// 清除所有技能CD時間
        /// </summary>
        public virtual void ClearAllSkillCDTimes()
        {
            // Removes the records entirely, so GetSkillCDTime returns null until InitSkillCDTime
            // or SetSkillCDTime creates them again.
            _skillCDs.Clear();
        }

        /// <summary>
        /// 透過攻擊類型(基礎、技能@)、目標是否提出取得技能CD時間
        /// </summary>
        /// <param name="atkType">技能類型</param>
        /// <returns>技能CD時間</returns>
        public virtual CDTimeState GetSkillCDTime(AttackType atkType)
        {
            return GetSkillCDTime(GetSkillID(atkType));
        }

        /// <summary>
        /// 透過技能ID取得技能CD時間
        /// </summary>
        /// <param name="skillID">技能ID</param>
        /// <returns>技能CD時間</returns>
        public virtual CDTimeState GetSkillCDTime(int skillID)
        {
            CDTimeState result = null;
            // Returns null when the ID has no record.
            _skillCDs.TryGetValue(skillID, out result);
            return result;
        }

        /// <summary>
        /// 透過技能ID設定技能CD時間
        /// </summary>
        /// <param name="skillID">技能ID</param>
        /// <returns>執行結果</returns>
        public virtual bool SetSkillCDTime(int skillID)
        {
            // Expects skillID to have a SkillAttributeData entry, whose configured CDTime becomes
            // the new duration.
            return SetSkillCDTime(skillID, SkillAttributeData.Data[skillID].CDTime);
        }

        /// <summary>
        /// 更新技能冷卻時間。若技能存在則更新技能冷卻時間，若技能不存在則新增該技能並設定冷卻時間。
        /// </summary>
        /// <param name="skillID">技能ID</param>
        /// <param name="cdTime">技能冷卻時間</param>
        /// <returns>執行結果</returns>
        protected bool SetSkillCDTime(int skillID, float cdTime)
        {
            CDTimeState state = null;
            if (_skillCDs.TryGetValue (skillID, out state) )
            {
                state.Duration = cdTime;
            }
            else
            {
                state = new CDTimeState(skillID, cdTime);
                _skillCDs[skillID] = state;
            }
            // Always reports success.
            return true;
        }

        public override void OnHitBuff(BulletCommon bullet)
        {
            if (IsDead)
                return;

            //Get buff list
            int buffID = bullet.BulletAttributes.BuffID;
            if (buffID > 0)
            {
                Buff(buffID, bullet);
            }
            base.OnHitBuff(bullet);
        }

        public override void OnHit(BulletCommon bullet)
        {
            if (IsDead)
                return;

            //AttackerID
            Character attacker = null;
            // Spawner is cast to Character. With no spawner, a new Character with default stats is
            // used, which gives ATK 0 and no crit chance.
            if (bullet.Spawner != null)
            {
                attacker = (Character)bullet.Spawner;
            }
            if (attacker == null)
                attacker = new Character();

            SkillAttributeData skill = SkillAttributeData.GetSkillAttribute(bullet.SkillID);
            // An unknown skill ID ends the hit before any damage, events or base handling.
            if (skill == null)
            {
                UnityEngine.Debug.LogError("[Character::OnHit] bullet.skillid(" + bullet.SkillID + ") not found the id.");
                return;
            }
            bool critical = false;

            // Example: attacker ATK 100, no crit, Damage_PType 1.2 and Damage_NType 10 give 130.
            // Against DEF 40, the floor of 90 is 90 damage.
            float totalAtk = TotalAtk(attacker, skill, bullet, out critical);
            int finalDmg = (int)Math.Floor(totalAtk - DEF);
            // Normal bullets, and replacement bullets with a positive BulletDamage, always deal at
            // least 1. A replacement bullet with BulletDamage of 0 or less has any result below 1
            // set to 0, so it deals no damage.
            if (!bullet.BulletAttributes.ReplaceDamage ||
                (bullet.BulletAttributes.ReplaceDamage && bullet.BulletAttributes.BulletDamage > 0)) //自定義Bullet傷害，0 為不扣血
            {
                finalDmg = finalDmg < 1 ? 1 : finalDmg; //傷害最少要為 1 
            }
            else if (finalDmg<1)
            {
                finalDmg = 0;
            }
            // Stored negated so that Hurt can add it to HP directly.
            bullet.RealEffectValue = -finalDmg;

            // An invincible target keeps its HP but still raises OnHurt with the computed value,
            // so hurt handlers still see the hit.
            if (!IsInvincible())
            {
                // causeDeath is false because death is handled just below, which keeps knockback
                // and buffs from being applied to a target that has just died.
                Hurt(bullet.RealEffectValue, bullet, false, critical);
				if (HP <= 0)
				{
					OnDeath (this, bullet);
				}
				else
				{
					// Knockback is skipped when ImmunityBuffs holds key 99 or when the bullet's
					// KnockBack_D is 0.
					if (!ImmunityBuffs.ContainsKey(99) && bullet.BulletAttributes.KnockBack_D != 0)
					{
						ActorStateManager.SetMoveState(MoveState.MoveType.Knockback, bullet.BulletAttributes.KnockBack_D, bullet.BulletAttributes.KnockBack_T, true);
					}

					// The roll is 0 to 99 and is compared with <=. So Probability 30 passes on 31
					// of the 100 values, and 99 or more always passes.
					int iRandValue = (int)(100f * (float)_random.NextDouble());
					if (iRandValue <= bullet.BulletAttributes.Probability)
					{
						int buffID = bullet.BulletAttributes.BuffID;
						if (buffID > 0)
							Buff(buffID, bullet);
					}
				}
            }
            else
            {
                if(bullet != null)
                    OnHurt(bullet.RealEffectValue, bullet.BulletAttributes.HitEffect, critical);
                else
                    OnHurt(bullet.RealEffectValue, null, critical);
            }
            // Base handling runs for every hit that passed the dead check and the unknown-skill
            // check, whether or not damage landed.
            base.OnHit(bullet);
        }

        /// <summary>
        /// A positive HPAdded heals and a negative one damages. HP is clamped to 0..MaxHP and
        /// changes only while it is above 0; for example, HP 50 with -90 becomes 0, and a character
        /// at 0 cannot be healed here. OnHurt fires in every case, while OnDeath fires only when
        /// causeDeath is set and HP ends at 0 or below.
        /// </summary>
        public virtual void Hurt(int HPAdded, BulletCommon bullet, bool causeDeath, bool critical)
        {
            int hp = HP;
            if (hp > 0)
            {
                hp += HPAdded;
                if (hp < 0)
                    hp = 0;
                else if (hp > MaxHP)
                    hp = MaxHP;
                HP = hp;
            }
            
            if (bullet != null)
                OnHurt(HPAdded, bullet.BulletAttributes.HitEffect, critical);
            else
                OnHurt(HPAdded, null, critical);
			if (HP <= 0) 
			{
				if (causeDeath)
					OnDeath (this, bullet);
			}
        }

        public virtual void OnHurt(int hpAdded, string hitEffect, bool critical)
        {
            if (OnHurtHandler != null)
            {
                OnHurtHandler(hpAdded, hitEffect, critical);
            }
        }

        /// <summary>
        /// The result is ATK × crit multiplier × skill rate + skill flat bonus. A ReplaceDamage
        /// bullet swaps the rate for its BulletDamage and drops the flat bonus. Example: ATK 200, a
        /// crit with CriDamage 0.5 and BulletDamage 2 give 200 × 1.5 × 2 = 600. The caller
        /// subtracts DEF.
        /// </summary>
        private float TotalAtk(Character attacker, SkillAttributeData skill, BulletCommon bullet, out bool critical)
        {
            if (attacker == null)
                CommonLogger.Error("[Character::TotalAtk] attacer (" + this.ToString() + ") is null");
            if (skill == null)
                CommonLogger.Error("[Character::TotalAtk] SkillAttributeData is null");

            float skilldmg_rate_type = skill.Damage_PType; //技能乘法倍率
            int skilldmg_mins_type = skill.Damage_NType; //技能加法倍率
            if (bullet.BulletAttributes.ReplaceDamage)
            {
                skilldmg_rate_type = bullet.BulletAttributes.BulletDamage;
                skilldmg_mins_type = 0;
            }

            float totalAtk = 0;

            float critagain = 1.0f;

            // When CriRate is 0 or below, no random number is drawn and the hit never crits.
            if (attacker.CriRate > 0)
            {
                critical = (attacker.CriRate > (float)_random.NextDouble());
                if (critical)
                {
                    critagain = 1.0f + attacker.CriDamage;
                }
            }
            else
            {
                critical = false;
            }

            //疊加其他加or減成(依照類型)
            totalAtk = attacker.ATK * critagain * skilldmg_rate_type + skilldmg_mins_type;

            return totalAtk;
        }

        public virtual void OnRevive()
        {
           // Only a character at 0 HP or below is revived, and it returns to full MaxHP. A living
           // character is left unchanged and ReviveHandler is not called.
           if(HP <= 0)
           {
               HP = MaxHP;
               this.IsDead = false;
				
				if(ReviveHandler != null)
				{
					this.ReviveHandler();
				}
           }
       }
 
        //啟動模式
        public virtual bool Move(Vector3 dest, float stopDistance)
        {
            // A held move lock refuses the move. With no MoveHandler, the move reports success
            // without doing anything.
            if (IsMoveLock)
                return false;
			
			if (MoveHandler != null)
            {
                // Any playing motion state is cleared before control is handed to the host.
                if (this.IsMotionPlaying)
                {
                    ActorStateManager.ClearMotionState();
                }
                return MoveHandler(dest, stopDistance);
            }
            return true;
        }
        //暫停模式
        public virtual void StopMove(bool stopMov, bool stopRot)
        {
            if (StopMoveHandler != null)
            {
                StopMoveHandler(stopMov, stopRot);
            }
        }

        public virtual bool FacingTarget(Vector3 target, float blendTime)
        {
            if (FacingTargetHandler != null)
            {
                return FacingTargetHandler(target, blendTime);
            }
            return true;
        }

        /// <summary>
        /// Each call also stops movement, but not rotation. Every call must be matched by
        /// UnLockMove.
        /// </summary>
        public bool LockMove()
        {
            _moveLock++;
            StopMove(true, false);
            return true;
        }

        public bool UnLockMove()
        {
            // Releases one level. Movement is allowed again only after every level has been
            // released.
            _moveLock--;
            return true;
        }

        public bool LockRotation()
        {
            _rotLock++;
            return true;
        }

        public bool UnLockRotation()
        {
            _rotLock--;
            return true;
        }

        public bool LockAction()
        {
            _actionLock++;
            return true;
        }

        public bool UnLockAction()
        {
            _actionLock--;
            return true;
        }

        public virtual bool IsActionable()
        {
            // Returns false while any action lock is held. OnUpdate uses this to pause the AI
            // tree.
            return _actionLock <= 0;
        }

        public bool LockInvincible()
        {
            InvincibleLock += 1;
            return true;
        }

        public bool UnLockInvincible()
        {
            InvincibleLock -= 1;
            return true;
        }


        /// <summary>
        /// Counts nested dazes. The first daze stops behavior and takes one move, action and
        /// rotation lock, further dazes only raise the count, and the set of locks is released when
        /// the count returns to 0. Calls must be paired: two daze-on calls followed by one daze-off
        /// call leave the character dazed.
        /// </summary>
        public void SetDaze(bool daze)
        {
            if (daze)
            {
                if (_dazeCount == 0)
                {
                    StopBehavior();
                    LockMove();
                    LockAction();
                    LockRotation();
                }
                _dazeCount++;
            }
            else
            {
                _dazeCount--;
                if (_dazeCount == 0)
                {
                    UnLockMove();
                    UnLockRotation();
                    UnLockAction();
                }
            }
        }

        protected override void Reset()
        {
            // Sets every counter straight to zero and clears immunities and the dead flag, instead
            // of unwinding individual locks.
            base.Reset();
            _actionLock = 0;
            _moveLock = 0;
            _rotLock = 0;
            InvincibleLock = 0;
            _dazeCount = 0;
            ImmunityBuffs.Clear();
            this.IsDead = false;
        }

        public override void EnterState(BaseState state)
        {
            // A WaitingState takes the locks its flags request, and a MoveState takes an action
            // lock. LeaveState releases the same set by reading the same flags, so the flags must
            // stay unchanged while the state is active.
            if (state is WaitingState)
            {
                WaitingState waitingState = (WaitingState)state;
                if (waitingState.LockMove)
                    LockMove();
                if (waitingState.LockRot)
                    LockRotation();
            }
            else if (state is MoveState)
            {
                MoveState moveState = (MoveState)state;
                LockAction();
            }
            base.EnterState(state);
        }

        public override void LeaveState(BaseState state)
        {
            if (state is WaitingState)
            {
                WaitingState waitingState = (WaitingState)state;
                if (waitingState.LockMove)
                    UnLockMove();
                if (waitingState.LockRot)
                    UnLockRotation();
            }
            else if (state is MoveState)
            {
                MoveState moveState = (MoveState)state;
                UnLockAction();
            }
            base.LeaveState(state);
        }

        public override bool Buff(int buffID)
        {
            if (CheckBuffImmunity(buffID))
                return false;
            return base.Buff(buffID);
        }

        public override bool Buff(int buffID, BulletCommon bullet)
        {
            if (CheckBuffImmunity(buffID))
                return false;
            return base.Buff(buffID, bullet);
        }

        /// <summary>
        /// Reports immunity when the buff's Type is a key in ImmunityBuffs, and both Buff overloads
        /// then refuse the buff. buffID must exist in BuffsAttributeData.
        /// </summary>
        bool CheckBuffImmunity(int buffID)
        {
            return ImmunityBuffs.ContainsKey((int)BuffsAttributeData.Data[buffID].Type);
        }
    }
}
