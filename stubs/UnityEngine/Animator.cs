// Stand-in for Unity's Animator: plays named states of a controller whose clips (length, loop, events, next state) are
// asset data supplied by the host; animation events are sent by name to the animator's object when their time passes.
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
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public int fullPathHash => shortNameHash;
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        internal static readonly List<Animator> all = new List<Animator>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;

        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state;
        float stateTime;

        public static int StringToHash(string name) => name.GetHashCode();

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            var clip = runtimeAnimatorController?.Find(stateName);
            state = stateName;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * (clip?.length ?? 0f);
        }

        public void CrossFade(string stateName, float duration) => Play(stateName, -1, 0f);

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        public void Rebind()
        {
            state = null;
            stateTime = 0f;
        }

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
                object arg = e.stringParameter != null ? e.stringParameter : e.intParameter != 0 ? (object)e.intParameter : e.floatParameter != 0f ? (object)e.floatParameter : null;
                foreach (var comp in gameObject.components.ToArray())
                    if (comp is MonoBehaviour mb && !mb.destroyed) Engine.Send(mb, e.functionName, arg);
                if (state != playing) return;
            }
            stateTime = to;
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
        public bool isPlaying => false;
    }
}
