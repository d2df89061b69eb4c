// Stand-in for UnityEngine's particle components (ParticleSystem, legacy ParticleEmitter and ParticleAnimator): holders of their settings and playing state; no particles exist.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float startDelay;

        bool playing;

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }
        public bool IsAlive() { return playing; }
        public bool IsAlive(bool withChildren) { return playing; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;

        public int particleCount { get { return 0; } }

        public void ClearParticles() { }
    }

    public class ParticleAnimator : Component
    {
        public bool autodestruct;
    }
}
