/*
 * Spawns a mob at a spawn point. When the mob is flagged as an actor, it is recorded in a shared
 * registry under UniqueName for as long as it stays spawned. The mob's despawn event removes the
 * entry through MobDespawn, and Remove unhooks and removes it earlier. The action finishes in the
 * same call.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework.Logging;

public class CreateMobAction : BaseAction
{
    private string _spawnPoint;
    private bool _isActor;
    private string _actorName;

    /// <summary>
    /// Static, so each actor name is unique across all CreateMobAction instances.
    /// </summary>
    public static Dictionary<string, Mob> SpawnMobs = new Dictionary<string, Mob>();

    public CreateMobAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        // Empty
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "SpawnPoint":
                    _spawnPoint = attribute.Value;
                    break;
                case "IsActor":
                    _isActor = bool.Parse(attribute.Value);
                    break;
                case "UniqueName":
                    _actorName = attribute.Value;
                    break;
                default:
                    break;
            }
        }

        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        Mob mob = SpawnManager.Instance.SpawnMob(_spawnPoint);
        if (_isActor)
        {
            if (!SpawnMobs.ContainsKey(_actorName))
            {
                mob.OnDeSpawnHandler += MobDespawn;

                SpawnMobs.Add(_actorName, mob);
            }
            else
            {
                // A duplicate name leaves the mob spawned but unregistered and without the despawn
                // hook.
                CommonLogger.Error("[CreateMobAction.ProcessAction] Mob Actor Name = " + _actorName + " is already in SpawnMob.");
            }
        }

        IsFinish = true;
    }


    private void MobDespawn()
    {
        // Runs from the despawn event, and the hook is added together with the entry, so the entry
        // is present here.
        Mob mob = SpawnMobs[_actorName];
        mob.OnDeSpawnHandler -= MobDespawn;
        SpawnMobs.Remove(_actorName);
    }

    public override void Remove()
    {
        if (_actorName != null && SpawnMobs.ContainsKey(_actorName))
        {
            Mob mob = SpawnMobs[_actorName];
            mob.OnDeSpawnHandler -= MobDespawn;
            
            SpawnMobs.Remove(_actorName);
        }

        base.Remove();
    }
}
