// Stand-in for the Unity engine (not rebuilt here): Instantiate's cloning and the filling of serialized fields that a scene file would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<object, object>();
            bool wasBuilding = Runtime.building;
            Runtime.building = true;
            GameObject clone;
            try
            {
                clone = CloneObject(source, null, map);
            }
            finally
            {
                Runtime.building = wasBuilding;
            }
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    foreach (var f in SerializedFields(from.GetType()))
                        f.SetValue(pair.Value, Copy(f.GetValue(from), map));
            if (!wasBuilding) Runtime.Activated(clone);
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var clone = new GameObject(parent == null ? source.name + "(Clone)" : source.name) { layer = source.layer, tag = source.tag };
            clone.SetActiveSilently(source.activeSelf);
            map[source] = clone;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)clone.transform;
            map[from] = to;
            if (parent != null) to.SetParentRaw(parent);
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.anchoredPosition = from.anchoredPosition;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AddComponentCopy(copy);
                map[c] = copy;
            }
            foreach (var child in from.children.ToList())
                CloneObject(child.gameObject, to, map);
            return clone;
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out var inside) ? inside : value;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            // Delegates are copied and rebound to the clones of their targets. Unity does not
            // serialize plain delegate fields, so its clones do not receive them.
            if (value is Delegate d) return Rebind(d, map);
            if (type.IsArray)
            {
                var array = (Array)value;
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                if (map.TryGetValue(value, out var done)) return done;
                var copy = FormatterServices.GetUninitializedObject(type);
                map[value] = copy;
                foreach (var f in SerializedFields(type)) f.SetValue(copy, Copy(f.GetValue(value), map));
                return copy;
            }
            // A field whose reference type lacks [Serializable] is shared with the original here.
            // Unity does not serialize such a field, so its clone keeps its own value.
            return value;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var bound = part.Target != null && map.TryGetValue(part.Target, out var target)
                    ? Delegate.CreateDelegate(part.GetType(), target, part.Method)
                    : part;
                result = Delegate.Combine(result, bound);
            }
            return result;
        }

        internal static void FillScene(List<Component> created)
        {
            foreach (var c in created)
                if (!c.destroyed && c.GetType().Assembly != engine) Fill(c, c.gameObject, 0);
        }

        static void Fill(object target, GameObject owner, int depth)
        {
            if (depth > 8) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var value = Blank(f.FieldType, f.Name, owner, depth);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object Blank(Type type, string fieldName, GameObject owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(Delegate).IsAssignableFrom(type)) return null;
            // A missing GameObject or Transform reference gets a new child named after the field,
            // and an engine component field gets a new component. Unity leaves an unassigned
            // reference null.
            if (type == typeof(GameObject)) return Child(owner, fieldName);
            if (typeof(Transform).IsAssignableFrom(type)) return Child(owner, fieldName).transform;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Resources.Load(fieldName, type);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.Assembly != engine) return null;
                var concrete = type.IsAbstract ? engine.GetTypes().First(t => type.IsAssignableFrom(t) && !t.IsAbstract) : type;
                return Child(owner, fieldName).AddComponent(concrete);
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Placeholder(type, fieldName);
            if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false))
            {
                var value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : FormatterServices.GetUninitializedObject(type);
                Fill(value, owner, depth + 1);
                return value;
            }
            return null;
        }

        static GameObject Child(GameObject owner, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParentRaw(owner.transform);
            return child;
        }
    }
}
