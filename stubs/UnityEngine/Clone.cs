// Stand-in for Unity's Object.Instantiate: clones a whole hierarchy, copies the serialized fields of every component
// (public, or [SerializeField], and not [NonSerialized]) and remaps references that point inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Clone
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name;
                return copy;
            }

            var sourceRoot = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var cloneRoot = CloneObject(sourceRoot, map, pairs);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);

            var t = cloneRoot.transform;
            if (position.HasValue)
            {
                t.SetParentSilently(parent);
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent != null)
            {
                t.SetParentSilently(parent);
                if (worldPositionStays)
                {
                    t.position = sourceRoot.transform.position;
                    t.rotation = sourceRoot.transform.rotation;
                }
            }

            Register(cloneRoot);
            if (cloneRoot.activeInHierarchy) Engine.ActiveChanged(cloneRoot, true);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var tr = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, tr) { layer = source.layer, tag = source.tag };
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = tr;
            pairs.Add((source.transform, tr));
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                var cc = CloneObject(child.gameObject, map, pairs);
                cc.transform.parentTransform = tr;
                tr.children.Add(cc.transform);
                cc.transform.Changed();
            }
            return go;
        }

        static void Register(GameObject go)
        {
            Engine.Register(go);
            foreach (var c in go.components)
                Engine.Track(c);
            foreach (var child in go.transform.children) Register(child.gameObject);
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                if (!IsSerializable(f.FieldType)) continue;
                f.SetValue(to, CloneValue(f.GetValue(from), map));
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            // Here every value type counts as serializable, so a custom struct field is copied
            // even without [Serializable], while Unity copies such a struct only when its type is
            // marked [Serializable].
            if (t.IsValueType) return true;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field stays null in the clone here, while Unity does not keep null in a
                // field whose type is a plain [Serializable] class and gives the clone a new
                // default instance of that class.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Events.UnityEventBase ev: return ev.CloneFor(map);
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (!IsSerializable(type)) return value;
            // The copy is built from the value's runtime type, so a subclass instance stays a
            // subclass with all its fields; Unity serializes such a plain class field by its
            // declared type, so its clone gets an instance of that type without the subclass's
            // extra fields.
            var clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map);
            return clone;
        }

        static void SetParentSilently(this Transform t, Transform parent)
        {
            t.parentTransform?.children.Remove(t);
            t.parentTransform = parent;
            parent?.children.Add(t);
            t.Changed();
        }
    }
}
