// Replacement for PoolManager's SpawnPool: a named group that reuses instances of its prefabs.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        /// <summary>Name in PoolManager.Pools; empty takes the GameObject's name.</summary>
        public string poolName = "";
        /// <summary>Prefabs the view gives the pool, each made into a PrefabPool on Awake.</summary>
        public Transform[] prefabList;
        public int preloadAmount = 0;

        public readonly PrefabsDict prefabs = new PrefabsDict();
        private readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

        internal Transform group
        {
            get { return transform; }
        }

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
                poolName = gameObject.name.Replace("(Clone)", "");
            PoolManager.Pools[poolName] = this;
            if (prefabList != null)
            {
                foreach (Transform prefab in prefabList)
                {
                    if (prefab != null && GetPrefab(prefab) == null)
                    {
                        PrefabPool pp = new PrefabPool(prefab);
                        pp.preloadAmount = preloadAmount;
                        CreatePrefabPool(pp);
                    }
                }
            }
        }

        void OnDestroy()
        {
            SpawnPool current;
            if (PoolManager.Pools.TryGetValue(poolName, out current) && current == this)
                PoolManager.Pools.Remove(poolName);
        }

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (GetPrefab(prefabPool.prefab) != null)
                return;
            prefabPool.spawnPool = this;
            prefabPools.Add(prefabPool);
            prefabs[prefabPool.prefab.name] = prefabPool.prefab;
            prefabPool.PreloadInstances();
        }

        /// <summary>The prefab when this pool holds a PrefabPool of it, else null.</summary>
        public Transform GetPrefab(Transform prefab)
        {
            PrefabPool pp = FindPrefabPool(prefab);
            return pp == null ? null : pp.prefab;
        }

        public Transform Spawn(Transform prefab)
        {
            PrefabPool pp = FindPrefabPool(prefab);
            if (pp == null)
            {
                pp = new PrefabPool(prefab);
                pp.preloadAmount = 0;
                CreatePrefabPool(pp);
            }
            pp.Forget();
            Transform inst;
            if (pp.despawned.Count > 0)
            {
                inst = pp.despawned[0];
                pp.despawned.RemoveAt(0);
            }
            else
            {
                inst = pp.SpawnNew();
            }
            pp.spawned.Add(inst);
            inst.gameObject.SetActive(true);
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public bool IsSpawned(Transform instance)
        {
            foreach (PrefabPool pp in prefabPools)
                if (pp.spawned.Contains(instance))
                    return true;
            return false;
        }

        /// <summary>Sends OnDespawned, deactivates the instance and takes it back under the pool.</summary>
        public void Despawn(Transform instance)
        {
            foreach (PrefabPool pp in prefabPools)
            {
                if (pp.spawned.Remove(instance))
                {
                    instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
                    instance.gameObject.SetActive(false);
                    Attach(instance, pp.prefab);
                    pp.despawned.Add(instance);
                    return;
                }
            }
            Debug.LogWarning(string.Format("SpawnPool {0}: {1} was not spawned by this pool", poolName, instance.name));
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfter(instance, seconds));
        }

        private IEnumerator DespawnAfter(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (instance != null && IsSpawned(instance))
                Despawn(instance);
        }

        /// <summary>Despawns every instance this pool has out.</summary>
        public void ClearAll()
        {
            foreach (PrefabPool pp in prefabPools)
            {
                pp.Forget();
                foreach (Transform inst in new List<Transform>(pp.spawned))
                    Despawn(inst);
            }
        }

        internal void Attach(Transform inst, Transform prefab)
        {
            inst.parent = group;
            inst.localPosition = prefab.localPosition;
            inst.localRotation = prefab.localRotation;
            inst.localScale = prefab.localScale;
        }

        private PrefabPool FindPrefabPool(Transform prefab)
        {
            foreach (PrefabPool pp in prefabPools)
                if (pp.prefab == prefab)
                    return pp;
            return null;
        }
    }

    /// <summary>The pool's prefabs by name.</summary>
    public class PrefabsDict : Dictionary<string, Transform>
    {
    }
}
