// Stand-in for Unity's Transform and RectTransform: a parent/child hierarchy with local position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Transform keeps its local position, rotation and scale plus its parent and children. It
    /// works out its world pose from the chain of parents and caches that pose until something up
    /// the chain changes. SetParent moves a transform between parents and by default keeps its
    /// world pose.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // Every change takes a new number from one counter, so the largest number up the chain tells whether
        // the cached world pose of this transform is still right.
        static long changeCounter;
        long changedAt = ++changeCounter;
        long poseStamp = -1;
        Vector3 worldPosition;
        Quaternion worldRotation;
        Vector3 worldScale;

        internal void Changed() => changedAt = ++changeCounter;

        internal long ChainStamp()
        {
            long s = 0;
            for (var t = this; t != null; t = t.parentTransform)
                if (t.changedAt > s) s = t.changedAt;
            return s;
        }

        void Pose()
        {
            long stamp = ChainStamp();
            if (stamp == poseStamp) return;
            if (parentTransform == null)
            {
                worldPosition = m_LocalPosition;
                worldRotation = m_LocalRotation;
                worldScale = m_LocalScale;
            }
            else
            {
                var p = parentTransform;
                p.Pose();
                worldScale = Vector3.Scale(p.worldScale, m_LocalScale);
                worldRotation = p.worldRotation * m_LocalRotation;
                worldPosition = p.worldPosition + p.worldRotation * Vector3.Scale(p.worldScale, m_LocalPosition);
            }
            poseStamp = stamp;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set { m_LocalPosition = value; Changed(); }
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set { m_LocalRotation = value; Changed(); }
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set { m_LocalScale = value; Changed(); }
        }

        public Vector3 position
        {
            get { Pose(); return worldPosition; }
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get { Pose(); return worldRotation; }
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get { Pose(); return worldScale; }
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            // Only the direction in the XY plane counts: the value becomes a rotation about z, so
            // any z part is dropped, unlike Unity, which rotates right onto the full vector.
            set => rotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            // As with right, this gives only a rotation about z, built from the x and y of the
            // value.
            set => rotation = Quaternion.Euler(0, 0, Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            // Turns right, not forward, toward the target, by a rotation about z only, while
            // Unity's LookAt points forward at it in 3D.
            rotation = Quaternion.Euler(0, 0, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            bool wasActive = gameObject.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            Changed();
            Engine.Structure++;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : scale.x, ps.y != 0 ? scale.y / ps.y : scale.y, ps.z != 0 ? scale.z / ps.z : scale.z);
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) Engine.ActiveChanged(gameObject, nowActive);
        }

        /// <summary>Adding a RectTransform to an object replaces its Transform, keeping place and hierarchy.</summary>
        internal RectTransform BecomeRect()
        {
            var rect = new RectTransform { m_LocalPosition = m_LocalPosition, m_LocalRotation = m_LocalRotation, m_LocalScale = m_LocalScale, gameObject = gameObject };
            rect.parentTransform = parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
            foreach (var c in children)
            {
                c.parentTransform = rect;
                rect.children.Add(c);
            }
            var components = gameObject.components;
            components[components.IndexOf(this)] = rect;
            gameObject.transform = rect;
            destroyed = true;
            return rect;
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                    if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex() => parentTransform == null ? Engine.RootIndex(this) : parentTransform.children.IndexOf(this);
    }

    /// <summary>
    /// UI transform. There is no layout pass: anchoredPosition is the local position, and rect is sizeDelta around the pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
