/*
 * Tracks, for each actor on the stage, which actors of other camps it holds aggro against, and
 * picks each actor's target from that list. AddActorInStage puts an actor in its camp list (and,
 * for a Mob, its group list) and gives it an aggro table: PlayerAggro for Player, FellowAggro for
 * ClientFollower, plain Aggro otherwise. Each table subscribes to its actor's death and hit
 * events. InitCampData must run before actors are added. After that, Update runs a pass every 0.1
 * s: it pairs actors of every two different camps so tables can add each other, then lets each
 * table choose its highest-valued target. Deaths come back through RemoveActorInStage, which drops
 * the actor from its lists and from every other camp's tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;

public class AggroManager
{
    /// <summary>
    /// Maps each listed actor to an aggro value. _aggroActors keeps the same actors in insertion
    /// order so GetAggroTarget can index them up to AggroCount. The dictionary, the list and
    /// AggroCount are only changed together, in AddToAggroList and RemoveFromAggroList.
    /// </summary>
    private class Aggro : Dictionary<Actor, int>
    {
        /// <summary>
        /// Holds dead actors found during GetAggroTarget's scan so they can be removed after the
        /// loop, because removing them inside it would shift _aggroActors under the index.
        /// </summary>
        private Queue<Actor> _deadActors = new Queue<Actor>();
        private List<Actor> _aggroActors = new List<Actor>();

        /// <summary>
        /// The two handlers attached here are detached only by DeInit, so a table must be DeInit'd
        /// when its actor leaves the stage.
        /// </summary>
        public Aggro(Actor source)
        {
            this.Source = source;
            source.DeathHandler += OnDeath;
            source.OnHitHandler += OnAggroHit;
        }

        public Actor Source { get; private set; }
        public int AggroCount { get; private set; }

        #region Set api

        /// <summary>
        /// Null is ignored. An actor that is not on the list still clears the source's Target if it
        /// matches, so removal also drops a target that was set directly.
        /// </summary>
        public void RemoveFromAggroList(Actor actor)
        {
            if (actor != null)
            {
                if (ContainsKey(actor))
                {
                    Remove(actor);
                    _aggroActors.Remove(actor);
                    AggroCount--;
                }
                if (Source.Target == actor)
                {
                    Source.Target = null;
                }
            }
        }

        /// <summary>
        /// Dead or already-listed actors are skipped. A new actor starts at value 1, and its death
        /// is hooked so OnAggroDeath can drop it.
        /// </summary>
        public void AddToAggroList(Actor actor)
        {
            if (actor != null)
            {
                if (actor.IsDead)
                {
                    return;
                }
                if (!ContainsKey(actor))
                {
                    Add(actor, 1);
                    _aggroActors.Add(actor);
                    actor.DeathHandler += OnAggroDeath;
                    AggroCount++;
                }
            }
        }

        #endregion

        #region Get api

        /// <summary>
        /// Starts from the source's current live target, adding it if unlisted, and uses its value
        /// as the one to beat; the scan then keeps only strictly higher values, so ties keep the
        /// current target. Example: Target A at 1 and B at 3 gives B; B at 1 leaves A.
        /// </summary>
        public virtual Actor GetAggroTarget()
        {
            int aggroValue = 0;
            Actor aggroActor = Source.Target;
            if (aggroActor != null && !aggroActor.IsDead)
            {
                if (!ContainsKey(aggroActor))
                {
                    AddToAggroList(aggroActor);
                }
                aggroValue = this[aggroActor];
            }

            for (int i = 0; i < AggroCount; i++)
            {
                Actor aggroOrign = _aggroActors[i];
                if (aggroOrign.IsDead)
                {
                    _deadActors.Enqueue(aggroOrign);
                    continue;
                }
                if (this[aggroOrign] > aggroValue)
                {
                    aggroValue = this[aggroOrign];
                    aggroActor = aggroOrign;
                } 
            }

            // Removal waits until the scan ends because RemoveFromAggroList changes _aggroActors
            // and AggroCount, which the loop indexes; it also clears Target if the target is one
            // of the dead.
            while (_deadActors.Count > 0)
            {
                RemoveFromAggroList(_deadActors.Dequeue());
            }
            _deadActors.Clear();

            return aggroActor;
        }

        #endregion

        /// <summary>
        /// Writes the chosen target back only when it differs. PlayerAggro overrides this with
        /// nothing, so a player's target is never changed here.
        /// </summary>
        public virtual void Update()
        {
            Actor aggroActor = GetAggroTarget();
            if (aggroActor != Source.Target)
            {
                Source.Target = aggroActor;
            }
        }

        /// <summary>
        /// Called for each cross-camp pair by UpdateActorAggro. Only a Character source gains aggro
        /// this way: an unlisted actor closer than VisualRange in straight-line distance is added.
        /// </summary>
        public virtual void UpdateAggro(Actor actor)
        {
            if (ContainsKey(actor))
            {
                return;
            }

            if (Source is Character)
            {
                Character sourceChar = Source as Character;
                float distance = Vector3.Distance(sourceChar.Position, actor.Position);
                if (distance < sourceChar.VisualRange)
                {
                    AddToAggroList(actor);
                }
            }
        }

        /// <summary>
        /// Adds the bullet's spawner, then subtracts RealEffectValue from its value, so a new entry
        /// at 1 hit for 5 becomes -4. The Contains check covers a dead spawner, which
        /// AddToAggroList skips. When the source has no target, its whole group is pointed at the
        /// pick; GroupID 0 does nothing.
        /// </summary>
        public virtual void OnAggroHit(BulletCommon bullet)
        {
            AddToAggroList(bullet.Spawner);
            if (_aggroActors.Contains(bullet.Spawner))
            {
                this[bullet.Spawner] -= bullet.RealEffectValue;
            }

            Actor actor = GetAggroTarget();
            if(Source.Target == null && actor != null)
            {
                AggroManager.Instance.TriggerGroupTarget(Source.GroupID, actor);
            }
        }

        /// <summary>
        /// When the source dies, removing it from the stage also DeInits this table. If the killer
        /// was a bullet and the source had no target, the source's group is sent after the bullet's
        /// spawner.
        /// </summary>
        public void OnDeath(Actor source, Actor target)
        {
            AggroManager.Instance.RemoveActorInStage(source);

            if (target != null && target is BulletCommon)
            {
                BulletCommon bullet = target as BulletCommon;
                Actor spawner = bullet.Spawner;
                if (Source.Target == null && spawner != null)
                {
                    AggroManager.Instance.TriggerGroupTarget(Source.GroupID, spawner);
                }
            }
        }

        /// <summary>
        /// Unhooks from the dead actor first, then drops it, so that actor's death reaches this
        /// table only once.
        /// </summary>
        public virtual void OnAggroDeath(Actor source, Actor target)
        {
            source.DeathHandler -= OnAggroDeath;
            RemoveFromAggroList(source);
        }

        /// <summary>
        /// Detaches the constructor's handlers and each listed actor's death handler. The entries
        /// stay in the dictionary; ClearAllAggro clears them separately.
        /// </summary>
        public virtual void DeInit()
        {
            Source.DeathHandler -= OnDeath;
            Source.OnHitHandler -= OnAggroHit;
            foreach (var actor in this)
            {
                actor.Key.DeathHandler -= OnAggroDeath;
            }
        }
    }

    /// <summary>
    /// A player never retargets in Update and never gains aggro from proximity. Only when the
    /// IsCounterattack setting is on does a hit add the attacker; if the player had no target, the
    /// attacker becomes the target and OnPlayerSetTarget is raised.
    /// </summary>
    private class PlayerAggro : Aggro
    {
        public PlayerAggro(Actor actor)
            : base(actor)
        {
        }

        public override void Update()
        {
        }

        public override void OnAggroHit(BulletCommon bullet)
        {
            if (Singleton<GameSettingManager>.Instance.IsCounterattack)
            {
                AddToAggroList(bullet.Spawner);
                if (Source.Target == null)
                {
                    Source.Target = bullet.Spawner;
                    if(AggroManager.OnPlayerSetTarget != null)
                    {
                        AggroManager.OnPlayerSetTarget(Source, bullet.Spawner);
                    }
                }
            }
        }

        public override void UpdateAggro(Actor actor)
        {
        }
    }

    /// <summary>
    /// Also listens to hits on the local player, so whoever hits the player enters this follower's
    /// list through OnAggroHit. DeInit detaches that extra handler before the base ones.
    /// </summary>
    private class FellowAggro : Aggro
    {
        private Actor _player;

        public FellowAggro(Actor actor)
            : base(actor)
        {
            Actor player = (Actor)GameNetwork.LocalPlayer;
            player.OnHitHandler += OnAggroHit;
            _player = player;
        }

        public override void DeInit()
        {
            if (_player != null)
            {
                _player.OnHitHandler -= OnAggroHit;
            }
            base.DeInit();
        }
    }

    /// <summary>
    /// Raised by PlayerAggro with the player and the attacker it has just targeted.
    /// </summary>
    public delegate void OnPlayerSetTargetDef(Actor player, Actor attacker);
    public static OnPlayerSetTargetDef OnPlayerSetTarget;

    private static AggroManager _instance;
    /// <summary>
    /// Created on first access and shared by every Aggro through AggroManager.Instance.
    /// </summary>
    public static AggroManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AggroManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Seconds between aggro passes; _updateDuring accumulates frame time toward this interval.
    /// </summary>
    private float _updateInterval = 0.1f;
    private float _updateDuring = 0f;

    /// <summary>
    /// Camp indices below this are handled. AddActorInStage and GetAggroList reject larger ones,
    /// and GetActorsFromCamp returns null for them.
    /// </summary>
    private int _maxCampCount = 5;
    /// <summary>
    /// Only Mob actors are grouped here, keyed by GroupID, for TriggerGroupTarget.
    /// </summary>
    private Dictionary<int, List<Actor>> _actorsInGroups = new Dictionary<int, List<Actor>>();
    private List<List<Actor>> _actorsInCamps = new List<List<Actor>>();
    private Dictionary<Actor, Aggro> _aggroList = new Dictionary<Actor, Aggro>();

    /// <summary>
    /// Must run before AddActorInStage, Update or RemoveActorInStage, which index _actorsInCamps
    /// directly. Calling it again discards every camp list.
    /// </summary>
    public void InitCampData()
    {
        _actorsInCamps.Clear();
        for (int i = 0; i < _maxCampCount; i++)
        {
            _actorsInCamps.Add(new List<Actor>());
        }
    }

    /// <summary>
    /// Returns the live camp list rather than a copy; a camp of 5 or more gives null.
    /// </summary>
    public List<Actor> GetActorsFromCamp(int camp)
    {
        if (camp >= _maxCampCount)
        {
            return null;
        }
        return _actorsInCamps[camp];
    }

    /// <summary>
    /// Copies the actors of every other camp into a new list, and returns null instead of an empty
    /// list when there are none.
    /// </summary>
    public List<Actor> GetOtherDifferentCamp(int camp)
    {
        List<Actor> actorList = new List<Actor>();
        for (int i = 0; i < _actorsInCamps.Count; i++)
        {
            if (i == camp)
            {
                continue;
            }
            if (_actorsInCamps[i].Count > 0)
            {
                for (int j = 0; j < _actorsInCamps[i].Count; j++)
                {
                    actorList.Add(_actorsInCamps[i][j]);
                }
            }
        }
        if (actorList.Count > 0)
        {
            return actorList;
        }
        return null;
    }

    /// <summary>
    /// Returns default(Enumerator) when the camp is out of range or the actor has no table.
    /// </summary>
    public Dictionary<Actor, int>.Enumerator GetAggroList(Actor actor)
    {
        if (actor.Camp >= _maxCampCount)
        {
            return default(Dictionary<Actor, int>.Enumerator);
        }
        if (!_aggroList.ContainsKey(actor))
        {
            return default(Dictionary<Actor, int>.Enumerator);
        }
        return _aggroList[actor].GetEnumerator();
    }

    /// <summary>
    /// Returns false for an out-of-range camp or an already registered actor. Otherwise it files
    /// the actor and creates its table; the type checks run in the order Player, ClientFollower,
    /// then everything else.
    /// </summary>
    public bool AddActorInStage(Actor actor)
    {
        if (actor.Camp >= _maxCampCount)
        {
            return false;
        }

        if (_aggroList.ContainsKey(actor))
        {
            return false;
        }

        _actorsInCamps[actor.Camp].Add(actor);

        if (actor is Mob)
        {
            if (!_actorsInGroups.ContainsKey(actor.GroupID))
            {
                _actorsInGroups.Add(actor.GroupID, new List<Actor>());
            }
            _actorsInGroups[actor.GroupID].Add(actor);
        }

        if (actor is Player)
        {
            _aggroList.Add(actor, new PlayerAggro(actor));
        }
        else if (actor is ClientFollower)
        {
            _aggroList.Add(actor, new FellowAggro(actor));
        }
        else
        {
            _aggroList.Add(actor, new Aggro(actor));
        }

        return true;
    }

    /// <summary>
    /// Expects the actor's camp list, and for a Mob its group list, to exist. The actor's own table
    /// is DeInit'd and dropped, then the actor is removed from each table in other camps; same-camp
    /// tables are not visited.
    /// </summary>
    public bool RemoveActorInStage(Actor actor)
    {
        _actorsInCamps[actor.Camp].Remove(actor);

        if (actor is Mob)
        {
            _actorsInGroups[actor.GroupID].Remove(actor);
        }

        // 主动清除当前单位的仇恨
        if (_aggroList.ContainsKey(actor))
        {
            _aggroList[actor].DeInit();
            _aggroList.Remove(actor);
        }

        // 清除其他所有单位的仇恨目标
        for (int i = 0; i < _actorsInCamps.Count; i ++)
        {
            if (i == actor.Camp)
            {
                continue;
            }

            if (_actorsInCamps[i].Count > 0)
            {
                for (int j = 0; j < _actorsInCamps[i].Count; j++)
                {
                    _aggroList[_actorsInCamps[i][j]].RemoveFromAggroList(actor);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Frame time accumulates, and the interval is subtracted after a pass so the remainder carries
    /// over. Example: 0.06 + 0.06 = 0.12 runs one pass and leaves 0.02. A call runs at most one
    /// pass.
    /// </summary>
    public void Update(float deltaTime)
    {
        _updateDuring += deltaTime;
        if (_updateDuring >= _updateInterval)
        {
            for (int i = 0; i < _maxCampCount; i ++)
            {
                // j starts at i + 1, so each pair of different camps is visited once and no camp
                // is paired with itself: 5 camps give 10 pairs.
                for (int j = i + 1; j < _maxCampCount; j ++)
                {
                    UpdateCampAggro(_actorsInCamps[i], _actorsInCamps[j]);
                }
            }

            for (int i = 0; i < _maxCampCount; i++)
            {
                List<Actor> campList = _actorsInCamps[i];
                int campCount = campList.Count;
                for (int j = 0;j < campCount; j ++)
                {
                    _aggroList[campList[j]].Update();
                }
            }

            _updateDuring -= _updateInterval;
        }
    }

    private void UpdateCampAggro(List<Actor> campA, List<Actor> campB)
    {
        int campASize = campA.Count;
        int campBSize = campB.Count;
        for (int i = 0; i < campASize; i++)
        {
            for (int j = 0; j < campBSize; j++)
            {
                UpdateActorAggro(campA[i], campB[j]);
            }
        }
    }

    /// <summary>
    /// Updates both directions because UpdateCampAggro visits each pair only once.
    /// </summary>
    private void UpdateActorAggro(Actor actorA, Actor actorB)
    {
        _aggroList[actorA].UpdateAggro(actorB);
        _aggroList[actorB].UpdateAggro(actorA);
    }

    /// <summary>
    /// Uses the dictionary indexer, so an unregistered actor throws KeyNotFoundException.
    /// </summary>
    public Actor GetAggroTarget(Actor actor)
    {
        return _aggroList[actor].GetAggroTarget();
    }

    /// <summary>
    /// Ignores aggro and picks the live actor in any other camp with the shortest navigation path
    /// length. Lengths of 0 or less are skipped, and null is returned if no candidate is found.
    /// </summary>
    public Actor GetNearestTarget(Actor sourceActor)
    {
        float minDistance = float.MaxValue;
        Actor target = null;
        int sourceCamp = sourceActor.Camp;
        for (int i = 0; i < _maxCampCount; i++)
        {
            if (i != sourceCamp)
            {
                List<Actor> campList = _actorsInCamps[i];
                for (int j = 0; j < campList.Count; j++)
                {
                    Actor tempTarget = campList[j];
                    if (tempTarget.IsDead)
                    {
                        continue;
                    }
                    float tempDistance = Navigation.CalculatePathLength(sourceActor.Position, tempTarget.Position);
                    if (tempDistance > 0 && tempDistance < minDistance)
                    {
                        minDistance = tempDistance;
                        target = tempTarget;
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Only lists the target at value 1 and does not set Source.Target; the next Update pass
    /// decides that.
    /// </summary>
    public void SetAggroTarget(Actor source, Actor target)
    {
        if (_aggroList.ContainsKey(source))
        {
            _aggroList[source].AddToAggroList(target);
        }
    }

    /// <summary>
    /// Empties the camp lists but keeps all five of them, so InitCampData is not needed again.
    /// Every table is DeInit'd and cleared before the map itself is cleared.
    /// </summary>
    public void ClearAllAggro()
    {
        for (int i = _actorsInCamps.Count, j = 0; j < i; j ++)
        {
            _actorsInCamps[j].Clear();
        }

        _actorsInGroups.Clear();

        foreach (var actor in _aggroList)
        {
            actor.Value.DeInit();
            actor.Value.Clear();
        }

        _aggroList.Clear();
    }

    /// <summary>
    /// Group 0 means no group. Only members without a target are assigned, so existing targets are
    /// kept.
    /// </summary>
    public void TriggerGroupTarget(int groupID, Actor target)
    {
        if (groupID == 0)
        {
            return;
        }
        List<Actor> actors = _actorsInGroups[groupID];
        for (int i = actors.Count, j = 0; j < i; j++)
        {
            Actor actor = actors[j];
            if (actor.Target == null)
            {
                actor.Target = target;
            }
        }
    }
}
