/*
 * Spawns pooled bullet objects, gives each a runtime ID and keeps them in a static registry so
 * they can be removed singly, by spawner, or all at once. SpawnBullet picks a placement path:
 * without an initial position the bullet goes to a named child slot of the spawning actor or to
 * the actor itself, otherwise to the given position and rotation. Both spawn paths load the prefab
 * named by the bullet's attribute data and configure its components. They stop it colliding with
 * the spawner, then overwrite the BulletID in its spawn data with NextID before registering it.
 * Each removal method calls DestroyBullet on the registered bullet before dropping it from the
 * dictionary.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class BulletManager
{
    /// <summary>
    /// Next runtime ID to hand out; it starts at 0, so the first bullet spawned gets ID 0.
    /// </summary>
    private static uint _bulletID = 0;
    public static uint NextID
    {
        get
        {
            // Wraps before the increment would overflow: when the counter holds uint.MaxValue it
            // is reset, so that call returns 0 and the counter becomes 1; uint.MaxValue itself is
            // never issued.
            if (_bulletID == uint.MaxValue)
            {
                _bulletID = 0;
            }

            return _bulletID++;
        }
    }

    /// <summary>
    /// Registry keyed by the runtime ID from NextID, not by the attribute-table ID the caller
    /// passes in.
    /// </summary>
    private static Dictionary<uint, BaseBullet> _bullets = new Dictionary<uint, BaseBullet>();

    public static Dictionary<uint, BaseBullet> Bullets
    {
        get { return _bullets; }
    }


    public static Zenlebex.Sqs.Common.Class.BulletCommon SpawnBullet(Zenlebex.Sqs.Common.Class.BulletCommon.SpawnParams spawnParams, BaseActorComponent actorComp, Collider[] exceptBulletHit = null)
    {
        // A null InitPostion places the bullet relative to the spawner; any value places it at
        // exactly that pose.
        if (spawnParams.InitPostion == null)
        {
            return SpawnBulletByReference(spawnParams, actorComp, exceptBulletHit);

        }
        else
        {
            return SpawnBulletByPosition(spawnParams, actorComp, exceptBulletHit);

        }
    }
    private static Zenlebex.Sqs.Common.Class.BulletCommon SpawnBulletByReference(Zenlebex.Sqs.Common.Class.BulletCommon.SpawnParams spawnParams, BaseActorComponent actorComp, Collider[] exceptBulletHit)
    {
        if (spawnParams.BulletID == 0)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("bulletid  = 0");
        }
        // The attribute's BehaviorTree string is used twice: appended to BulletPrefabDir to name
        // the pooled prefab, and below as the component type name passed to GetComponent, so the
        // prefab must carry a component of that name deriving from BaseBullet.
        GameObject obj_Bullet = Zenlebex.Framework.ResourceManager.Spawn(Zenlebex.Framework.PoolType.TEMP, BulletComponent.BulletPrefabDir + Zenlebex.Sqs.Common.AttributeDatas.BulletsAttributeData.GetBulletAttribute(spawnParams.BulletID).BehaviorTree);
        BulletComponent comp = obj_Bullet.GetComponent<BulletComponent>();
        var bulletCommon = comp.Bullets;
        bulletCommon.SkillID = spawnParams.SkillID;

        comp.SetAttribute(spawnParams.BulletID);


        if (bulletCommon != null)
        {

            comp.SetSpawner(actorComp);

            var bullet = (BaseBullet)obj_Bullet.GetComponent(bulletCommon.BulletAttributes.BehaviorTree);

            if (spawnParams.OptionalParams != null)
            {
                bullet.Params = spawnParams.OptionalParams;
            };
            if (bullet != null)
            {
                bullet.SetBulletObj(bulletCommon);


            }
            // Three placement cases: a slot found on the actor gives the pose, either copied or
            // with the bullet parented when AttachSpawner is set; no slot name at all uses the
            // actor's own transform the same way; a slot name that matches no child leaves the
            // transform as the pool spawned it.
            GameObject slot = Utility.GetChildGameObject(actorComp.gameObject, spawnParams.Slot);

            if (slot != null)
            {

                if (!spawnParams.AttachSpawner)
                {
                    obj_Bullet.transform.position = slot.transform.position;

                    obj_Bullet.transform.rotation = slot.transform.rotation;
                }
                else
                {
                    Utility.Attach(slot, obj_Bullet);
                }
            }
            else if (spawnParams.Slot == null)
            {
                if (!spawnParams.AttachSpawner)
                {
                    obj_Bullet.transform.position = actorComp.gameObject.transform.position;
                    obj_Bullet.transform.rotation = actorComp.gameObject.transform.rotation;
                }
                else
                {
                    Utility.Attach(actorComp.gameObject, obj_Bullet);
                }
            }

            // The pose is read back from the transform after placement so the shared bullet data
            // matches whichever case applied.
            bulletCommon.Position = obj_Bullet.transform.position;
            bulletCommon.Rotation = obj_Bullet.transform.rotation;
            //ignore spawner
            Physics.IgnoreCollision(comp.SpawnerComp.gameObject.collider, bullet.collider);


            bullet.BulletCommon.SpawnData = spawnParams;
            // From here SpawnData.BulletID holds the runtime registry key instead of the attribute
            // ID used above to load the prefab and call SetAttribute; RemoveBullet looks bullets
            // up by this value.
            bullet.BulletCommon.SpawnData.BulletID = NextID;
            // After the counter wraps an ID may still be in use; in that case the new bullet is
            // returned but not registered, so the removal methods never reach it.
            if (!_bullets.ContainsKey(bullet.BulletCommon.SpawnData.BulletID))
            {
                _bullets.Add(bullet.BulletCommon.SpawnData.BulletID, bullet);


            }
        }

        return bulletCommon;
    }

    private static Zenlebex.Sqs.Common.Class.BulletCommon SpawnBulletByPosition(Zenlebex.Sqs.Common.Class.BulletCommon.SpawnParams spawnParams, BaseActorComponent actorComp, Collider[] exceptBulletHit)
    {
        if (spawnParams.BulletID == 0)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("bulletid  = 0");
        }
        GameObject obj_Bullet = Zenlebex.Framework.ResourceManager.Spawn(Zenlebex.Framework.PoolType.TEMP, BulletComponent.BulletPrefabDir + Zenlebex.Sqs.Common.AttributeDatas.BulletsAttributeData.GetBulletAttribute(spawnParams.BulletID).BehaviorTree);
        BulletComponent comp = obj_Bullet.GetComponent<BulletComponent>();
        var bulletCommon = comp.Bullets;
        bulletCommon.SkillID = spawnParams.SkillID;

        comp.SetAttribute(spawnParams.BulletID);


        if (bulletCommon != null)
        {

            comp.SetSpawner(actorComp);

            var bullet = (BaseBullet)obj_Bullet.GetComponent(bulletCommon.BulletAttributes.BehaviorTree);

            if (spawnParams.OptionalParams != null)
            {
                bullet.Params = spawnParams.OptionalParams;
            };
            if (bullet != null)
            {
                bullet.SetBulletObj(bulletCommon);


            }

            // The bullet is placed at the given pose with no parenting, whatever Slot and
            // AttachSpawner hold.
            obj_Bullet.transform.position = (Vector3)spawnParams.InitPostion;
            obj_Bullet.transform.rotation = (Quaternion)spawnParams.InitRotation;
            //ignore spawner
            if (comp.SpawnerComp != null)
            {
                // Guarded here, unlike the slot path, so a bullet whose BulletComponent has no
                // spawner still gets registered.
                Physics.IgnoreCollision(comp.SpawnerComp.gameObject.collider, bullet.collider);
            }


            bullet.BulletCommon.SpawnData = spawnParams;
            bullet.BulletCommon.SpawnData.BulletID = NextID;
            if (!_bullets.ContainsKey(bullet.BulletCommon.SpawnData.BulletID))
            {
                _bullets.Add(bullet.BulletCommon.SpawnData.BulletID, bullet);


            }
        }

        return bulletCommon;
    }
    public static void RemoveBullet(BaseBullet baseBullet)
    {
        // Looks the bullet up by its runtime ID and destroys the registered instance before
        // removing the entry; a bullet not in the registry is left untouched.
        if (_bullets.ContainsKey(baseBullet.BulletCommon.SpawnData.BulletID))
        {
            var id = baseBullet.BulletCommon.SpawnData.BulletID;
            _bullets[id].DestroyBullet();

            _bullets.Remove(id);
        }
    }

    /*
     * 技能退出时兼批量去除子弹组件
     */
    public static void RemoveBulletBySpawnerComp(Zenlebex.Sqs.Common.Class.Actor spawner)
    {
        // Matches are collected first and removed in a second loop, because removing entries
        // inside the index loop would shift ElementAt positions and skip bullets.
        List<BaseBullet> removeBulletList = new List<BaseBullet>();

        for (uint index = 0; index < _bullets.Count; ++index)
        {
            var bullet = _bullets.ElementAt((int)index).Value;
            var bulletAttributes = bullet.BulletCommon;
            if (bulletAttributes.Spawner == spawner)
            {
                removeBulletList.Add(bullet);
                // The flag is set before RemoveBullet runs, so it is already in place when
                // DestroyBullet is called on that bullet.
                if (spawner.IsDead)
                {
                    bullet.IsSpawnerDead = true;
                }
            }
        }

        for (int i = 0, count = removeBulletList.Count; i < count; i++)
        {
            RemoveBullet(removeBulletList[i]);
        }
    }
    public static void ClearBulletList()
    {
        // Destroys every bullet while enumerating and clears only afterwards; calling RemoveBullet
        // here would modify the dictionary during the foreach and throw.
        foreach (var baseBullet in _bullets.Values)
        {
            baseBullet.DestroyBullet();
        }
        _bullets.Clear();
    }
}
