/*
 * Holds one installed item manager and answers equipment and material queries from its cached
 * collections, plus stat totals for a set of equipped IDs. Init stores the first instance it is
 * given. Until both load flags are set, each getter calls the matching Refresh hook with no
 * callback and returns null. The stat helpers chain together: GetSuitAbilitys uses GetSuitsBuffs,
 * which uses GetSuitAttribute, which resolves IDs through GetEquipItem.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;
using System.Linq;
using Abilitys = Zenlebex.Sqs.Common.Class.PlayerCharacter.Abilitys;

namespace Zenlebex.Sqs.Common
{
    public class ItemSystemManager
    {
        /// <summary>
        /// Null until Init runs; Instance and IsInit dereference it, so Init must come before any
        /// lookup that reaches IsInit.
        /// </summary>
        private static ItemSystemManager _instance = null;

        protected bool _isEquipInit = false;
        protected bool _isItemInit = false;

        /// <summary>
        /// _equipItems serves single-ID lookups, while _equips backs the list-returning getters.
        /// </summary>
        protected Dictionary<ulong, EquipItem> _equipItems = new Dictionary<ulong, EquipItem>();
        protected List<EquipItem> _equips = new List<EquipItem>();

        protected Dictionary<ulong, MaterialItem> _materialItems = new Dictionary<ulong, MaterialItem>();
        protected List<MaterialStackItem> _materials = new List<MaterialStackItem>();

        public static ItemSystemManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public static bool IsInit
        {
            get
            {
                // Ready only when both the equipment flag and the material flag are true.
                return Instance._isEquipInit && Instance._isItemInit;
            }
        }

        public ItemSystemManager()
        {
        }

        /// <summary>
        /// Only the first call installs an instance; later calls are ignored without a log.
        /// </summary>
        public static void Init(ItemSystemManager instance)
        {
            if (_instance == null)
            {
                _instance = instance;

                CommonLogger.Debug("Init" + instance.GetType().ToString());
            }
        }

        public static List<EquipItem> GetEquipItems()
        {
            if (!IsInit)
            {
                CommonLogger.Debug("[ItemSystemManager.GetEquipsWithoutEquiped] Item system is not ready.");

                // When not ready, a refresh is requested with no callback and null is returned, so
                // callers must handle null.
                Instance.RefreshEquips(null);

                return null;
            }

            return Instance._equips;
        }

        public static List<MaterialStackItem> GetMaterialItems()
        {
            if (!IsInit)
            {
                CommonLogger.Debug("[ItemSystemManager.GetMaterialItems] Item system is not ready.");

                Instance.RefreshItems(null);

                return null;
            }

            return Instance._materials;
        }

        public static List<EquipItem> GetEquipsWithoutEquiped(ulong includeOwnerID)
        {
            if (!IsInit)
            {
                CommonLogger.Debug("[ItemSystemManager.GetEquipsWithoutEquiped] Item system is not ready.");

                Instance.RefreshEquips(null);

                return null;
            }

            // Returns a new list holding items with no owner (OwnerCharID 0) or owned by
            // includeOwnerID.
            List<EquipItem> noEquipItem = new List<EquipItem>();
            for (int i = 0; i < Instance._equips.Count; i++)
            {
                if (Instance._equips[i].OwnerCharID == 0 || Instance._equips[i].OwnerCharID == includeOwnerID)
                {
                    noEquipItem.Add(Instance._equips[i]);
                }
            }
            return noEquipItem;
        }

        public static EquipItem GetEquipItem(ulong equipID)
        {
            EquipItem outEquip = null;

            if (!IsInit)
            {
                CommonLogger.Debug("[ItemSystemManager.GetEquipsWithoutEquiped] Item system is not ready.");

                Instance.RefreshEquips(null);

                return null;
            }

            // Unknown IDs leave outEquip null.
            Instance._equipItems.TryGetValue(equipID, out outEquip);

            return outEquip;
        }

        /// <summary>
        /// 取得當前裝備套裝屬性
        /// </summary>
        public static List<BuffsAttributeData> GetSuitsBuffs(ulong[] equipIds)
        {
            List<BuffsAttributeData> suits = new List<BuffsAttributeData>();

            Dictionary<SuitAttributeData, int> suitData = GetSuitAttribute(equipIds);
            if (suitData.Count > 0)
            {
                foreach (var suitKvp in suitData)
                {
                    // For a suit with n pieces, every tier from n down to 2 that has an entry is
                    // added, so tiers stack: 4 pieces with tiers at 2 and 4 yield both buffs. Tier
                    // 1 is never checked, and buff IDs missing from BuffsAttributeData are
                    // skipped.
                    for (int i = suitKvp.Value; i > 1; i--)
                    {
                        if (suitKvp.Key.Suit_Buffs.ContainsKey(i))
                        {
                            BuffsAttributeData buffData = null;

                            if (BuffsAttributeData.Data.TryGetValue(suitKvp.Key.Suit_Buffs[i], out buffData))
                            {
                                suits.Add(buffData);
                            }
                        }
                    }
                }
            }


            return suits;
        }

        /// <summary>
        /// 取得當前裝備套裝列表
        /// </summary>
        public static Dictionary<SuitAttributeData, int> GetSuitAttribute(ulong[] equipIds)
        {
            Dictionary<SuitAttributeData, int> suits = new Dictionary<SuitAttributeData, int>();

            EquipItem _equipitem = null;
            Dictionary<uint, int> suitList = new Dictionary<uint, int>();

            // Zero IDs are empty slots. IDs that GetEquipItem cannot resolve, including while the
            // manager is not ready, are skipped, and a repeated ID counts once for each time it
            // appears.
            for (int i = 0; i < equipIds.Length; i++)
            {
                if (equipIds[i] != 0)
                {
                    _equipitem = GetEquipItem(equipIds[i]);
                    if (_equipitem != null)
                    {
                        EquipAttributeData equipdata = EquipAttributeData.Data[_equipitem.EquipTypeID];
                        if (equipdata != null && equipdata.SuitID != 0)
                        {
                            if (suitList.ContainsKey(equipdata.SuitID))
                            {
                                suitList[equipdata.SuitID]++;
                            }
                            else
                            {
                                suitList.Add(equipdata.SuitID, 1);
                            }
                        }
                    }
                }
            }

            uint[] suitKeys = suitList.Keys.ToArray();
            for (int i = 0; i < suitKeys.Length; i++)
            {
                // Only suits with at least two pieces are returned, each with its piece count.
                if (suitList[suitKeys[i]] > 1)
                {
                    suits.Add(SuitAttributeData.Data[suitKeys[i]], suitList[suitKeys[i]]);
                }
            }

            return suits;
        }

        public static Abilitys GetEquipAbilitys(ulong[] equipIds)
        {
            Abilitys equipValue = new Abilitys();
            List<EquipItem> items = new List<EquipItem>();
            // A null array yields a freshly constructed Abilitys with nothing added; duplicate IDs
            // add their stats twice.
            if (equipIds != null)
            {
                for (int i = 0; i < equipIds.Length; i++)
                {
                    if (equipIds[i] != 0)
                    {
                        EquipItem itemdata = GetEquipItem(equipIds[i]);
                        if (itemdata != null)
                        {
                            items.Add(itemdata);
                        }
                    }
                }
            }
            
            // Flat values from each piece's type data go into the EnhancedCon fields, and SPD is
            // added straight to Speed.
            for (int i = 0; i < items.Count; i++)
            {
                EquipAttributeData equipitem = EquipAttributeData.Data[items[i].EquipTypeID];
                equipValue.HPEnhancedCon += equipitem.HP;
                equipValue.ATKEnhancedCon += equipitem.ATK;
                equipValue.DEFEnhancedCon += equipitem.DEF;
                equipValue.CriRateEnhancedCon += equipitem.CriRate;
                equipValue.CriDamageEnhancedCon += equipitem.CriDmg;
                equipValue.Speed += equipitem.SPD;
            }

            return equipValue;
        }

        public static Abilitys GetSuitAbilitys(ulong[] equipIds)
        {
            Abilitys suitValue = new Abilitys();
            List<BuffsAttributeData> buffs = ItemSystemManager.GetSuitsBuffs(equipIds);
            BuffsAttributeData buff = null;
            // Add fields go to EnhancedCon and Plus fields to EnhancedPer, while SPDPlus and
            // ATKSpeed go to Speed and ATKSpeed.
            for (int i = 0; i < buffs.Count; i++)
            {
                buff = buffs[i];
                suitValue.HPEnhancedCon += buff.HPAdd;
                suitValue.HPEnhancedPer += buff.HPPlus;
                suitValue.ATKEnhancedCon += buff.ATKAdd;
                suitValue.ATKEnhancedPer += buff.ATKPlus;
                suitValue.DEFEnhancedCon += buff.DEFAdd;
                suitValue.DEFEnhancedPer += buff.DEFPlus;
                suitValue.CriRateEnhancedCon += buff.CriRateAdd;
                suitValue.CriRateEnhancedPer += buff.CriRatePlus;
                suitValue.CriDamageEnhancedCon += buff.CriDmgAdd;
                suitValue.CriDamageEnhancedPer += buff.CriDmgPlus;
                suitValue.Speed += buff.SPDPlus;
                suitValue.ATKSpeed += buff.ATKSpeed;
            }
            return suitValue;
        }

        /// <summary>
        /// Virtual hook called when a getter finds the manager not ready; it is empty in this
        /// class, and every caller here passes null.
        /// </summary>
        protected virtual void RefreshEquips(System.Action callback)
        {

        }

        /// <summary>
        /// The matching hook for materials, called by GetMaterialItems.
        /// </summary>
        protected virtual void RefreshItems(System.Action callback)
        {

        }
    }
}
