using UnityEngine;
using System.Collections;

public class SpawnEffect : MonoBehaviour
{
    void Awake()
    {
        timeBak = time;

        // The pool may not be registered yet during Awake; OnSpawned looks it up again if this
        // fails.
        PoolManager.Pools.TryGetValue(poolName, out pool);
        anims = GetComponentsInChildren<Animation>();
        emitters = GetComponentsInChildren<ParticleEmitter>();
        ParticleAnimator[] particleAnimators = GetComponentsInChildren<ParticleAnimator>();

        foreach (ParticleAnimator particleAnimator in particleAnimators)
        {
            // Emitters must not destroy the object themselves, because it goes back to the pool to
            // be reused.
            particleAnimator.autodestruct = false;
        }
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
    ParticleEmitter[] emitters;
    Animation[] anims;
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
        foreach (ParticleEmitter emitter in emitters)
        {
            emitter.emit = true;
            // listen for a particleEmitter becoming inactive indicating the effect has completely played out
            StartCoroutine(ListenForEffectDespawn(emitter));
        }

        // A time of zero or less disables the timed despawn, and the effect stays out until
        // despawned elsewhere.
        if (time > 0)
            Invoke("DeSpawnEffect", time);
    }

    void OnDespawned()
    {
        // beSpawned starts true, so the first despawn still runs and repeated despawns do nothing.
        if (!beSpawned)
            return;

        beSpawned = false;

        // Objects despawned before Start has run are not deactivated here.
        if (isStart)
            gameObject.SetActive(false);
    }


    void DeSpawnEffect()
    {
        // Stops the particle listeners so they do not touch emitters after the object returns to
        // the pool.
        StopAllCoroutines();
        pool.Despawn(transform);
    }
    // used to know when the effect particles have faded away to indicate its free to recycle
    IEnumerator ListenForEffectDespawn(ParticleEmitter emitter)
    {
        // Waits briefly so newly emitting particles have time to appear before particleCount is
        // checked.
        yield return new WaitForSeconds(0.1f);

        // NOTE - a fail safe is used based on time (not manually by user)
        // since the despawn time will exceed the particle life by however long the longest particle remains
        float safetimer = 0f;
        // The wait is capped at the original lifetime, so an emitter that never empties is
        // released after timeBak seconds.
        while (emitter.particleCount > 0 && safetimer < timeBak)
        {
            safetimer += Time.deltaTime;
            yield return null;
        }

        // reset the emitter back in case the user wants to Play again
        emitter.emit = false;


    }


    protected Vector3 rootPos = Vector3.zero;

}
