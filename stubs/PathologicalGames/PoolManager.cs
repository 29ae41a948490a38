// Replacement for the PathologicalGames pool manager (PoolManager, SpawnPool, PrefabPool): named
// pools of prefab instances on the engine's Instantiate and SetActive. Spawn reuses a despawned
// instance of the prefab or instantiates a new one; Despawn deactivates it and keeps it for reuse.
// The instance hears OnSpawned after it is spawned and OnDespawned before it is put away.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>The pools by name. A pool destroyed with its scene leaves the list.</summary>
    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        /// <summary>
        /// Makes a pool on a new object of the same name; a pool made with dontDestroyOnLoad true
        /// outlives scene changes, another is destroyed with its scene.
        /// </summary>
        public SpawnPool Create(string poolName, bool dontDestroyOnLoad)
        {
            var go = new GameObject(poolName);
            var pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            pool.dontDestroyOnLoad = dontDestroyOnLoad;
            if (dontDestroyOnLoad)
                Object.DontDestroyOnLoad(go);
            _pools[poolName] = pool;
            return pool;
        }

        public bool ContainsKey(string poolName)
        {
            SpawnPool pool;
            if (!_pools.TryGetValue(poolName, out pool))
                return false;
            if (pool != null)
                return true;
            _pools.Remove(poolName);
            return false;
        }

        /// <summary>The pool of that name; KeyNotFoundException when there is none.</summary>
        public SpawnPool this[string poolName]
        {
            get
            {
                if (!ContainsKey(poolName))
                    throw new KeyNotFoundException("No pool named " + poolName + ".");
                return _pools[poolName];
            }
        }

        /// <summary>Destroys the pool's object, with what is under it. False when there is no such pool.</summary>
        public bool Destroy(string poolName)
        {
            if (!ContainsKey(poolName))
                return false;
            SpawnPool pool = _pools[poolName];
            _pools.Remove(poolName);
            Object.Destroy(pool.gameObject);
            return true;
        }

        internal void Forget(SpawnPool pool)
        {
            SpawnPool known;
            if (pool.poolName != null && _pools.TryGetValue(pool.poolName, out known) && ReferenceEquals(known, pool))
                _pools.Remove(pool.poolName);
        }
    }

    public class PrefabPool
    {
        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        public Transform prefab;
        public int preloadAmount = 1;

        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        public bool dontDestroyOnLoad;

        private readonly Dictionary<string, Transform> _prefabs = new Dictionary<string, Transform>();
        private readonly Dictionary<string, PrefabPool> _prefabPools = new Dictionary<string, PrefabPool>();

        /// <summary>The prefabs this pool holds, by prefab name.</summary>
        public IReadOnlyDictionary<string, Transform> prefabs { get { return _prefabs; } }

        /// <summary>Adds the prefab (once per name) and makes its preloadAmount inactive instances.</summary>
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (prefabPool == null || prefabPool.prefab == null)
                return;
            string name = prefabPool.prefab.name;
            if (_prefabPools.ContainsKey(name))
            {
                Debug.LogWarning("[SpawnPool " + poolName + "] prefab " + name + " is already in the pool.");
                return;
            }
            _prefabPools.Add(name, prefabPool);
            _prefabs.Add(name, prefabPool.prefab);
            for (int i = 0; i < prefabPool.preloadAmount; i++)
            {
                Transform inst = Make(prefabPool, Vector3.zero, Quaternion.identity);
                inst.gameObject.SetActive(false);
                prefabPool.despawned.Add(inst);
            }
        }

        /// <summary>
        /// An active instance of the named prefab at the position and rotation, under the parent
        /// (under the pool when the parent is null); null when the pool has no such prefab.
        /// </summary>
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent)
        {
            PrefabPool pp;
            if (prefabName == null || !_prefabPools.TryGetValue(prefabName, out pp))
            {
                Debug.LogError("[SpawnPool " + poolName + "] has no prefab " + prefabName + ".");
                return null;
            }
            Transform inst = null;
            while (inst == null && pp.despawned.Count > 0)
            {
                inst = pp.despawned[0];
                pp.despawned.RemoveAt(0);
            }
            if (inst == null)
                inst = Make(pp, pos, rot);
            inst.parent = parent != null ? parent : transform;
            inst.position = pos;
            inst.rotation = rot;
            pp.spawned.Add(inst);
            inst.gameObject.SetActive(true);
            inst.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, transform);
        }

        /// <summary>Deactivates a spawned instance and moves it under the parent for reuse.</summary>
        public void Despawn(Transform instance, Transform parent)
        {
            if (instance == null)
                return;
            foreach (PrefabPool pp in _prefabPools.Values)
            {
                if (pp.spawned.Remove(instance))
                {
                    instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
                    instance.gameObject.SetActive(false);
                    instance.parent = parent != null ? parent : transform;
                    pp.despawned.Add(instance);
                    return;
                }
            }
            Debug.LogWarning("[SpawnPool " + poolName + "] " + instance.name + " was not spawned by this pool.");
        }

        public void DespawnAll()
        {
            foreach (PrefabPool pp in _prefabPools.Values)
            {
                foreach (Transform inst in pp.spawned.ToArray())
                    if (inst != null)
                        Despawn(inst);
                pp.spawned.RemoveAll(t => t == null);
            }
        }

        private Transform Make(PrefabPool pp, Vector3 pos, Quaternion rot)
        {
            var go = (GameObject)Object.Instantiate(pp.prefab.gameObject, pos, rot);
            go.name = pp.prefab.name;
            go.transform.parent = transform;
            return go.transform;
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Forget(this);
        }
    }
}
