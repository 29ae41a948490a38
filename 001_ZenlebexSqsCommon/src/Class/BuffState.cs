/*
 * A timed state that applies one buff from BuffsAttributeData to a Character. Init looks the buff
 * up and marks it ready; OnEnterState adds attack, defence, speed and critical bonuses, records
 * each amount, counts immunity, and applies daze, invincibility, purify and, for buffs without a
 * Dot interval, a one-off HP change. OnUpdateState applies the periodic HP change while the buff's
 * own life time lasts, and OnLeaveState subtracts the recorded amounts and releases the locks. If
 * the lookup fails, all three skip their effects but still notify the actor.
 */
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;
using UnityEngine;

namespace Zenlebex.Sqs.Common.Class
{
    public class BuffState : TimerState
    {
        private int _buffID;
        public int BuffID
        {
            get
            {
                return _buffID;
            }
        }
        private BuffsAttributeData _buffsAttributes;
        public BuffsAttributeData BuffsAttributes { get { return _buffsAttributes; } }

        private bool _buffReady;
        public bool BuffReady { get { return _buffReady; } }

        /// <summary>
        /// Passed to every Hurt call this buff makes; null when the two-argument constructor is
        /// used.
        /// </summary>
        private BulletCommon _causeBullet;

        // buff
        public int ATKConAdded;
        /// <summary>
        /// These fields hold exactly what OnEnterState added, so OnLeaveState can subtract the same
        /// amounts; a field left at 0 subtracts nothing.
        /// </summary>
        public int ATKPerAdded;
        public int DEFConAdded;
        public int DEFPerAdded;

        public bool IsHPBuf;
        public int HPAdded;
        public float SPDAdded;

        public int CriRateConAdded;
        public int CriRatePerAdded;
        public int CriDmgConAdded;
        public int CriDmgPerAdded;

        //免疫Buff
        private int _immunity;
        //眩晕
        private bool _isDaze;
        //无敌
        public bool IsInvincible;
        /// <summary>
        /// Time left until the next periodic HP change; it starts at one full interval, so the
        /// first change comes after one interval of accumulated update time.
        /// </summary>
        private float _nextBufRemainingTime;
        //Freq 间隔
        private float _bufFrequency = -1;
        /// <summary>
        /// Remaining time in which periodic changes may fire, taken from the attribute's Duration
        /// and separate from the duration passed to the constructor.
        /// </summary>
        private float _buffLifeTime;

        public BuffState(int bufID, float duration) : base(duration)
        {
            Init(bufID);
        }

        public BuffState(int bufID, float duration, BulletCommon causeBullet) : base(duration)
        {
            _causeBullet = causeBullet;
            Init(bufID);
        }

        /// <summary>
        /// On a missing ID, _buffID stays 0 and _buffReady stays false.
        /// </summary>
        private void Init(int bufID)
        {
            if (!BuffsAttributeData.Data.TryGetValue(bufID, out _buffsAttributes))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("BuffsAttributeData have no key. ID: " + bufID);
                _buffReady = false;
                return;
            }
            _buffID = bufID;

            _isDaze = _buffsAttributes.Daze;
            IsInvincible = _buffsAttributes.Invincible;

            _bufFrequency = _buffsAttributes.Dot;
            _nextBufRemainingTime = _bufFrequency;

            _immunity = (int)_buffsAttributes.Immunity;

            _buffLifeTime = _buffsAttributes.Duration;

            _buffReady = true;
        }

        private void DeInit()
        {
            _buffReady = false;
        }

        public override void OnEnterState(Actor actor)
        {
            if (_buffReady && actor is Character)
            {
                Character character = (Character)actor;
                //增加免疫
                if (_immunity > 0)
                {
                    // Immunity is counted per type: each entering buff of the same type adds one,
                    // and OnLeaveState removes the entry only when the count falls to 0, so two
                    // buffs of one type leave 2 and after one leaves 1 remains.
                    int num = 0;
                    if (character.ImmunityBuffs.TryGetValue(_immunity, out num))
                    {
                        character.ImmunityBuffs[_immunity] = ++num;
                    }
                    else
                    {
                        character.ImmunityBuffs.Add(_immunity, ++num);
                    }
                }

                // A non-zero flat value wins; otherwise the percent value is applied even when it
                // is 0. DEF, crit rate and crit damage follow the same rule.
                if (_buffsAttributes.ATKAdd != 0)
                {
                    ATKConAdded = _buffsAttributes.ATKAdd;
                    character.ATKEnhancedCon += ATKConAdded;
                }
                else
                {
                    ATKPerAdded = _buffsAttributes.ATKPlus;
                    character.ATKEnhancedPer += ATKPerAdded;
                }

                //非持续性治疗伤害
                if (_buffsAttributes.Dot == 0)
                {
                    if (_buffsAttributes.HPAdd != 0)
                    {
                        HPAdded = _buffsAttributes.HPAdd;
                        // The change is capped so HP ends at most at MaxHP: HP 3500 of 4000 with
                        // HPAdd 800 gives 500.
                        if (character.HP + HPAdded > character.MaxHP)
                        {
                            HPAdded = character.MaxHP - character.HP;
                        }
                        character.Hurt(HPAdded, _causeBullet, true, false);
                        IsHPBuf = true;
                    }
                    else if (_buffsAttributes.HPPlus != 0)
                    {
                        // HPPlus is in parts per 10000 of MaxHP: 2500 with MaxHP 4000 gives 0.25 *
                        // 4000 = 1000, then capped as above.
                        var temp = _buffsAttributes.HPPlus / (float)10000;
                        HPAdded = (int)(temp * character.MaxHP);
                        if (character.HP + HPAdded > character.MaxHP)
                        {
                            HPAdded = character.MaxHP - character.HP;
                        }
                        character.Hurt(HPAdded, _causeBullet, true, false);
                        IsHPBuf = true;
                    }
                    
                }
                if (_buffsAttributes.DEFAdd != 0)
                {
                    DEFConAdded = _buffsAttributes.DEFAdd;
                    character.DEFEnhancedCon += DEFConAdded;
                }
                else
                {
                    DEFPerAdded = _buffsAttributes.DEFPlus;
                    character.DEFEnhancedPer += DEFPerAdded;
                }
                if (_buffsAttributes.SPDPlus != 0)
                {
                    SPDAdded = _buffsAttributes.SPDPlus;
                    character.SpeedEnhanced += SPDAdded;
                }

                if (_buffsAttributes.CriRateAdd != 0)
                {
                    CriRateConAdded = _buffsAttributes.CriRateAdd;
                    // Flat crit values are in parts per 10000 and are added as fractions, 500
                    // becoming 0.05; OnLeaveState divides the same way so the sum cancels.
                    character.CriRateEnhancedCon += CriRateConAdded / (float)10000;
                }
                else
                {
                    CriRatePerAdded = _buffsAttributes.CriRatePlus;
                    character.CriRateEnhancedPer += CriRatePerAdded;
                }

                if (_buffsAttributes.CriDmgAdd != 0)
                {
                    CriDmgConAdded = _buffsAttributes.CriDmgAdd;
                    character.CriDamageEnhancedCon += CriDmgConAdded / (float)10000;
                }
                else
                {
                    CriDmgPerAdded = _buffsAttributes.CriDmgPlus;
                    character.CriDamageEnhancedPer += CriDmgPerAdded;
                }

                //眩晕
                if (_buffsAttributes.Daze)
                {
                    // _isDaze equals Daze, so this passes true; OnLeaveState passes false.
                    character.SetDaze(_isDaze);
                }
                //无敌
                if (_buffsAttributes.Invincible)
                {
                    character.LockInvincible();
                }
            
                //避免出现额外因素，在进入添加buf时，将错误状态清除
                if (_buffsAttributes.Purify > 0 )
                {
                    // Runs after this buff's own bonuses are already applied.
                    character.RemoveBuffByPurify(_buffsAttributes.Purify);
                }
            }
            base.OnEnterState(actor);
        }

        /// <summary>
        /// Runs only for a ready buff with a positive Dot interval and stops once _buffLifeTime
        /// reaches 0, so one large delta can fire several catch-up changes. With interval 1, life 3
        /// and delta 2.5, remaining drops to -1.5; the first pass takes 1 from life (2) and margin
        /// (1.5) and leaves remaining at -0.5; the second takes 1 more (life 1, margin 0.5),
        /// remaining becomes 0.5, and the leftover margin brings life to 0.5, so two changes fire.
        /// </summary>
        public override void OnUpdateState(Actor actor, float delta)
        {
            //buff持续结算
            if (_buffReady && _bufFrequency > 0)
            {
                _nextBufRemainingTime -= delta;

                float margin = delta;
                while ( _nextBufRemainingTime <= 0 && _buffLifeTime>0)
                {
                    //可能结算时间间隔比较短，结算时间差距比较大，导致_neuBufRemaining小于0
                    if (margin > _bufFrequency)
                    {
                        // margin is the part of this call's delta not yet charged to the life
                        // time; each pass charges at most one interval, and what is left after the
                        // last pass is charged at the end of the loop body.
                        _buffLifeTime -= _bufFrequency;
                        margin -= _bufFrequency;
                    }
                    else
                    {
                        _buffLifeTime -= margin;
                        margin = 0;
                    }
                    
                    // For an actor that is not a Character, passes still consume life time but
                    // change no HP.
                    if (actor is Character)
                    {
                        Character character = (Character)actor;
                        if (_buffsAttributes.HPAdd != 0)
                        {
                            HPAdded = _buffsAttributes.HPAdd;
                            if (character.HP + HPAdded > character.MaxHP)
                            {
                                HPAdded = character.MaxHP - character.HP;
                            }
                            character.Hurt(HPAdded, _causeBullet, true, false);
                        }
                        else
                        {
                            // Taken whenever HPAdd is 0, so a buff with neither value applies a
                            // change of 0 on each pass.
                            var temp = _buffsAttributes.HPPlus / (float)10000;
                            HPAdded = (int)(temp * character.MaxHP);
                            if (character.HP + HPAdded > character.MaxHP)
                            {
                                HPAdded =  character.MaxHP - character.HP;
                            }
                            character.Hurt(HPAdded, _causeBullet, true, false);
                        }
                    }
                    // Pushes the next change one interval later; the loop repeats while it is
                    // still due.
                    _nextBufRemainingTime += _bufFrequency; 

                    if(_nextBufRemainingTime >0 && margin>0)
                    {
                        _buffLifeTime -= margin;
                    }
                } 
            }
            base.OnUpdateState(actor, delta);
        }

        public override void OnLeaveState(Actor actor)
        {
            // HP changes made on entry or by periodic passes are not reversed here.
            if (_buffReady && actor is Character)
            {
                Character character = (Character)actor;
                character.ATKEnhancedCon -= ATKConAdded;
                character.ATKEnhancedPer -= ATKPerAdded;
                character.DEFEnhancedCon -= DEFConAdded;
                character.DEFEnhancedPer -= DEFPerAdded;
                character.SpeedEnhanced -= SPDAdded;
                character.CriRateEnhancedCon -= CriRateConAdded / (float)10000;
                character.CriRateEnhancedPer -= CriRatePerAdded;
                character.CriDamageEnhancedCon -= CriDmgConAdded / (float)10000;
                character.CriDamageEnhancedPer -= CriDmgPerAdded;

                //移除免疫
                if (_immunity > 0)
                {
                    int num = 0; ;
                    if (character.ImmunityBuffs.TryGetValue(_immunity, out num))
                    {
                        if (--num <= 0)
                        {
                            character.ImmunityBuffs.Remove(_immunity);
                        }
                        else
                        {
                            character.ImmunityBuffs[_immunity] = num;
                        }
                    }
                }

                if (_isDaze)
                {
                    character.SetDaze(!_isDaze);
                }

                // Matches the LockInvincible made on entry, since IsInvincible was read from the
                // same attribute in Init.
                if (IsInvincible)
                {
                    character.UnLockInvincible();
                }
            }
            base.OnLeaveState(actor);
        }
    }
}
