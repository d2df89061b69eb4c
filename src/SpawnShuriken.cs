using UnityEngine;
using System.Collections;

public class SpawnShuriken : MonoBehaviour 
{
    void Awake()
    {
        timeBak = time;

        PoolManager.Pools.TryGetValue(poolName, out pool);
        anims = GetComponentsInChildren<Animation>();
        emitters = GetComponentsInChildren<ParticleSystem>();

    }

    void Start()
    {
        isStart = true;
    }

    public string poolName = "EffectPool";

    public float time = 30.0f;

    bool beSpawned = true;
    float timeBak;
    bool isStart;
    SpawnPool pool;
    Animation[] anims;
    ParticleSystem[] emitters;
    // used to start up the effect when spawned
    void OnSpawned()
    {
        beSpawned = true;

        // stored since despawning resets these times
        time = timeBak;

        if (!pool)
            PoolManager.Pools.TryGetValue(poolName, out pool);

        foreach (Animation anim in anims)
        {
            anim[anim.clip.name].time = 0f;
            anim[anim.clip.name].normalizedTime = 0f;
            anim.Play(anim.clip.name);
        }
        foreach (ParticleSystem emitter in emitters)
        {
            emitter.Play();
            // listen for a particleSystem becoming inactive indicating the effect has completely played out
            StartCoroutine(ListenForEmitDespawn(emitter));
        }
        // A time of zero or less disables the timed despawn.
        if (time > 0)
            Invoke("DespawnEffect", time);

    }

    void DespawnEffect()
    {
        // Stops the particle listeners before the object returns to the pool.
        StopAllCoroutines();
        pool.Despawn(transform);
    }

    void OnDespawned()
    {
        if( !beSpawned ) 
            return;

        beSpawned = false;
        if (isStart)
            gameObject.SetActive(false);
    }
    // used to know when the effect particles have faded away to indicate its free to recycle
    IEnumerator ListenForEmitDespawn(ParticleSystem emitter)
    {
        // The start delay is included so IsAlive is not checked before a delayed system has
        // started; 0.25 seconds is added as margin.
        yield return new WaitForSeconds(emitter.startDelay + 0.25f);

        // NOTE - a fail safe is used based on time (not manually by user)
        // since the despawn time will exceed the particle life by however long the longest particle remains
        float safetimer = 0f;
        // IsAlive(true) also checks child systems; the loop is capped at the original lifetime.
        while (emitter.IsAlive(true) && safetimer < timeBak)
        {
            safetimer += Time.deltaTime;
            yield return null;
        }
        emitter.Stop();
    }

}
