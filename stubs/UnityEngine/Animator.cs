// Stand-in for Unity's Animator: plays named states of a controller whose clips (length, loop, events, next state, curves)
// are asset data supplied by the host; animation events are sent by name to the animator's object when their time passes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public bool isLooping;
        /// <summary>The state the controller moves to when a clip that does not loop ends (a transition on exit time).</summary>
        public string next;
        public AnimationEvent[] events = new AnimationEvent[0];
        /// <summary>The clip's curves: what they set under the animator's object at a time of the clip (its length: at rest).</summary>
        public Action<Transform, float> curves;

        public AnimationClip() { }

        public AnimationClip(string name, float length, bool loop = false, string next = null, params AnimationEvent[] events)
        {
            this.name = name;
            this.length = length;
            isLooping = loop;
            this.next = next;
            this.events = events;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        /// <summary>The state an animator enters when it starts.</summary>
        public string defaultState;

        public AnimationClip Find(string state) => animationClips.FirstOrDefault(c => c.name == state);
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
    }

    public class Animator : Behaviour
    {
        internal static readonly List<Animator> all = new List<Animator>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        string state;
        float stateTime;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            var clip = runtimeAnimatorController?.Find(stateName);
            var left = runtimeAnimatorController?.Find(state ?? "");
            left?.curves?.Invoke(transform, left.length);
            state = stateName;
            // A negative-infinity time always restarts the state at 0 here, even when that state
            // is already playing, whereas Unity keeps its current time. The layer argument is
            // ignored.
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * (clip?.length ?? 0f);
        }

        // The stand-in's controllers have no transitions driven by parameters, so parameters are taken and not kept.
        public void SetFloat(string name, float value) { }
        public void SetBool(string name, bool value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            EnsureState();
            var clip = runtimeAnimatorController?.Find(state ?? "");
            float length = clip?.length ?? 1f;
            return new AnimatorStateInfo
            {
                stateName = state,
                length = speed > 0 ? length / speed : length,
                normalizedTime = length > 0 ? stateTime / length : 1f,
                speed = speed,
                loop = clip?.isLooping ?? false,
            };
        }

        void EnsureState()
        {
            if (state == null && runtimeAnimatorController != null) state = runtimeAnimatorController.defaultState;
        }

        internal static void UpdateAll()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var a in all.ToArray())
                if (a.enabled && a.gameObject.activeInHierarchy) a.Advance(Time.deltaTime * a.speed);
        }

        void Advance(float dt)
        {
            EnsureState();
            var clip = runtimeAnimatorController?.Find(state ?? "");
            if (clip == null || dt <= 0f) return;
            float from = stateTime;
            float to = stateTime + dt;
            if (from >= clip.length && !clip.isLooping) { stateTime = to; return; }
            string playing = state;
            foreach (var e in clip.events)
            {
                bool crossed = clip.isLooping
                    ? Crossed(from % clip.length, from % clip.length + dt, e.time, clip.length)
                    : e.time >= from && e.time < to || from == 0f && e.time == 0f;
                if (!crossed) continue;
                // Only one argument is passed: the first non-default of string, int and float.
                // Unity chooses by the receiving method's parameter type and can also pass the
                // AnimationEvent itself.
                object arg = e.stringParameter != null ? e.stringParameter : e.intParameter != 0 ? (object)e.intParameter : e.floatParameter != 0f ? (object)e.floatParameter : null;
                foreach (var comp in gameObject.components.ToArray())
                    if (comp is MonoBehaviour mb && !mb.destroyed) Engine.Send(mb, e.functionName, arg);
                if (state != playing) return;
            }
            stateTime = to;
            clip.curves?.Invoke(transform, Math.Min(stateTime, clip.length));
            if (!clip.isLooping && stateTime >= clip.length && clip.next != null)
            {
                state = clip.next;
                stateTime -= clip.length;
            }
        }

        static bool Crossed(float from, float to, float t, float length)
        {
            if (t >= from && t < to) return true;
            return to > length && t < to - length;
        }
    }

    public class Animation : Behaviour
    {
        public bool Play() => true;
        public bool Play(string name) => true;
        /// <summary>
        /// This is always false here, even after Play returns true, unlike Unity, which reports
        /// true while a clip plays.
        /// </summary>
        public bool isPlaying => false;
    }
}
