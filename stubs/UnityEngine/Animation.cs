// Stand-in for UnityEngine's Animation and AnimationState: named clip states with time and the playing state; nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time;
        internal bool playing;

        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        readonly List<AnimationState> states = new List<AnimationState>();

        // The state of a clip by name, made on first use from the clips the component holds.
        AnimationState State(string name)
        {
            foreach (AnimationState s in states) if (s.name == name) return s;
            AnimationClip found = clip != null && clip.name == name ? clip : clips.Find(c => c != null && c.name == name);
            if (found == null) return null;
            AnimationState ns = new AnimationState { clip = found, name = name };
            states.Add(ns);
            return ns;
        }

        public AnimationState this[string name] { get { return State(name); } }

        public IEnumerator GetEnumerator()
        {
            if (clip != null) State(clip.name);
            foreach (AnimationClip c in clips) if (c != null) State(c.name);
            return states.ToArray().GetEnumerator();
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = State(name);
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip c, string newName)
        {
            if (c == null) return;
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = c, name = newName });
        }

        public bool Play() { return clip != null && Play(clip.name); }
        /// <summary>
        /// This only sets the playing flag and never advances time, while Unity plays the clip and
        /// moves its time forward each frame.
        /// </summary>
        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null) return false;
            foreach (AnimationState o in states) o.playing = false;
            s.playing = true;
            return true;
        }
        public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.time = 0f; } }
    }
}
