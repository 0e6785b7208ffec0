// Stand-in for the Unity player loop: life-cycle messages by reflection (ScriptOrder honoured), a fixed 1/60 s frame step,
// coroutines, Invoke and delayed Destroy. The host (examples/Play, tests) calls Engine.Load, Engine.Step and Engine.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        /// <summary>
        /// Setting this changes nothing in Step, which always advances by FrameTime and runs
        /// FixedUpdate once per frame, while in Unity it sets the length of each fixed step.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; } = Engine.FrameTime;
        /// <summary>
        /// This is game-clock time built from whole frames of FrameTime, not wall-clock time as in
        /// Unity, so it moves only when Step runs.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<Type, Dictionary<string, Message>> methodCache = new Dictionary<Type, Dictionary<string, Message>>();
        static readonly Dictionary<Type, int> orderCache = new Dictionary<Type, int>();
        static bool behavioursDirty;
        static long sequence;
        static int loading;

        /// <summary>Changes whenever an object is activated, deactivated, enabled, disabled, reparented, added or destroyed.</summary>
        internal static int Structure;

        /// <summary>Called each frame before Update: the host feeds its input here.</summary>
        public static event Action BeforeUpdate;

        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.ToArray().Where(g => !g.destroyed);

        internal static void Register(GameObject go) => gameObjects.Add(go);

        internal static int RootIndex(Transform t) => gameObjects.Where(g => !g.destroyed && g.transform.parent == null).ToList().IndexOf(t.gameObject);

        internal static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.gameObject.name);
            return string.Join("/", parts);
        }

        /// <summary>Builds a scene: Awake and OnEnable wait until the whole build has run, as when Unity loads a scene.</summary>
        public static void Load(Action build)
        {
            loading++;
            try { build(); }
            finally { loading--; }
            if (loading == 0)
            {
                var pending = behaviours.Where(b => !b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                    .OrderBy(b => b.order).ThenBy(b => b.sequence).ToList();
                foreach (var mb in pending) Wake(mb);
                FlushDestroyed();
            }
        }

        /// <summary>Destroys every object and clears the loop, so that a new scene can be loaded in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Time.time = 0;
            Time.unscaledTime = 0;
            Time.frameCount = 0;
            Physics2D.Reset();
            Animator.all.Clear();
            RemoteSettings.Reset();
            PlayerPrefs.Reload();
            Debug.ErrorCount = 0;
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            RunStarts();
            // FixedUpdate runs exactly once per Step here, even when timeScale is 0, and
            // Time.deltaTime read inside it is the frame's scaled step; Unity runs it as many
            // times as fixed steps fit into the scaled time since the last frame, which can be
            // none, and gives fixedDeltaTime there.
            ForEachActive("FixedUpdate");
            Physics2D.Simulate();
            RunCoroutines(c => c.waitFor is WaitForFixedUpdate);
            BeforeUpdate?.Invoke();
            RunStarts();
            ForEachActive("Update");
            RunInvokes();
            RunCoroutines(c => !(c.waitFor is WaitForEndOfFrame) && !(c.waitFor is WaitForFixedUpdate));
            Animator.UpdateAll();
            ForEachActive("LateUpdate");
            RunCoroutines(c => c.waitFor is WaitForEndOfFrame);
            FlushDestroyed();
            PlayerPrefs.Flush();
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (var mb in SortedBehaviours())
                if (!mb.destroyed && mb.awoken) Send(mb, "OnApplicationPause", paused);
        }

        // ---- life cycle ----

        static int OrderOf(Type t)
        {
            if (!orderCache.TryGetValue(t, out int order))
            {
                var attr = t.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "ScriptOrder");
                order = attr == null ? 0 : Convert.ToInt32(attr.GetType().GetField("order")?.GetValue(attr) ?? 0);
                orderCache[t] = order;
            }
            return order;
        }

        internal static void ComponentAdded(Component c)
        {
            Track(c);
            if (loading == 0 && c is MonoBehaviour m && c.gameObject.activeInHierarchy) Wake(m);
        }

        internal static void Track(Component c)
        {
            Structure++;
            if (c is Collider2D col) Physics2D.colliders.Add(col);
            if (c is Animator an) Animator.all.Add(an);
            if (!(c is MonoBehaviour mb)) return;
            mb.order = OrderOf(mb.GetType());
            mb.sequence = ++sequence;
            behaviours.Add(mb);
            behavioursDirty = true;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake", null);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.enabledCalled)
            {
                mb.enabledCalled = true;
                Send(mb, "OnEnable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            Structure++;
            if (loading > 0) return;
            var list = new List<MonoBehaviour>();
            CollectBehaviours(go, list);
            if (active)
            {
                foreach (var mb in list)
                {
                    if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                    if (!mb.awoken) Wake(mb);
                    else if (mb.enabled && !mb.enabledCalled)
                    {
                        mb.enabledCalled = true;
                        Send(mb, "OnEnable", null);
                    }
                }
            }
            else
            {
                foreach (var mb in list)
                {
                    StopAllCoroutines(mb);
                    if (mb.enabledCalled && !mb.destroyed)
                    {
                        mb.enabledCalled = false;
                        Send(mb, "OnDisable", null);
                    }
                }
            }
        }

        static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) list.Add(mb);
            foreach (var child in go.transform.children.ToArray())
                CollectBehaviours(child.gameObject, list);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            Structure++;
            if (!(b is MonoBehaviour mb) || loading > 0 || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled)
            {
                if (!mb.awoken) Wake(mb);
                else if (!mb.enabledCalled)
                {
                    mb.enabledCalled = true;
                    Send(mb, "OnEnable", null);
                }
            }
            else if (mb.enabledCalled)
            {
                mb.enabledCalled = false;
                Send(mb, "OnDisable", null);
            }
        }

        static List<MonoBehaviour> SortedBehaviours()
        {
            if (behavioursDirty)
            {
                behaviours.RemoveAll(b => b.destroyed);
                var sorted = behaviours.OrderBy(b => b.order).ThenBy(b => b.sequence).ToList();
                behaviours.Clear();
                behaviours.AddRange(sorted);
                behavioursDirty = false;
            }
            return behaviours;
        }

        static void RunStarts()
        {
            foreach (var mb in SortedBehaviours().ToArray())
            {
                if (mb.started || mb.destroyed || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                Send(mb, "Start", null);
            }
        }

        static MonoBehaviour[] buffer = new MonoBehaviour[256];

        static void ForEachActive(string message)
        {
            var list = SortedBehaviours();
            int n = list.Count;
            if (buffer.Length < n) buffer = new MonoBehaviour[n * 2];
            list.CopyTo(buffer);
            for (int i = 0; i < n; i++)
            {
                var mb = buffer[i];
                if (!mb.started || mb.destroyed || !mb.enabled || FindMessage(mb.GetType(), message) == null || !mb.gameObject.activeInHierarchy) continue;
                Send(mb, message, null);
            }
        }

        /// <summary>A message method found by name, with a compiled call: (target, argument) → result.</summary>
        internal sealed class Message
        {
            public MethodInfo Method;
            public Func<object, object, object> Call;
        }

        internal static MethodInfo FindMethod(Type type, string name) => FindMessage(type, name)?.Method;

        static Message FindMessage(Type type, string name)
        {
            if (!methodCache.TryGetValue(type, out var methods)) methodCache[type] = methods = new Dictionary<string, Message>(StringComparer.Ordinal);
            if (methods.TryGetValue(name, out var message)) return message;
            MethodInfo m = null;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length == 0 ? 1 : 0)
                    .FirstOrDefault();
                if (m != null) break;
            }
            message = m == null ? null : new Message { Method = m, Call = Compile(m) };
            methods[name] = message;
            return message;
        }

        static Func<object, object, object> Compile(MethodInfo m)
        {
            var target = Expression.Parameter(typeof(object));
            var arg = Expression.Parameter(typeof(object));
            var ps = m.GetParameters();
            var args = ps.Length == 0 ? new Expression[0] : new Expression[]
            {
                Expression.Condition(Expression.Equal(arg, Expression.Constant(null)), Expression.Default(ps[0].ParameterType), Expression.Convert(arg, ps[0].ParameterType)),
            };
            Expression call = Expression.Call(Expression.Convert(target, m.DeclaringType), m, args);
            call = m.ReturnType == typeof(void)
                ? Expression.Block(call, Expression.Constant(null))
                : (Expression)Expression.Convert(call, typeof(object));
            return Expression.Lambda<Func<object, object, object>>(call, target, arg).Compile();
        }

        /// <summary>Calls a message method on one object; a coroutine-returning message is started as a coroutine.</summary>
        internal static bool Send(Object target, string name, object arg)
        {
            var message = FindMessage(target.GetType(), name);
            if (message == null) return false;
            object result;
            try
            {
                result = message.Call(target, arg);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            return true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)mb && c.root == routine).ToArray()) StopCoroutine(mb, c);
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, mb)).ToArray()) StopCoroutine(mb, c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= c.resumeTime;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case IEnumerator e when !(e is CustomYieldInstruction): return true;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        static Coroutine[] running = new Coroutine[64];

        static void RunCoroutines(Func<Coroutine, bool> phase)
        {
            int n = coroutines.Count;
            if (running.Length < n) running = new Coroutine[n * 2];
            coroutines.CopyTo(running);
            for (int i = 0; i < n; i++)
            {
                var c = running[i];
                if (c.done || !phase(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { StopCoroutine(c.owner, c); continue; }
                if (!Ready(c)) continue;
                Advance(c);
            }
        }

        /// <summary>Runs a coroutine until its next yield that has to wait.</summary>
        static void Advance(Coroutine c)
        {
            c.waitFor = null;
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is CustomYieldInstruction cy)
                {
                    if (!cy.keepWaiting) continue;
                    c.waitFor = cy;
                    return;
                }
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                if (y is Coroutine other && other.done) continue;
                if (y is AsyncOperation op && op.isDone) continue;
                c.waitFor = y;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat) => invokes.Add((mb, method, Time.time + time, repeat));

        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => ReferenceEquals(i.mb, mb) && i.method == method);

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time) continue;
                invokes.Remove(inv);
                if (inv.mb.destroyed) continue;
                if (inv.repeat >= 0) invokes.Add((inv.mb, inv.method, inv.at + Math.Max(inv.repeat, FrameTime), inv.repeat));
                if (inv.mb.gameObject.activeInHierarchy) Send(inv.mb, inv.method, null);
            }
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        static void FlushDestroyed()
        {
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.at > Time.time) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            Structure++;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                var list = new List<MonoBehaviour>();
                CollectBehaviours(go, list);
                foreach (var mb in list)
                {
                    StopAllCoroutines(mb);
                    if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy", null);
                }
                MarkDestroyed(go);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                behavioursDirty = true;
                gameObjects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Transform tr)
            {
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                    if (mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable", null); }
                    if (mb.awoken) Send(mb, "OnDestroy", null);
                    behavioursDirty = true;
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
        }
    }
}
