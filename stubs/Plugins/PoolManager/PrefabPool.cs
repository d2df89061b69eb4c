// Replacement for PoolManager's PrefabPool: the instances of one prefab inside a SpawnPool.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Unlike PoolManager's PrefabPool, this one has no instance limit and no culling of despawned
    /// copies: preloadAmount is its only setting.
    /// </summary>
    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;

        internal SpawnPool spawnPool;
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        internal int totalCount
        {
            get { return spawned.Count + despawned.Count; }
        }

        internal Transform SpawnNew()
        {
            GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
            Transform inst = go.transform;
            go.name = prefab.name + (totalCount + 1).ToString("000");
            spawnPool.Attach(inst, prefab);
            return inst;
        }

        internal void PreloadInstances()
        {
            while (totalCount < preloadAmount)
            {
                Transform inst = SpawnNew();
                inst.gameObject.SetActive(false);
                despawned.Add(inst);
            }
        }

        internal void Forget()
        {
            spawned.RemoveAll(t => t == null);
            despawned.RemoveAll(t => t == null);
        }
    }
}
