/*
 * Acts as a process-wide hub for game events. Each category holds either one multicast delegate or
 * a dictionary of multicast delegates keyed by a name or id, and static Register/Deregister/Invoke
 * methods wrap it. Invocation is synchronous: each Invoke calls the subscribers before it returns.
 * The single instance is created on the first use of any static member. Its constructor hooks
 * InteractionManager.TriggerEventRaised, so trigger callbacks are dispatched from that event and
 * not from an Invoke method here. Mob destroy and mob death invocations also reach the boss-wide
 * lists when isBoss is true.
 */
using System;
using System.Collections.Generic;

using AttackType = Zenlebex.Sqs.Common.Class.Character.AttackType;

/// <summary>
/// 事件监听器类
/// </summary>
/// <remarks>
/// 在该类中维护键值对，其中Key为事件对象的唯一标识，对应Value为类型为Action的委托函数。
/// 外部类注册事件监听后，事件类内部会保存该回调函数（Callback）
/// 当事件对象状态发生变化后，事件类会调用内部保存的回调函数，并将检测结果作为参数传
/// </remarks>
namespace Zenlebex.Sqs.Common
{
	public class EventCenter
	{
        #region Singleton
        private static EventCenter _instance;
        /// <summary>
        /// The getter builds the instance on the first call and returns it from then on. Because
        /// the constructor only runs here, the subscription to InteractionManager happens once, at
        /// whichever static call comes first.
        /// </summary>
        private static EventCenter Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new EventCenter();
                }

                return _instance;
            }
        }
        #endregion
        #region ButtonClick
        /// <summary>
        /// Keyed by button name. An entry is created on the first registration and is not removed
        /// by deregistration, so it can end up holding only the empty delegate.
        /// </summary>
        private Dictionary<string, Action<string>> _onButtonClickCallbacks = new Dictionary<string, Action<string>>();

        public static void RegisterButtonClickEvent(string name, Action<string> action)
        {
            if (!Instance._onButtonClickCallbacks.ContainsKey(name))
            {
                // The empty seed is needed because `dict[name] += action` reads through the
                // indexer first, and that read throws KeyNotFoundException for a missing key. The
                // seed also keeps the stored delegate non-null once every real callback is
                // removed.
                Instance._onButtonClickCallbacks.Add(name, delegate { });
            }

            // Delegates combine by appending, so registering the same callback twice makes it run
            // twice per invoke. Deregistering it once removes only one of those copies.
            Instance._onButtonClickCallbacks[name] += action;
        }

        /// <summary>
        /// An unknown name is a no-op. Removing a callback that was never added leaves the delegate
        /// unchanged.
        /// </summary>
        public static void DeregisterButtonClickEvent(string name, Action<string> action)
        {
            if (Instance._onButtonClickCallbacks.ContainsKey(name))
            {
                Instance._onButtonClickCallbacks[name] -= action;
            }
        }

        /// <summary>
        /// Nothing happens for a name nobody registered. Callbacks receive the button name, so one
        /// handler can serve several buttons.
        /// </summary>
        public static void InvokeButtonClickEvent(string btnName)
        {
            // The delegate is an immutable snapshot. Callbacks that register or deregister during
            // this call only affect later invocations.
            if(Instance._onButtonClickCallbacks.TryGetValue(btnName, out Action<string> value))
            {
                value(btnName);
            }
        }
        #endregion

        #region TriggerEvnet
        /// <summary>
        /// Has no public Invoke. It is read only by OnTriggerEventRaised, which forwards
        /// InteractionManager's trigger events by name.
        /// </summary>
        private Dictionary<string, Action<string, InteractionManager.TriggerEvent, float>> _triggerEventCallbacks = new Dictionary<string, Action<string, InteractionManager.TriggerEvent, float>>();

        public static void RegisterTriggerEvent(string name, Action<string, InteractionManager.TriggerEvent, float> callback)
        {
            if (!Instance._triggerEventCallbacks.ContainsKey(name))
            {
                Instance._triggerEventCallbacks.Add(name, delegate { });
            }

            Instance._triggerEventCallbacks[name] += callback;
        }



        public static void DeregisterTriggerEvent(string name, Action<string, InteractionManager.TriggerEvent, float> callback)
        {
            if(Instance._triggerEventCallbacks.ContainsKey(name))
            {
                Instance._triggerEventCallbacks[name] -= callback;
            }
        }
        #endregion

        #region EventComplete
        /// <summary>
        /// Same keyed pattern as button clicks: seeded on first registration, silent for unknown
        /// names, and the name is passed back to each callback.
        /// </summary>
        private Dictionary<string, Action<string>> _eventCompleteCallbacks = new Dictionary<string, Action<string>>();
        public static void RegisterEventCompleteEvent(string name, Action<string> callback)
        {
            if (!Instance._eventCompleteCallbacks.ContainsKey(name))
            {
                Instance._eventCompleteCallbacks.Add(name, delegate { });
            }

            Instance._eventCompleteCallbacks[name] += callback;
        }

        public static void DeregisterEventCompleteEvent(string name, Action<string> callback)
        {
            if (Instance._eventCompleteCallbacks.ContainsKey(name))
            {
                Instance._eventCompleteCallbacks[name] -= callback;
            }
        }

        public static void InvokeEventCompleteEvent(string name)
        {
            if (Instance._eventCompleteCallbacks.TryGetValue(name, out Action<string> value))
            {
                value(name);
            }
        }

        #endregion

        #region MobDestroy
        /// <summary>
        /// Per-mob destroy callbacks, keyed by mob id. Each receives the mob id, the attacker and
        /// the boss flag.
        /// </summary>
        private Dictionary<uint, Action<uint, uint, bool>> _mobDestroyCallbacks = new Dictionary<uint, Action<uint, uint, bool>>();
        /// <summary>
        /// Not keyed. Every subscriber hears every boss destroy, whichever mob it was.
        /// </summary>
        private Action<uint, uint> _BossDestroyCallbacks = delegate { };

        public static void RegisterMobDestroyEvent(uint mobID, Action<uint, uint, bool> callback)
        {
            if(!Instance._mobDestroyCallbacks.ContainsKey(mobID))
            {
                Instance._mobDestroyCallbacks.Add(mobID, delegate { });
            }

            Instance._mobDestroyCallbacks[mobID] += callback;
        }

        public static void DeregisterMobDestroyEvent(uint mobID, Action<uint, uint, bool> callback)
        {
            if (Instance._mobDestroyCallbacks.ContainsKey(mobID))
            {
                Instance._mobDestroyCallbacks[mobID] -= callback;
            }
        }

        /// <summary>
        /// Per-mob callbacks run first, then the boss list. For example, mob 12 destroyed by
        /// attacker 5 as a boss calls the mob 12 entry with (12, 5, true), then the boss list with
        /// (12, 5). If a callback throws, the steps after it are skipped.
        /// </summary>
        public static void InvokeMobDestroyEvent(uint mobID, uint attacker, bool isBoss)
        {
            if (Instance._mobDestroyCallbacks.TryGetValue(mobID, out Action<uint, uint, bool> value))
            {
                value(mobID, attacker, isBoss);
            }

            // The boss list fires even when no per-mob entry exists for this id.
            if (isBoss)
            {
                InvokeBossDestroyEvent(mobID, attacker);
            }
        }

        public static void RegisterBossDestroyEvent(Action<uint, uint> callback)
        {
            Instance._BossDestroyCallbacks += callback;
        }

        public static void DeregisterBossDestroyEvent(Action<uint, uint> callback)
        {
            Instance._BossDestroyCallbacks -= callback;
        }

        /// <summary>
        /// Private, so boss destroy callbacks fire only through InvokeMobDestroyEvent with isBoss
        /// true.
        /// </summary>
        private static void InvokeBossDestroyEvent(uint mobID, uint attacker)
        {
            Instance._BossDestroyCallbacks(mobID, attacker);
        }
        #endregion

        #region MobDeath
        /// <summary>
        /// Receives every mob death regardless of id, so it must filter by mob id itself if it
        /// needs to.
        /// </summary>
        private Action<uint, uint, bool> _allMobDeathCallbacks = delegate { };
        private Dictionary<uint, Action<uint, uint, bool>> _mobDeathCallbacks = new Dictionary<uint, Action<uint, uint, bool>>();
        private Action<uint, uint> _BossDeathCallbacks = delegate { };

        public static void RegisterAllMobDeathEvent(Action<uint, uint, bool> callback)
        {
            Instance._allMobDeathCallbacks += callback;
        }

        public static void DeregisterAllMobDeathEvent(Action<uint, uint, bool> callback)
        {
            Instance._allMobDeathCallbacks -= callback;
        }

        /// <summary>
        /// Private. It is reached only from InvokeMobDeathEvent, which calls it before any per-mob
        /// or boss callback.
        /// </summary>
        private static void InvokeAllMobDeathEvent(uint mobID, uint attacker, bool isBoss)
        {
            Instance._allMobDeathCallbacks(mobID, attacker, isBoss);
        }

        public static void RegisterMobDeathEvent(uint mobID, Action<uint, uint, bool> callback)
        {
            if (!Instance._mobDeathCallbacks.ContainsKey(mobID))
            {
                Instance._mobDeathCallbacks.Add(mobID, delegate { });
            }

            Instance._mobDeathCallbacks[mobID] += callback;
        }

        public static void DeregisterMobDeathEvent(uint mobID, Action<uint, uint, bool> callback)
        {
            if(Instance._mobDeathCallbacks.ContainsKey(mobID))
            {
                Instance._mobDeathCallbacks[mobID] -= callback;
            }
        }

        /// <summary>
        /// The order is all-mob list, then the per-mob entry, then the boss list. For example, mob
        /// 7 killed by attacker 3 as a boss yields all-mob(7, 3, true), mob 7's callbacks(7, 3,
        /// true) and boss(7, 3). A non-boss death stops after the per-mob step.
        /// </summary>
        public static void InvokeMobDeathEvent(uint mobID, uint attacker, bool isBoss)
        {
            InvokeAllMobDeathEvent(mobID, attacker, isBoss);

            if (Instance._mobDeathCallbacks.TryGetValue(mobID, out Action<uint, uint, bool> value))
            {
                value(mobID, attacker, isBoss);
            }

            if (isBoss)
            {
                InvokeBossDeathEvent(mobID, attacker);
            }
        }

        public static void RegisterBossDeathEvent(Action<uint, uint> callback)
        {
            Instance._BossDeathCallbacks += callback;
        }

        public static void DeregisterBossDeathEvent(Action<uint, uint> callback)
        {
            Instance._BossDeathCallbacks -= callback;
        }

        private static void InvokeBossDeathEvent(uint mobID, uint attacker)
        {
            Instance._BossDeathCallbacks(mobID, attacker);
        }
        #endregion

        #region ChangeAttribute
        /// <summary>
        /// Keyed by attribute type, not by source. A change of a given type from any source reaches
        /// all callbacks for that type, and each must check the source id if it cares.
        /// </summary>
        private Dictionary<AttributeCompareCondition.AttributeType, Action<uint, AttributeCompareCondition.AttributeType, float>> _attrChangedCallbacks = new Dictionary<AttributeCompareCondition.AttributeType, Action<uint, AttributeCompareCondition.AttributeType, float>>();
        /// <summary>
        /// One global list. Level changes are not keyed, and every subscriber gets the source id
        /// and the new level.
        /// </summary>
        private Action<uint, Int32> _levelChangedCallbacks = delegate { };

        public static void RegisterAttributeChangedEvent(AttributeCompareCondition.AttributeType attrType, Action<uint, AttributeCompareCondition.AttributeType, float> callback)
        {
            if(!Instance._attrChangedCallbacks.ContainsKey(attrType))
            {
                Instance._attrChangedCallbacks.Add(attrType, delegate { });
            }

            Instance._attrChangedCallbacks[attrType] += callback;
        }

        public static void DeregisterAttributeChangedEvent(AttributeCompareCondition.AttributeType attrType, Action<uint, AttributeCompareCondition.AttributeType, float> callback)
        {
            if(Instance._attrChangedCallbacks.ContainsKey(attrType))
            {
                Instance._attrChangedCallbacks[attrType] -= callback;
            }
        }

        /// <summary>
        /// Unregistered attribute types are ignored. The float is forwarded unchanged to each
        /// callback.
        /// </summary>
        public static void InvokeAttributeChangedEvent(uint source, AttributeCompareCondition.AttributeType attrType, float propotion)
        {
            if(Instance._attrChangedCallbacks.TryGetValue(attrType, out Action<uint, AttributeCompareCondition.AttributeType, float> value))
            {
                value(source, attrType, propotion);
            }
        }

        public static void RegisterLevelChangedEvent(Action<uint, Int32> callback)
        {
            Instance._levelChangedCallbacks += callback;
        }

        public static void DeregisterLevelChangedEvent(Action<uint, Int32> callback)
        {
            Instance._levelChangedCallbacks -= callback;
        }

        public static void InvokeLevelChangedEvent(uint source, Int32 level)
        {
            Instance._levelChangedCallbacks(source, level);
        }
        #endregion


        #region OpenUI
        /// <summary>
        /// Has no key or arguments. Every subscriber runs on each conversation end.
        /// </summary>
        private Action _conversationEndCallbacks = delegate { };

        public static void RegisterConversationEndEvent(Action callback)
        {
            Instance._conversationEndCallbacks += callback;
        }

        public static void DeregisterConversationEndEvent(Action callback)
        {
            Instance._conversationEndCallbacks -= callback;
        }

        public static void InvokeConversationEndEvent()
        {
            Instance._conversationEndCallbacks();
        }
        #endregion

        #region SkillUsed
        /// <summary>
        /// A global list. Each callback gets the user id and the AttackType and filters itself.
        /// </summary>
        private Action<uint, AttackType> _skillUsedCallbacks = delegate { };
        public static void RegisterSkillUsedEvent(Action<uint, AttackType> callback)
        {
            Instance._skillUsedCallbacks += callback;
        }

        public static void DeregisterSkillUsedEvent(Action<uint, AttackType> callback)
        {
            Instance._skillUsedCallbacks -= callback;
        }

        public static void InvokeSkillUsedEvent(uint id, AttackType attackType)
        {
            Instance._skillUsedCallbacks(id, attackType);
        }
        #endregion

        #region EventFlag
        /// <summary>
        /// Keyed by id, but callbacks receive only the bool array and not the id. A handler shared
        /// across ids therefore cannot tell which one fired.
        /// </summary>
        private Dictionary<uint, Action<bool[]>> _eventFlagChangedCallbacks = new Dictionary<uint, Action<bool[]>>();
        public static void RegisterEventFlagChangedEvent(uint id, Action<bool[]> callback)
        {
            if (!Instance._eventFlagChangedCallbacks.ContainsKey(id))
            {
                Instance._eventFlagChangedCallbacks.Add(id, delegate { });
            }

            Instance._eventFlagChangedCallbacks[id] += callback;
        }

        public static void DeregisterEventFlagChangedEvent(uint id, Action<bool[]> callback)
        {
            if (Instance._eventFlagChangedCallbacks.ContainsKey(id))
            {
                Instance._eventFlagChangedCallbacks[id] -= callback;
            }
        }

        public static void InvokeEventFlagChangedEvent(uint id, bool[] values)
        {
            // The array is passed by reference. A callback that changes its elements changes the
            // caller's array and what later callbacks in the same list see.
            if (Instance._eventFlagChangedCallbacks.TryGetValue(id, out Action<bool[]> value))
            {
                value(values);
            }
        }
        #endregion

        #region UIEvent
        /// <summary>
        /// Keyed by a signed UI id, which is passed back to each callback.
        /// </summary>
        private Dictionary<Int32, Action<Int32>> _openUICallbacks = new Dictionary<Int32, Action<Int32>>();

        public  static void RegisterOpenUIEvent(Int32 id, Action<Int32> callback)
        {
            if(!Instance._openUICallbacks.ContainsKey(id))
            {
                Instance._openUICallbacks.Add(id, delegate { });
            }

            Instance._openUICallbacks[id] += callback;
        }

        public static void DeregisterOpenUIEvent(Int32 id, Action<Int32> callback)
        {
            if (Instance._openUICallbacks.ContainsKey(id))
            {
                Instance._openUICallbacks[id] -= callback;
            }
        }

        public static void InvokeOpenUIEvent(Int32 id)
        {
            if (Instance._openUICallbacks.TryGetValue(id, out Action<Int32> value))
            {
                value(id);
            }
        }
        #endregion

        #region PlayerDead
        /// <summary>
        /// Keyed by player id. Register and deregister follow the same seeded pattern as the other
        /// keyed categories.
        /// </summary>
        private Dictionary<uint, Action<uint>> _playerDeadCallbacks = new Dictionary<uint, Action<uint>>();
        public static void RegistePlayerDeadEvent(uint id, Action<uint> callback)
        {
            if (!Instance._playerDeadCallbacks.ContainsKey(id))
            {
                Instance._playerDeadCallbacks.Add(id, delegate { });
            }

            Instance._playerDeadCallbacks[id] += callback;
        }

        public static void DeregisterPlayerDeadEvent(uint id, Action<uint> callback)
        {
            if (Instance._playerDeadCallbacks.ContainsKey(id))
            {
                Instance._playerDeadCallbacks[id] -= callback;
            }
        }

        public static void InvokePlayerDeadEvent(uint id)
        {
            if (Instance._playerDeadCallbacks.TryGetValue(id, out Action<uint> value))
            {
                value(id);
            }
        }
        #endregion

        #region BuffUsed
        /// <summary>
        /// A global list that receives only the buff id.
        /// </summary>
        private Action<int> _itemBuffUsedCallbacks = delegate { };
        public static void RegisterItemBuffUsedEvent(Action<int> callback)
        {
            Instance._itemBuffUsedCallbacks += callback;
        }

        public static void DeregisterItemBuffUsedEvent(Action<int> callback)
        {
            Instance._itemBuffUsedCallbacks -= callback;
        }

        public static void InvokeItemBuffUsedEvent(int buffID)
        {
            Instance._itemBuffUsedCallbacks(buffID);
        }
        #endregion

        #region CharEquipChanged
        /// <summary>
        /// A global list keyed by nothing. Every subscriber gets the character id of every
        /// equipment change.
        /// </summary>
        private Action<ulong> charEquipChangedCallbacks = delegate { };

        public static void RegisterCharEquipChangedEvent(Action<ulong> callback)
        {
            Instance.charEquipChangedCallbacks += callback;
        }

        public static void DeregisterCharEquipChangedEvent(Action<ulong> callback)
        {
            Instance.charEquipChangedCallbacks -= callback;
        }

        public static void InvokeCharEquipChangedEvent(ulong charID)
        {
            Instance.charEquipChangedCallbacks(charID);
        }
        #endregion

        /// <summary>
        /// Private, so Instance is the only path to it.
        /// </summary>
        private EventCenter()
		{
            Zenlebex.Sqs.Common.InteractionManager.TriggerEventRaised += OnTriggerEventRaised;
		}

        /// <summary>
        /// Trigger names with no registered callbacks are dropped. Otherwise the name, trigger kind
        /// and time are forwarded unchanged.
        /// </summary>
        private void OnTriggerEventRaised(string name, Zenlebex.Sqs.Common.InteractionManager.TriggerEvent triggerEvent, float time)
        {
            if(_triggerEventCallbacks.TryGetValue(name, out Action<string, InteractionManager.TriggerEvent, float> value))
            {
                value(name, triggerEvent, time);
            }
        }
    }
}
