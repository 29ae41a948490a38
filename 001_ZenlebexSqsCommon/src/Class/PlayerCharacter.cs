/*
 * Holds one character's identity, experience, enhancement and equipment, and derives its combat
 * stats from static tables. Each stat has three layers: Naked values come from the status,
 * level-pattern and upgrade tables only; Base values, written by CalculateAbility, add equipment
 * and suit bonuses; final values such as MaxHP and ATK add the team-bonus fields on top each time
 * they are read. Init fixes the order: attribute row, experience clamp and level, enhancement
 * level, table rows through InitCharBaseData, then CalculateAbility. Later changes to Exp,
 * EnhanceExp or EquipIDs, and ResetInfos, rerun the needed part of that chain.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.Sqs.Common.Class
{
    public class PlayerCharacter
    {
        /// <summary>
        /// Table rates and percentage bonuses are in units of 1/10000: a rate of 12000 means ×1.2
        /// and a bonus of 500 means +5%.
        /// </summary>
        const float BaseRateUnit = 10000.0f;
        public delegate void CharacterLevelChangedHandler();
        /// <summary>
        /// Raised by OnExpChanged only when the level derived from Exp changes, after stats have
        /// been recomputed.
        /// </summary>
        public CharacterLevelChangedHandler OnCharacterLevelChanged;
        public delegate void CharacterPropertyChangedHandler();
        /// <summary>
        /// Raised at the end of every CalculateAbility run.
        /// </summary>
        public CharacterPropertyChangedHandler OnCharacterPropertyChanged;

        /// <summary>
        /// Level-pattern row for the current LV; replaced by all-1.0 multipliers when no row
        /// exists.
        /// </summary>
        CharacterPatternAttributeData.CharacterPatternAttribute _charLvPattAttr;
        /// <summary>
        /// Status row for AttributeID, or a default-constructed one when the table has none.
        /// </summary>
        CharacterStatusAttributeData _charStaAttr;
        /// <summary>
        /// Upgrade row for Stars and EnhanceLevel, filled by InitCharBaseData.
        /// </summary>
        UpgradeAttributeData _upgradeAttr;
        /// <summary>
        /// Backing fields for EnhanceExp and Exp; Init and ResetInfos write them directly so the
        /// setters' side effects do not run mid-setup.
        /// </summary>
        ulong _enhanceExp;
        ulong _exp;
        ulong[] _equipIDs;

        /// <summary>
        /// Row looked up by AttributeID in Init, which both constructors call; Name, Element,
        /// Stars, the skill slots, NakedSpeed and NakedATKSpeed all read it.
        /// </summary>
        public CharactersAttributeData CharactersAttribute { get; private set; }

        /// <summary>
        /// ?????ID
        /// </summary>
        public ulong MemberID { get; set; }
        /// <summary>
        /// ??唐???ID
        /// </summary>
        public ulong CharacterID { get; private set; }
        /// <summary>
        /// 唐???密ID
        /// </summary>
        public ulong TagID { get; set; }
        /// <summary>
        /// ?ㄩj
        /// </summary>
        public uint AttributeID { get; set; }
        /// <summary>
        /// 嶠??箠畇?
        /// </summary>
        public AITypeEnum AIType { get; set; }
        /// <summary>
        /// ???★號??
        /// </summary>
        public int EnhanceLevel { get; private set; }
        /// <summary>
        /// ???咏惔??
        /// </summary>
        public ulong EnhanceExp
        {
            get
            {
                return _enhanceExp;
            }
            set
            {
                if (value < 0)
                {
                    _enhanceExp = 0;
                }
                else
                {
                    _enhanceExp = value;
                }

                // Clamps to the table maximum for Stars and refreshes stats only if the
                // enhancement level changes.
                OnEnhanceExpChanged();
            }
        }

        /// <summary>
        /// 唐??狟?碮?
        /// </summary>
        public byte Element
        {
            get { return CharactersAttribute.Element; }
        }

        /// <summary>
        /// 唐????
        /// </summary>
        public string Name
        {
            get { return CharactersAttribute.Name; }
        }

        /// <summary>
        /// 唐???
        /// </summary>
        public byte Stars
        {
            get { return CharactersAttribute.Stars; }
        }

        /// <summary>
        /// 唐??靈絏
        /// </summary>
        public int Skill0
        {
            get { return CharactersAttribute.Skill0; }
        }

        /// <summary>
        /// ?謎堳林
        /// </summary>
        public int Skill1
        {
            get { return CharactersAttribute.Skill1; }
        }

        /// <summary>
        /// ?橷?巾林
        /// </summary>
        public int Skill2
        {
            get { return CharactersAttribute.Skill2; }
        }

        /// <summary>
        /// ?槇?唐晨??
        /// </summary>
        public int Skill3
        {
            get { return CharactersAttribute.Skill3; }
        }

        /// <summary>
        /// 唐??謖竂??
        /// </summary>
        public int Skill4
        {
            get { return CharactersAttribute.Skill4; }
        }

        /// <summary>
        /// 保??靈絏肥??
        /// </summary>
        public List<int> Skills
        {
            get;
            protected set;
        }

        /// <summary>
        /// 刈??秣??
        /// </summary>
        public List<TeamBonusAttributeData> TeamBonusList
        {
            get;
            protected set;
        }

        /// <summary>
        /// 保?
        /// </summary>
        public int LV
        {
            get;
            set;
        }

        /// <summary>
        /// 惔??
        /// </summary>
        public ulong Exp
        {
            get
            {
                return _exp;
            }
            set
            {
                if (value < 0)
                {
                    _exp = 0;
                }
                else
                {
                    _exp = value;
                }
                // OnExpChanged clamps the value to the maximum for Stars and refreshes stats only
                // when the level changes.
                OnExpChanged();
            }
        }

        /// <summary>
        /// 靷???逑??搥貶???
        /// </summary>
        public ulong PreviousExp
        {
            get;
            set;
        }

        /// <summary>
        /// 靷???逑??搥捨???
        /// </summary>
        public ulong NextExp
        {
            get;
            set;
        }

        /// <summary>
        /// 硂?IDs
        /// </summary>
        public ulong[] EquipIDs
        {
            get
            {
                return _equipIDs;
            }
            set
            {
                _equipIDs = value;
                // The equip event is raised before stats are recomputed, so handlers see the new
                // IDs but still the old stat values.
                EventCenter.InvokeCharEquipChangedEvent(CharacterID);
                OnEquipChanged();
            }
        }

        /// <summary>
        /// 走콪속?? 未??줘 贍???瞿??
        /// </summary>
        public float NakedSpeed
        {
            get
            {
                return CharactersAttribute.Speed;
            }
        }

        /// <summary>
        /// 走콪속?? 猿硂꼥禮?醉???撿???
        /// </summary>
        public float BaseSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// 走콪속?? 猿硂꼥禮???醉?
        /// </summary>
        public float SpeedEnhanced
        {
            get;
            set;
        }

        /// <summary>
        /// 走콪속?? 
        /// </summary>
        public float Speed
        {
            get
            {
                // SpeedEnhanced is a plain fraction, not in 1/10000 units: BaseSpeed 5 with
                // SpeedEnhanced 0.2 gives 6.
                return BaseSpeed * (1 + SpeedEnhanced);
            }
        }

        /// <summary>
        /// 未??元팔?絨竂???
        /// </summary>
        public float NakedATKSpeed
        {
            get { return CharactersAttribute.ATKSpeed; }
        }

        /// <summary>
        /// ???탈켎??
        /// </summary>
        public float ATKSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// 唐??Ш?
        /// </summary>
        public int HP
        {
            get;
            set;
        }
        /// <summary>
        /// 未??Ш?
        /// </summary>
        public int NakedMaxHP
        {
            // Table-only max HP, rounded up: status HP 1000, pattern multiplier 1.5 and RateHP
            // 12000 give ceil(1000 × 1.5 × 1.2) = 1800.
            get { return (int)System.Math.Ceiling(_charStaAttr.HP * _charLvPattAttr.HP * ((float)(_upgradeAttr.RateHP / BaseRateUnit))); }
        }

        /// <summary>
        /// 猿硂꼥禮?Ш? 撿誹???
        /// </summary>
        public int BaseMaxHP
        {
            get;
            set;
        }

        /// <summary>
        /// Team-bonus percentage in 1/10000 units, accumulated by AddTeamBonus; it applies on read
        /// in MaxHP and CalculateAbility leaves it untouched.
        /// </summary>
        public int HPEnhancedPer
        {
            get;
            set;
        }

        /// <summary>
        /// Flat HP bonus added before the percentage in MaxHP.
        /// </summary>
        public int HPEnhancedCon
        {
            get;
            set;
        }
        /// <summary>
        /// ??Ш?
        /// </summary>
        public int MaxHP
        {
            get
            {
                // Truncates rather than rounds: BaseMaxHP 1800, HPEnhancedCon 200 and
                // HPEnhancedPer 500 give (int)(2000 × 1.05) = 2100.
                return (int)((BaseMaxHP + HPEnhancedCon) * (1 + HPEnhancedPer / BaseRateUnit));
            }
        }

        /// <summary>
        /// 元팔禮?
        /// </summary>
        public int NakedATK
        {
            // Same layering as NakedMaxHP, using the ATK columns and RateATK.
            get { return (int)System.Math.Ceiling(_charStaAttr.ATK * _charLvPattAttr.ATK * ((float)(_upgradeAttr.RateATK / BaseRateUnit))); }
        }

        /// <summary>
        /// 猿硂꼥禮?元팔 撿誹???
        /// </summary>
        public int BaseATK
        {
            get;
            set;
        }

        public int ATKEnhancedPer
        {
            get;
            set;
        }

        public int ATKEnhancedCon
        {
            get;
            set;
        }
        /// <summary>
        ///  元팔禮?
        /// </summary>
        public int ATK
        {
            get
            {
                // Same layering as MaxHP: flat bonus first, then the percentage, truncated to int.
                return (int)((BaseATK + ATKEnhancedCon) * (1 + ATKEnhancedPer / BaseRateUnit));
            }
        }

        /// <summary>
        /// 未??瓚??
        /// </summary>
        public int NakedDEF
        {
            get { return (int)System.Math.Ceiling(_charStaAttr.DEF * _charLvPattAttr.DEF * ((float)(_upgradeAttr.RateDEF / BaseRateUnit))); }
        }

        /// <summary>
        /// 猿硂꼥禮 瓚??撿誹???
        /// </summary>
        public int BaseDEF
        {
            get;
            set;
        }

        public int DEFEnhancedPer
        {
            get;
            set;
        }

        public int DEFEnhancedCon
        {
            get;
            set;
        }

        /// <summary>
        /// 禮??
        /// </summary>
        public int DEF
        {
            get
            {
                return (int)((BaseDEF + DEFEnhancedCon) * (1 + DEFEnhancedPer / BaseRateUnit));
            }
        }

        /// <summary>
        /// 未??燲말?
        /// </summary>
        public float NakedCriRate
        {
            // Crit rate uses no upgrade rate and no rounding; it stays a float.
            get { return _charStaAttr.CriRate * _charLvPattAttr.CriRate; }
        }

        /// <summary>
        /// 猿硂꼥禮??燲말?
        /// </summary>
        public float BaseCriRate
        {
            get;
            set;
        }

        public int CriRateEnhancedPer
        {
            get;
            set;
        }

        public int CriRateEnhancedCon
        {
            get;
            set;
        }

        /// <summary>
        ///  燲말?
        /// </summary>
        public float CriRate
        {
            get
            {
                // CriRateEnhancedPer is in 1/10000 units: BaseCriRate 0.1 with 2000 gives 0.12.
                return (BaseCriRate + CriRateEnhancedCon) * (1 + CriRateEnhancedPer / BaseRateUnit);
            }
        }

        /// <summary>
        /// 未??燲말??
        /// </summary>
        public float NakedCriDamage
        {
            get { return _charStaAttr.CriDamage * _charLvPattAttr.CriDamage; }
        }

        /// <summary>
        /// 猿硂꼥禮?燲말?撿誹???
        /// </summary>
        public float BaseCriDamage
        {
            get;
            set;
        }

        public int CriDamageEnhancedPer
        {
            get;
            set;
        }

        public int CriDamageEnhancedCon
        {
            get;
            set;
        }

        /// <summary>
        /// 燲말?
        /// </summary>
        public float CriDamage
        {
            get
            {
                return (BaseCriDamage + CriDamageEnhancedCon) * (1 + CriDamageEnhancedPer / BaseRateUnit);
            }
        }

        public Vector3 Position { get; set; }

        public Quaternion Rotation { get; set; }
        
        /// <summary>
        /// Gets or sets the state of the player CHAC.
        /// </summary>
        /// <value>The state of the player</value>
        public CharacterState CharState { get; set; }

        public ulong HitterID { get; set; }

        public ulong Attacker { get; set; }
        /// <summary>
        /// 唐?????
        /// </summary>
        public float Scale { get; set; }

        /// <summary>
        /// Stores the raw IDs and experience, then Init clamps experience, derives levels and
        /// computes stats; AIType keeps its default value.
        /// </summary>
        public PlayerCharacter(ulong characterID, ulong memberID, uint attributeID, ulong tagId, ulong enhanceExp, ulong exp, ulong[] equips)
        {
            MemberID = memberID;
            CharacterID = characterID;
            AttributeID = attributeID;
            TagID = tagId;
            _enhanceExp = enhanceExp;
            _exp = exp;
            _equipIDs = equips;
            _charLvPattAttr = null;
            _charStaAttr = null;
            Init();
        }

        /// <summary>
        /// Same as the other constructor but also takes AIType from charInfoData.
        /// </summary>
        public PlayerCharacter(CharInfoData charInfoData)
        {
            MemberID = charInfoData.OwnerMemberID;
            CharacterID = charInfoData.CharID;
            AttributeID = charInfoData.CharTypeID;
            TagID = charInfoData.TagID;
            AIType = (AITypeEnum)charInfoData.AIType;
            _enhanceExp = charInfoData.EnhanceExp;
            _exp = charInfoData.Exp;
            _equipIDs = charInfoData.EquipIDs;
            _charLvPattAttr = null;
            _charStaAttr = null;
            Init();
        }

        /// <summary>
        /// Order matters: the attribute row must be set before Stars and the skill slots are read,
        /// LV and EnhanceLevel before InitCharBaseData looks up rows by them, and InitCharBaseData
        /// before CalculateAbility reads those rows.
        /// </summary>
        private void Init()
        {
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            CharState = CharacterState.NotDeath;

            HitterID = 0;
            Attacker = 0;

            // A missing AttributeID is logged and replaced by a default row, so Stars, skills and
            // speeds take that row's default values.
            if (BaseData<uint, CharactersAttributeData>.Data.ContainsKey(AttributeID))
            {
                CharactersAttribute = BaseData<uint, CharactersAttributeData>.Data[AttributeID];
            }
            else
            {
                CommonLogger.Debug("CharactersAttributeData does not contains AttributeID :" + AttributeID);
                CharactersAttribute = new CharactersAttributeData();
            }

            SpeedEnhanced = 0f;

            Skills = new List<int>();

            TeamBonusList = new List<TeamBonusAttributeData>();//刈??秣??

            // Collects non-zero skill IDs in slot order without duplicates: slots 101, 0, 101,
            // 205, 0 give [101, 205].
            if (Skill0 != 0 && !Skills.Contains(Skill0))
            {
                Skills.Add(Skill0);
            }
            if (Skill1 != 0 && !Skills.Contains(Skill1))
            {
                Skills.Add(Skill1);
            }
            if (Skill2 != 0 && !Skills.Contains(Skill2))
            {
                Skills.Add(Skill2);
            }
            if (Skill3 != 0 && !Skills.Contains(Skill3))
            {
                Skills.Add(Skill3);
            }
            if (Skill4 != 0 && !Skills.Contains(Skill4))
            {
                Skills.Add(Skill4);
            }

            // Clamps through the field so OnExpChanged does not fire during construction; the
            // level is then derived from the clamped value.
            if (Exp > CharacterLevelAttributeData.MaxExp(Stars))
            {
                _exp = CharacterLevelAttributeData.MaxExp(Stars);
            }
            LV = CharacterLevelAttributeData.FindLevel(Stars, Exp);
            PreviousExp = CharacterLevelAttributeData.GetExp(Stars, LV);
            NextExp = CharacterLevelAttributeData.GetExp(Stars, LV + 1);

            // Enhancement experience is clamped the same way before its level is derived.
            var maxEnhancedExp = UpgradeAttributeData.MaxEnhanceExp(Stars);
            if (_enhanceExp > maxEnhancedExp)
            {
                _enhanceExp = maxEnhancedExp;
            }
            EnhanceLevel = UpgradeAttributeData.EnhanceLv(Stars, _enhanceExp);

            InitCharBaseData();//初始化角色基本数值 血 攻 防 暴击 暴击伤害  猿硂꼘Speed浪닯뒈昆狇惓??
            CalculateAbility();//重新计??

            Scale = CharactersAttribute.Scale;
        }

        /// <summary>
        /// Runs after every Exp assignment; when the level is unchanged only the clamp applies, so
        /// stats stay as they were and no event fires.
        /// </summary>
        private void OnExpChanged()
        {
            if (Exp > CharacterLevelAttributeData.MaxExp(Stars))
            {
                _exp = CharacterLevelAttributeData.MaxExp(Stars);
            }
            if (LV != CharacterLevelAttributeData.FindLevel(Stars, Exp))
            {
                // Rows are looked up again because the level-pattern row depends on LV.
                LV = CharacterLevelAttributeData.FindLevel(Stars, Exp);
                PreviousExp = CharacterLevelAttributeData.GetExp(Stars, LV);
                NextExp = CharacterLevelAttributeData.GetExp(Stars, LV + 1);

                InitCharBaseData();
                CalculateAbility();

                if (OnCharacterLevelChanged != null)
                {
                    OnCharacterLevelChanged();
                }
            }
        }

        /// <summary>
        /// EnhanceLevel is updated even when no upgrade row exists for it; in that case the error
        /// is logged and stats are not recomputed, so the old upgrade row stays in use.
        /// </summary>
        private void OnEnhanceExpChanged()
        {
            var maxEnhancedExp = UpgradeAttributeData.MaxEnhanceExp(Stars);
            if (_enhanceExp > maxEnhancedExp)
            {
                _enhanceExp = maxEnhancedExp;
            }
            var newEnhancedLevel = UpgradeAttributeData.EnhanceLv(Stars, _enhanceExp);
            if (newEnhancedLevel != EnhanceLevel)
            {
                EnhanceLevel = newEnhancedLevel;
                UpgradeAttributeData upgradeData;
                if (UpgradeAttributeData.TryGetData((int)Stars, EnhanceLevel, out upgradeData))
                {
                    InitCharBaseData();
                    CalculateAbility();
                }
                else
                {
                    CommonLogger.Error("[PlayerCharacter.OnEnhanceExpChanged]Cannot found upgradedata at stars:" + Stars + " EnhanceLv:" + EnhanceLevel);
                }
            }
        }

        /// <summary>
        /// Equipment does not feed the table rows, so only CalculateAbility reruns.
        /// </summary>
        private void OnEquipChanged()
        {
            CalculateAbility();
        }

        /// <summary>
        /// Loads the rows CalculateAbility multiplies; a missing status row, a missing pattern, or
        /// a pattern without an entry for LV falls back to defaults, the last two to multipliers of
        /// 1.0.
        /// </summary>
        private void InitCharBaseData()
        {
            if (BaseData<uint, CharacterStatusAttributeData>.Data.ContainsKey(AttributeID))
            {
                _charStaAttr = BaseData<uint, CharacterStatusAttributeData>.Data[AttributeID];
            }
            else
            {
                _charStaAttr = new CharacterStatusAttributeData();
            }

            CharacterPatternAttributeData charaPattAttrData = null;
            if (BaseData<int, CharacterPatternAttributeData>.Data.ContainsKey(_charStaAttr.PatternID))
            {
                charaPattAttrData = BaseData<int, CharacterPatternAttributeData>.Data[_charStaAttr.PatternID];
            }
            if (charaPattAttrData != null && charaPattAttrData.CharacterPatternAttributeTable.ContainsKey(LV))
            {
                _charLvPattAttr = charaPattAttrData.CharacterPatternAttributeTable[LV];
            }
            else
            {
                _charLvPattAttr = new CharacterPatternAttributeData.CharacterPatternAttribute(1.0f, 1.0f, 1.0f, 1.0f, 1.0f);
            }

            // The returned bool is ignored; _upgradeAttr takes whatever TryGetData writes to its
            // out parameter.
            UpgradeAttributeData.TryGetData((int)Stars, EnhanceLevel, out _upgradeAttr);
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="charInfoData"></param>
        public void ResetInfos(CharInfoData charInfoData)
        {
            // AIType is always copied; the other fields are compared with the current ones and
            // written through their backing fields so no per-field event runs.
            AIType = (AITypeEnum)charInfoData.AIType;
            bool RefreshData = false;
            if (Exp != charInfoData.Exp)
            {
                _exp = charInfoData.Exp;
                if (Exp > CharacterLevelAttributeData.MaxExp(Stars))
                {
                    _exp = CharacterLevelAttributeData.MaxExp(Stars);
                }
                LV = CharacterLevelAttributeData.FindLevel(Stars, Exp);
                PreviousExp = CharacterLevelAttributeData.GetExp(Stars, LV);
                NextExp = CharacterLevelAttributeData.GetExp(Stars, LV + 1);
                RefreshData = true;
            }
            if (EnhanceExp != charInfoData.EnhanceExp)
            {
                _enhanceExp = charInfoData.EnhanceExp;

                var maxEnhancedExp = UpgradeAttributeData.MaxEnhanceExp(Stars);
                if (_enhanceExp > maxEnhancedExp)
                {
                    _enhanceExp = maxEnhancedExp;
                }
                EnhanceLevel = UpgradeAttributeData.EnhanceLv(Stars, _enhanceExp);
                RefreshData = true;
            }
            if (!CommonUtility.ArrayEqual(EquipIDs, charInfoData.EquipIDs))
            {
                _equipIDs = charInfoData.EquipIDs;
                RefreshData = true;
            }

            // One refresh covers any combination of changes; it raises OnCharacterPropertyChanged
            // but neither OnCharacterLevelChanged nor the equip event.
            if (RefreshData)
            {
                InitCharBaseData();
                CalculateAbility();
            }
        }

        /// <summary>
        /// Combines the table rows with equipment and suit bonuses into the Base values, then
        /// refills HP to the new MaxHP; team bonuses are left to the final getters.
        /// </summary>
        public void CalculateAbility()
        {
            var equipAbs = ItemSystemManager.GetEquipAbilitys(EquipIDs);
            equipAbs.Add(ItemSystemManager.GetSuitAbilitys(EquipIDs));

            // Equipment Speed and ATKSpeed are fractions: table speed 5 with equipment Speed 0.1
            // gives BaseSpeed 5.5.
            BaseSpeed = CharactersAttribute.Speed * (1 + equipAbs.Speed);
            ATKSpeed = CharactersAttribute.ATKSpeed * (1 + equipAbs.ATKSpeed);
            
            // Flat equipment HP is added before the equipment percentage and the result is rounded
            // up: table value 1800, flat 200 and percentage 1000 give ceil(2000 × 1.1) = 2200.
            BaseMaxHP = (int)System.Math.Ceiling(((_charStaAttr.HP * _charLvPattAttr.HP * ((float)(_upgradeAttr.RateHP / BaseRateUnit)) + equipAbs.HPEnhancedCon) * (1 + equipAbs.HPEnhancedPer / BaseRateUnit)));
            // Every recomputation, including after a level-up or equipment change, refills current
            // HP to full.
            HP = MaxHP;

            BaseATK = (int)System.Math.Ceiling(((_charStaAttr.ATK * _charLvPattAttr.ATK * ((float)(_upgradeAttr.RateATK / BaseRateUnit)) + equipAbs.ATKEnhancedCon) * (1 + equipAbs.ATKEnhancedPer / BaseRateUnit)));

            BaseDEF = (int)System.Math.Ceiling(((_charStaAttr.DEF * _charLvPattAttr.DEF * ((float)(_upgradeAttr.RateDEF / BaseRateUnit)) + equipAbs.DEFEnhancedCon) * (1 + equipAbs.DEFEnhancedPer / BaseRateUnit)));

            // Crit values take equipment flat bonuses in 1/10000 units: base rate 0.05 plus flat
            // 500 gives 0.1 before the percentage is applied.
            BaseCriRate = (_charStaAttr.CriRate * _charLvPattAttr.CriRate + equipAbs.CriRateEnhancedCon / BaseRateUnit) * (1 + equipAbs.CriRateEnhancedPer / BaseRateUnit);
            BaseCriDamage = (_charStaAttr.CriDamage * _charLvPattAttr.CriDamage + equipAbs.CriDamageEnhancedCon / BaseRateUnit) * (1 + equipAbs.CriDamageEnhancedPer / BaseRateUnit);
            if (OnCharacterPropertyChanged != null)
            {
                OnCharacterPropertyChanged();
            }
        }

        /// <summary>
        /// 重置数据
        /// </summary>
        public void Reset()
        {
            // Refills HP to the current MaxHP, team bonuses included.
            HP = MaxHP;
        }

        /// <summary>
        /// Adds 2% of MaxHP per call, capped at MaxHP: with MaxHP 1000, HP 900 becomes 920 and HP
        /// 985 becomes 1000. An HP above MaxHP is pulled down to MaxHP.
        /// </summary>
        public void Recover()
        {
            if (HP != MaxHP)
            {
                float recoverValue = MaxHP / 100f * 2f;
                if (HP < MaxHP - recoverValue)
                {
                    HP = HP + (int)recoverValue;
                }
                else if (HP + recoverValue >= MaxHP)
                {
                    HP = MaxHP;
                }
            }
        }

        /// <summary>
        /// A bonus already in the list is ignored, so it is counted once. Only the percentage
        /// fields change, so MaxHP and ATK move at once while current HP does not.
        /// </summary>
        public void AddTeamBonus(TeamBonusAttributeData bonusData)
        {
            if (!TeamBonusList.Contains(bonusData))
            {
                HPEnhancedPer += bonusData.Hp;
                ATKEnhancedPer += bonusData.Atk;
                DEFEnhancedPer += bonusData.Def;
                CriDamageEnhancedPer += bonusData.CriDmg;
                CriRateEnhancedPer += bonusData.CriRate;
                TeamBonusList.Add(bonusData);
            }
        }

        /// <summary>
        /// Subtracts exactly what AddTeamBonus added, and only for a bonus still in the list.
        /// </summary>
        public void RemoveTeamBonus(TeamBonusAttributeData bonusData)
        {
            if (TeamBonusList.Contains(bonusData))
            {
                HPEnhancedPer -= bonusData.Hp;
                ATKEnhancedPer -= bonusData.Atk;
                DEFEnhancedPer -= bonusData.Def;
                CriDamageEnhancedPer -= bonusData.CriDmg;
                CriRateEnhancedPer -= bonusData.CriRate;
                TeamBonusList.Remove(bonusData);
            }
        }

        public void ClearTeamBonus()
        {
            int count = TeamBonusList.Count;
            // Walks backwards because RemoveTeamBonus removes the entry from the list being
            // walked.
            for (int i = count - 1; i >= 0; --i)
            {
                RemoveTeamBonus(TeamBonusList[i]);
            }
        }

        public override string ToString()
        {
            return "PlayerCharacter Name = " + Name + " ATK = " + ATK + " BaseATK = " + BaseATK + " ATKEnhancedPer = " + ATKEnhancedPer + " ATKEnhancedCon " + ATKEnhancedCon + " DEF " + DEF + " BaseDEF " + BaseDEF + " DEFEnhancedPer " + DEFEnhancedPer + " DEFEnhancedCon " + DEFEnhancedCon +
                   " HP " + HP + " BaseMaxHP " + BaseMaxHP + " MaxHP " + MaxHP + " HPEnhancedPer " + HPEnhancedPer + " HPEnhancedCon " + HPEnhancedCon;
        }

        /// <summary>
        /// Bonus totals with the same fields CalculateAbility reads: Speed and ATKSpeed as
        /// fractions, the Per fields and crit flat fields in 1/10000 units.
        /// </summary>
        public struct Abilitys
        {
            public float Speed { get; set; }

            public float ATKSpeed { get; set; }

            public int HPEnhancedPer { get; set; }

            public int HPEnhancedCon { get; set; }

            public int ATKEnhancedPer { get; set; }

            public int ATKEnhancedCon { get; set; }

            public int DEFEnhancedPer { get; set; }

            public int DEFEnhancedCon { get; set; }

            public int CriRateEnhancedPer { get; set; }

            public int CriRateEnhancedCon { get; set; }

            public int CriDamageEnhancedPer { get; set; }

            public int CriDamageEnhancedCon { get; set; }

            /// <summary>
            /// Adds b into this instance field by field; as Abilitys is a struct, calling it on a
            /// copy leaves the original unchanged.
            /// </summary>
            public void Add(Abilitys b)
            {
                Speed += b.Speed;
                ATKSpeed += b.ATKSpeed;
                HPEnhancedPer += b.HPEnhancedPer;
                HPEnhancedCon += b.HPEnhancedCon;
                ATKEnhancedPer += b.ATKEnhancedPer;
                ATKEnhancedCon += b.ATKEnhancedCon;
                DEFEnhancedPer += b.DEFEnhancedPer;
                DEFEnhancedCon += b.DEFEnhancedCon;
                CriRateEnhancedPer += b.CriRateEnhancedPer;
                CriRateEnhancedCon += b.CriRateEnhancedCon;
                CriDamageEnhancedPer += b.CriDamageEnhancedPer;
                CriDamageEnhancedCon += b.CriDamageEnhancedCon;
            }
        }
    }
}
