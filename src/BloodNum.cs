/*
 * Shows a floating number that rises at speed units per second for time seconds, then removes
 * itself. Awake saves the starting offset and lifetime. OnSpawned restores them, so a reused
 * pooled instance starts fresh, and marks it as pooled. When time runs out, Update returns a
 * pooled instance to the pool and destroys any other.
 */
using UnityEngine;
using PathologicalGames;

public class BloodNum : UIBase3D
{
    public UILabel number;
    public float time = 1.0f;
    public float speed = 2.0f;

    protected bool beSpawned = true;
    protected bool bePool = false;
    public string poolName = "UIPool";
    protected SpawnPool pool;
    protected Vector3 posBak;
    protected float timeBak;

    /// <summary>
    /// Only the setter matters: it shows the value's decimal text; the private getter always
    /// returns -1.
    /// </summary>
    public int Number
    {
        private get
        {
            return -1;
        }
        set
        {
            string str = value.ToString();

            number.text = str;
        }
    }
  
    void Awake()
    {
        // The pool may not exist yet here; OnSpawned retries the lookup.
        PoolManager.Pools.TryGetValue(poolName, out pool);

        posBak = deltaPos;
        timeBak = time;
        base.Awake();
    }

    void OnSpawned()
    {
        time = timeBak;
        deltaPos = posBak;

        beUpdate = true;
        beSpawned = true;

        // bePool is set only here, so an instance never spawned through the pool is destroyed
        // rather than despawned.
        bePool = true;

        if (pool == null)
        {
            PoolManager.Pools.TryGetValue(poolName, out pool);
        }
    }

    void OnDespawned()
    {
        beSpawned = false;
        NGUITools.SetActive(gameObject, false);
    }

    void Update()
    {
        if (beSpawned)
        {
            deltaPos.y += speed * Time.deltaTime;

            beUpdate = true;

            base.Update();

            time = time - Time.deltaTime;
        
            if (time <= 0f)
            {
                if (bePool)
                {
                    pool.Despawn(transform);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
