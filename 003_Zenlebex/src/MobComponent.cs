/*
 * Drives a pooled Mob actor. SetAttribute creates or reuses the Mob, loads its data, puts it in
 * camp 2, spawns its model from the Mob pool and marks the HP bar as an enemy's. OnDeath turns off
 * HP display and collision and plays the coin and death effects. When the killing bullet came from
 * a player or a follower, OnDeath also credits experience and gold to the local player, then
 * starts the death state and the death animation. On despawn the mob is unregistered, and its
 * world-boss handlers and render model are released.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.Class;
using System;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;

public class MobComponent : CharacterComponent
{
    private Mob _mob;

    public Mob Mob
    {
        get
        {
            return _mob;
        }
    }

    public string SpawnEffect;

    #region override
    public override void OnDespawn()
    {
        // _mob is null if SetAttribute never ran, so the spawn registry is only touched for a mob
        // that was set up.
        if (_mob != null) SpawnManager.RemoveMob(_mob.ID);
        ResourceManager.Despawn(PoolType.Mob, GameObject);
    }
    #endregion

    //check object valid

    private void OnDespawned()
    {
        // These checks only log an error; cleanup continues whether or not the mob is dead.
        if (!Mob.IsDead)
        {
            CommonLogger.Error(_mob.Name + " is not dead.");
        }
        else if (Mob.HP > 0)
        {
            CommonLogger.Error(_mob.Name + "'s HP = " + Mob.HP);
        }

        OnHitFlashEffect.ClearMaterial();
        Transform.position = Vector3.zero;
        Transform.rotation = Quaternion.identity;
        // Removing a handler that was never added has no effect, so this runs for every mob, boss
        // or not.
        Mob.OnHurtHandler -= StageManager.Instance.OnWorldBossHurt;
        Mob.DeathHandler -= StageManager.Instance.OnWorldBossDeath;
        Mob.IsBoss = false;
        ResourceManager.Despawn(PoolType.Mob, _renderObj);
    }


    #region Settings
    public void SetAttribute(UInt32 attrID)
    {
        // The Mob instance is kept across pool reuses, and only its attributes are reloaded.
        if (_mob == null)
        {
            _mob = new Mob();
        }
        _mob.SetAttribute(attrID);
        _mob.Camp = 2;
        Actor = _mob;
        _mob.Position = Transform.position; //保证刷怪的时候初始位置与刷出怪的位置一致

        _renderObj = ResourceManager.Spawn(PoolType.Mob,
            CharacterPrefabDir + _mob.MobData.Model);
        SetRenderObj(_renderObj);

        _hpComponent.SetIsEnemy(true);
        _hpComponent.SetFirstBlood(true);
        _hpComponent.OnUpdate();

        if (!String.IsNullOrEmpty(SpawnEffect))
        {
            Singleton<EffectManager>.Instance.StartEffect(GameObject, SpawnEffect);
        }
    }

    /// <summary>
    /// Scans every FunctionAttributeData entry and stores each one whose Type appears in types at
    /// that type's position. With {PVELevelMoney, PVELevelExp}, the money entry lands in fdata[0]
    /// and the exp entry in fdata[1]. Returns true only when the match count equals the number of
    /// requested types; fdata is allocated either way, with null left for types that were not
    /// found.
    /// </summary>
    private bool TryGetFunctionData(FunctionAttributeData.FunctionTypes[] types, out FunctionAttributeData[] fdata)
    {
        fdata = new FunctionAttributeData[types.Length];
        var enumerator = BaseData<int, FunctionAttributeData>.Data.GetEnumerator();
        var count = 0;
        while (enumerator.MoveNext())
        {
            var index = Array.IndexOf(types, enumerator.Current.Value.Type);
            if (index >= 0)
            {
                fdata[index] = enumerator.Current.Value;
                count++;
            }
        }
        return count == types.Length;
    }

    public override void OnDeath(Actor source, Actor target)
    {
        _hpComponent.UpdateHP();
        _hpComponent.enable = false;
        // The navigation agent is switched off so the dead mob no longer takes part in collision.
        _navigation.DisableCollition();
        if (_collider != null)
        {
            _collider.enabled = false;
        }
        if (_mob.MobData.Gold > 0) //death effect
        {
            Singleton<EffectManager>.Instance.StartEffect(GameObject, "System_FallCoin");
        }
        if (!string.IsNullOrEmpty(_mob.DeathEffect))
        {
            Singleton<EffectManager>.Instance.StartEffect(GameObject, _mob.DeathEffect);
        }

        if (target != null)
        {
            // Here the second handler argument is the killing bullet, and it is cast directly to
            // BulletCommon.
            var bullet = (BulletCommon)target;
            if (bullet.Spawner != null)
            {
                if (bullet.Spawner is Player || bullet.Spawner is ClientFollower)
                {
                    var expBonus = 1.0;
                    var moneyBonus = 1.0;
                    FunctionAttributeData[] fDatas = null;
                    if (!TryGetFunctionData(new FunctionAttributeData.FunctionTypes[]
                        {FunctionAttributeData.FunctionTypes.PVELevelMoney, FunctionAttributeData.FunctionTypes.PVELevelExp},
                        out fDatas))
                    {
                        CommonLogger.Error("Cannot found function attribute data!!");
                    }
                    // A failed lookup is only logged, so each bonus checks its own slot for null
                    // and otherwise keeps 1.0.
                    if (GameNetwork.BePveExpBonus && fDatas[1] != null)
                    {
                        // The stored bonus is divided by 10000 and added to 1; for example,
                        // LevelExpBonus 2500 gives 1.25.
                        expBonus = 1 + fDatas[1].LevelExpBonus / 10000d;
                        CommonLogger.Debug("expBonus = " + expBonus);
                    }
                    if (GameNetwork.BePveGoldBonus && fDatas[0] != null)
                    {
                        moneyBonus = 1 + fDatas[0].LevelGoldBonus / 10000d;
                        CommonLogger.Debug("moneyBonus = " + moneyBonus);
                    }


                    // Rewards come from the dying mob's table entry and are rounded up. Exp 33
                    // with a 1.25 bonus gives 41.25, credited as 42. Gold is also scaled by 1 plus
                    // the VIP LevelGoldBonus: Gold 10 with VIP bonus 0 and moneyBonus 1.25 gives
                    // 12.5, credited as 13.
                    GameNetwork.LocalPlayer.StageExp += (UInt64)Math.Ceiling(BaseData<UInt32, MobsAttributeData>.Data[source.AttributeID].Exp * expBonus);
                    GameNetwork.LocalPlayer.StagePoint += (UInt64)Math.Ceiling(BaseData<UInt32, MobsAttributeData>.Data[source.AttributeID].Gold * (1f + GameNetwork.LocalPlayer.VIP.LevelGoldBonus) * moneyBonus);
                    if (bullet.Spawner is ClientFollower)
                    {
                        // A kill by a follower is credited to the local player's ID.
                        _deathAttacker = GameNetwork.LocalPlayer.ID;
                    }
                    else
                    {
                        _deathAttacker = ((Player)bullet.Spawner).ID;
                    }
                }
            }
        }

        // The death duration comes from the mob table, while the motion lasts as long as the Death
        // animation clip.
        source.ActorStateManager.SetDeathState(BaseData<UInt32, MobsAttributeData>.Data[source.AttributeID].DeathDuration, false);
        source.ActorStateManager.SetMotionState(MotionIDType.Death, _animationController.AnimationMap[MotionIDType.Death].length);
    }
    #endregion

    private void Update()
    {
        OnUpdate();
    }
}
