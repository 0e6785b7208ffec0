// Stand-in for Unity's 2D physics: Rigidbody2D velocity moves bodies each fixed step, circle and box colliders,
// overlap and box-cast queries with layer masks, trigger enter/stay/exit and collision enter with a plain push-out.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        /// <summary>
        /// gravityScale is stored but Simulate never applies gravity, so in this stub a Dynamic
        /// body with zero velocity stays where it is, unlike Unity, which accelerates it each step
        /// by Physics2D.gravity times this scale.
        /// </summary>
        public float gravityScale = 1f;
        [SerializeField] bool m_Simulated = true;

        public bool simulated
        {
            get => m_Simulated;
            set
            {
                m_Simulated = value;
                Engine.Structure++;
            }
        }
        public bool freezeRotation;
        public RigidbodyType2D bodyType;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Physics2D.Aabb(this, out var min, out var max);
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        public bool OverlapPoint(Vector2 point) => Physics2D.Overlaps(this, new Physics2D.Shape { center = point, radius = 0f, circle = true });

        /// <summary>
        /// This stub tests the two shapes' current overlap at call time, unlike Unity, which
        /// answers from the contacts found in the last simulation step, so moving a transform and
        /// asking at once can give a different answer than in Unity.
        /// </summary>
        public bool IsTouching(Collider2D other) => Physics2D.Overlaps(this, other);

        internal long shapeStamp = -1;
        internal Vector2 worldCenter;
        internal Vector3 worldScale;
        internal float worldAngle;
        internal Rigidbody2D body;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public float edgeRadius;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
        public Rigidbody2D rigidbody => collider == null ? null : collider.attachedRigidbody;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5
        };

        /// <summary>Layer names are project settings; the host names its layers here.</summary>
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers = true;

        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();

        internal static void Reset()
        {
            contacts.Clear();
            colliders.Clear();
        }

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            ignoredLayers[a, b] = ignore;
            ignoredLayers[b, a] = ignore;
        }

        // ---- shapes ----

        internal struct Shape
        {
            public Vector2 center;
            public bool circle;
            public float radius;
            public Vector2 half;
            public float angle;
        }

        static Shape ShapeOf(Collider2D c)
        {
            long stamp = c.transform.ChainStamp();
            if (stamp != c.shapeStamp)
            {
                c.shapeStamp = stamp;
                c.worldScale = c.transform.lossyScale;
                c.worldAngle = c.transform.eulerAngles.z;
            }
            c.worldCenter = c.transform.TransformPoint(c.offset);
            var s = c.worldScale;
            var sx = Math.Abs(s.x);
            var sy = Math.Abs(s.y);
            if (c is CircleCollider2D cc)
                return new Shape { center = c.worldCenter, circle = true, radius = cc.radius * Math.Max(sx, sy) };
            var box = (BoxCollider2D)c;
            return new Shape { center = c.worldCenter, half = new Vector2(box.size.x * sx / 2f + box.edgeRadius, box.size.y * sy / 2f + box.edgeRadius), angle = c.worldAngle };
        }

        internal static void Aabb(Collider2D c, out Vector3 min, out Vector3 max)
        {
            var s = ShapeOf(c);
            Vector2 ext;
            if (s.circle) ext = new Vector2(s.radius, s.radius);
            else
            {
                float a = s.angle * Mathf.Deg2Rad, ca = Math.Abs(Mathf.Cos(a)), sa = Math.Abs(Mathf.Sin(a));
                ext = new Vector2(s.half.x * ca + s.half.y * sa, s.half.x * sa + s.half.y * ca);
            }
            min = s.center - ext;
            max = s.center + ext;
        }

        static Vector2 Rotate(Vector2 v, float deg)
        {
            float a = deg * Mathf.Deg2Rad, c = Mathf.Cos(a), s = Mathf.Sin(a);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }

        static Vector2 ClosestOnBox(Shape box, Vector2 p)
        {
            var local = Rotate(p - box.center, -box.angle);
            local = new Vector2(Mathf.Clamp(local.x, -box.half.x, box.half.x), Mathf.Clamp(local.y, -box.half.y, box.half.y));
            return box.center + Rotate(local, box.angle);
        }

        /// <summary>Penetration of a into b: depth and the direction that pushes a out of b.</summary>
        static bool Penetration(Shape a, Shape b, out Vector2 normal, out float depth)
        {
            normal = Vector2.zero;
            depth = 0f;
            if (a.circle && b.circle)
            {
                var d = a.center - b.center;
                float dist = d.magnitude, r = a.radius + b.radius;
                if (dist >= r) return false;
                normal = dist > 1e-6f ? d / dist : Vector2.right;
                depth = r - dist;
                return true;
            }
            if (a.circle || b.circle)
            {
                var circle = a.circle ? a : b;
                var box = a.circle ? b : a;
                var local = Rotate(circle.center - box.center, -box.angle);
                bool inside = Math.Abs(local.x) <= box.half.x && Math.Abs(local.y) <= box.half.y;
                Vector2 n;
                float dep;
                if (inside)
                {
                    float dx = box.half.x - Math.Abs(local.x), dy = box.half.y - Math.Abs(local.y);
                    if (dx < dy) { n = new Vector2(Mathf.Sign(local.x), 0); dep = dx + circle.radius; }
                    else { n = new Vector2(0, Mathf.Sign(local.y)); dep = dy + circle.radius; }
                    n = Rotate(n, box.angle);
                }
                else
                {
                    var closest = ClosestOnBox(box, circle.center);
                    var d = circle.center - closest;
                    float dist = d.magnitude;
                    if (dist >= circle.radius) return false;
                    n = dist > 1e-6f ? d / dist : Vector2.right;
                    dep = circle.radius - dist;
                }
                normal = a.circle ? n : -n;
                depth = dep;
                return true;
            }
            // box-box: separating axes
            float best = float.MaxValue;
            Vector2 bestAxis = Vector2.zero;
            foreach (var axis in new[] { Rotate(Vector2.right, a.angle), Rotate(Vector2.up, a.angle), Rotate(Vector2.right, b.angle), Rotate(Vector2.up, b.angle) })
            {
                float pa = Project(a, axis), pb = Project(b, axis);
                float dc = Vector2.Dot(a.center - b.center, axis);
                float overlap = pa + pb - Math.Abs(dc);
                if (overlap <= 0) return false;
                if (overlap < best) { best = overlap; bestAxis = dc >= 0 ? axis : -axis; }
            }
            normal = bestAxis;
            depth = best;
            return true;
        }

        static float Project(Shape box, Vector2 axis) =>
            Math.Abs(Vector2.Dot(Rotate(Vector2.right, box.angle), axis)) * box.half.x + Math.Abs(Vector2.Dot(Rotate(Vector2.up, box.angle), axis)) * box.half.y;

        internal static bool Overlaps(Collider2D a, Shape b) => Penetration(ShapeOf(a), b, out _, out _) || Contains(ShapeOf(a), b.center);

        internal static bool Overlaps(Collider2D a, Collider2D b) => Penetration(ShapeOf(a), ShapeOf(b), out _, out _);

        static bool Contains(Shape s, Vector2 p)
        {
            if (s.circle) return (p - s.center).sqrMagnitude <= s.radius * s.radius;
            var local = Rotate(p - s.center, -s.angle);
            return Math.Abs(local.x) <= s.half.x && Math.Abs(local.y) <= s.half.y;
        }

        // ---- world ----

        static readonly List<Collider2D> enabledColliders = new List<Collider2D>();
        static int enabledStamp = -1;

        /// <summary>Enabled colliders on active objects, with their rigidbodies; kept until the scene's structure changes.</summary>
        static List<Collider2D> EnabledColliders()
        {
            if (enabledStamp == Engine.Structure) return enabledColliders;
            colliders.RemoveAll(c => c.destroyed);
            enabledColliders.Clear();
            foreach (var c in colliders)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                c.body = c.GetComponentInParent<Rigidbody2D>();
                enabledColliders.Add(c);
            }
            enabledStamp = Engine.Structure;
            return enabledColliders;
        }

        static bool Simulated(Collider2D c) => c.body == null || c.body.simulated;

        static readonly List<Collider2D> live = new List<Collider2D>();

        static List<Collider2D> LiveColliders()
        {
            live.Clear();
            foreach (var c in EnabledColliders())
                if (Simulated(c)) live.Add(c);
            return live;
        }

        static bool InDepth(Collider2D c, float minDepth, float maxDepth)
        {
            float z = c.transform.position.z;
            return z >= minDepth && z <= maxDepth;
        }

        static readonly List<Collider2D> found = new List<Collider2D>();

        /// <summary>The colliders that overlap a shape; the list is reused by the next query.</summary>
        static List<Collider2D> Query(Shape shape, int layerMask, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            found.Clear();
            foreach (var c in EnabledColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers || !Simulated(c)) continue;
                if (!InDepth(c, minDepth, maxDepth)) continue;
                if (Penetration(ShapeOf(c), shape, out _, out _)) found.Add(c);
            }
            return found;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircle(point, radius, DefaultRaycastLayers);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => OverlapCircle(point, radius, layerMask, float.NegativeInfinity);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth = float.PositiveInfinity) =>
            Query(new Shape { center = point, circle = true, radius = radius }, layerMask, minDepth, maxDepth).FirstOrDefault();

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) =>
            Fill(Query(new Shape { center = point, circle = true, radius = radius }, layerMask), results);

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers) =>
            Fill(Query(new Shape { center = point, half = size / 2f, angle = angle }, layerMask), results);

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Query(new Shape { center = point, circle = true, radius = 0.0001f }, layerMask).FirstOrDefault();

        static int Fill<T>(IEnumerable<T> items, T[] results)
        {
            int n = 0;
            foreach (var item in items)
            {
                if (n >= results.Length) break;
                results[n++] = item;
            }
            return n;
        }

        /// <summary>All colliders a box meets when swept along a direction, nearest first.</summary>
        static List<RaycastHit2D> Sweep(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            direction = direction.normalized;
            // An infinite distance is cut to 1000 units in this stub, unlike Unity, whose casts
            // have no such limit, so colliders further away are never hit.
            if (float.IsInfinity(distance)) distance = 1000f;
            // The swept box advances in steps of at least 0.05 units, or half its smaller side, so
            // a hit's distance and fraction are the step at which overlap was first found, not the
            // exact contact distance Unity reports; a thin collider can also fall between two
            // steps and be missed.
            float step = Math.Max(0.05f, Math.Min(size.x, size.y) / 2f);
            var candidates = EnabledColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (!c.isTrigger || queriesHitTriggers) && Simulated(c)).ToList();
            var found = new HashSet<Collider2D>();
            for (float d = 0f; ; d = Math.Min(d + step, distance))
            {
                var shape = new Shape { center = origin + direction * d, half = size / 2f, angle = angle };
                foreach (var c in candidates)
                {
                    if (found.Contains(c)) continue;
                    if (!Penetration(ShapeOf(c), shape, out var n, out _)) continue;
                    found.Add(c);
                    var center = c.worldCenter;
                    hits.Add(new RaycastHit2D
                    {
                        collider = c,
                        distance = d,
                        fraction = distance > 0 ? d / distance : 0,
                        centroid = shape.center,
                        point = c is CircleCollider2D ? center - (center - shape.center).normalized * ShapeOf(c).radius : ClosestOnBox(ShapeOf(c), shape.center),
                        normal = (shape.center - center).normalized,
                    });
                }
                if (d >= distance) break;
            }
            return hits;
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Sweep(origin, size, angle, direction, distance, layerMask).FirstOrDefault();

        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Fill(Sweep(origin, size, angle, direction, distance, layerMask), results);

        /// <summary>
        /// In this stub a raycast is a sweep of a 0.01 by 0.01 box, so it can hit colliders that
        /// merely graze the ray, and its point and normal come from the box sweep rather than from
        /// Unity's exact ray-surface hit.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Sweep(origin, new Vector2(0.01f, 0.01f), 0, direction, distance, layerMask).FirstOrDefault();

        // ---- simulation ----

        const float Cell = 4f;

        static readonly Dictionary<(int, int), List<int>> grid = new Dictionary<(int, int), List<int>>();
        static readonly Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();
        static readonly List<KeyValuePair<(Collider2D, Collider2D), bool>> ended = new List<KeyValuePair<(Collider2D, Collider2D), bool>>();

        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = LiveColliders();
            var moved = new HashSet<Rigidbody2D>();
            foreach (var c in colliders)
            {
                var rb = c.body;
                if (rb == null || rb.bodyType == RigidbodyType2D.Static || !moved.Add(rb)) continue;
                if (rb.velocity != Vector2.zero) rb.position += rb.velocity * dt;
                if (rb.angularVelocity != 0f && !rb.freezeRotation) rb.rotation += rb.angularVelocity * dt;
            }

            // broad phase on a grid; a pair is tested only in the first cell both cover
            foreach (var cell in grid.Values) cell.Clear();
            int n = colliders.Count;
            var shapes = new Shape[n];
            var layers = new int[n];
            var firstCell = new (int x, int y)[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = ShapeOf(colliders[i]);
                layers[i] = colliders[i].gameObject.layer;
                Aabb(colliders[i], out var min, out var max);
                firstCell[i] = ((int)Math.Floor(min.x / Cell), (int)Math.Floor(min.y / Cell));
                for (int x = firstCell[i].x; x <= (int)Math.Floor(max.x / Cell); x++)
                    for (int y = firstCell[i].y; y <= (int)Math.Floor(max.y / Cell); y++)
                    {
                        if (!grid.TryGetValue((x, y), out var cell)) grid[(x, y)] = cell = new List<int>();
                        cell.Add(i);
                    }
            }
            touching.Clear();
            foreach (var entry in grid)
            {
                var cell = entry.Value;
                if (cell.Count < 2) continue;
                // a crowded cell (pooled objects parked together) goes by layer, so that a run of an ignored layer is skipped at once
                if (cell.Count > 16) cell.Sort((a, b) => layers[a] != layers[b] ? layers[a].CompareTo(layers[b]) : a.CompareTo(b));
                for (int i = 0; i < cell.Count; i++)
                {
                    int a = cell[i];
                    for (int j = i + 1; j < cell.Count; j++)
                    {
                        int b = cell[j];
                        if (ignoredLayers[layers[a], layers[b]])
                        {
                            int skipped = layers[b];
                            while (j + 1 < cell.Count && layers[cell[j + 1]] == skipped) j++;
                            continue;
                        }
                        var ca = colliders[a];
                        var cb = colliders[b];
                        var ra = ca.body;
                        var rbB = cb.body;
                        if (ra == null && rbB == null) continue;
                        if (ra != null && ra == rbB) continue;
                        if (Math.Max(firstCell[a].x, firstCell[b].x) != entry.Key.Item1 || Math.Max(firstCell[a].y, firstCell[b].y) != entry.Key.Item2) continue;
                        if (!Penetration(shapes[a], shapes[b], out var normal, out var depth)) continue;
                        bool trigger = ca.isTrigger || cb.isTrigger;
                        var key = ca.instanceId < cb.instanceId ? (ca, cb) : (cb, ca);
                        touching[key] = trigger;
                        if (!trigger) Separate(ra, rbB, normal, depth);
                    }
                }
            }

            foreach (var pair in touching)
            {
                var (a, b) = pair.Key;
                // For a pair that stays in contact only OnTriggerStay2D is sent; this stub never
                // sends OnCollisionStay2D, unlike Unity, which sends it each step while two
                // colliders keep touching.
                if (contacts.ContainsKey(pair.Key))
                {
                    if (pair.Value) Notify(a, b, "OnTriggerStay2D");
                }
                else if (pair.Value) Notify(a, b, "OnTriggerEnter2D");
                else NotifyCollision(a, b);
            }
            ended.Clear();
            foreach (var pair in contacts)
                if (!touching.ContainsKey(pair.Key)) ended.Add(pair);
            foreach (var pair in ended)
            {
                var (a, b) = pair.Key;
                if (pair.Value) Notify(a, b, "OnTriggerExit2D");
                else { Send(a, b, "OnCollisionExit2D", new Collision2D { collider = b, otherCollider = a }); Send(b, a, "OnCollisionExit2D", new Collision2D { collider = a, otherCollider = b }); }
            }
            contacts.Clear();
            foreach (var pair in touching) contacts[pair.Key] = pair.Value;
        }

        /// <summary>
        /// The stub resolves a collision only by moving positions apart, weighted by the other
        /// body's share of the total mass; velocities are left unchanged, unlike Unity's solver,
        /// which also changes them, so a body driven into a wall keeps its velocity and is pushed
        /// back every step.
        /// </summary>
        static void Separate(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
        {
            bool da = a != null && a.bodyType == RigidbodyType2D.Dynamic;
            bool db = b != null && b.bodyType == RigidbodyType2D.Dynamic;
            if (!da && !db) return;
            float wa = da ? (db ? b.mass / (a.mass + b.mass) : 1f) : 0f;
            float wb = db ? (da ? a.mass / (a.mass + b.mass) : 1f) : 0f;
            if (da) a.position += normal * depth * wa;
            if (db) b.position -= normal * depth * wb;
        }

        static void Notify(Collider2D a, Collider2D b, string message)
        {
            Send(a, b, message, b);
            Send(b, a, message, a);
        }

        static void NotifyCollision(Collider2D a, Collider2D b)
        {
            Send(a, b, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a });
            Send(b, a, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b });
        }

        /// <summary>Sends a message to the collider's object and, if different, to its rigidbody's object (only while active).</summary>
        static void Send(Collider2D self, Collider2D other, string message, object arg)
        {
            SendTo(self.gameObject, message, arg);
            var rb = self.body;
            if (rb != null && rb.gameObject != self.gameObject) SendTo(rb.gameObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            var components = go.components;
            for (int i = 0; i < components.Count; i++)
            {
                if (!(components[i] is MonoBehaviour mb) || mb.destroyed || Engine.FindMethod(mb.GetType(), message) == null) continue;
                Engine.Send(mb, message, arg);
                if (components != go.components || i >= components.Count || components[i] != mb) break;
            }
        }
    }
}
