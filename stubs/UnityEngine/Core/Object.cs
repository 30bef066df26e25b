// Stand-in for the Unity engine (not rebuilt here): objects, components and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; }

    public class Object
    {
        string m_Name = "";
        internal bool destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object other ? this == other : false;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        internal virtual string Show() => name;
        internal virtual bool SetFromUser(string value) => false;

        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Transform t) t.gameObject.DestroyHierarchy();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var root in Runtime.Roots.ToList())
                root.Collect(result, true, typeof(T));
            return result.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        internal void DestroyComponent()
        {
            if (destroyed) return;
            if (this is Behaviour b && b.enabled && go.activeInHierarchy && Runtime.IsAwake(this))
                Runtime.Send(this, "OnDisable");
            Runtime.Send(this, "OnDestroy");
            destroyed = true;
            go.components.Remove(this);
            Runtime.Forget(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (go != null && go.activeInHierarchy && Runtime.IsAwake(this))
                    Runtime.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Runtime.StopCoroutines(this);
        public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutine(routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class GameObject : Object
    {
        [SerializeField] bool m_Active = true;
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
            Runtime.AddRoot(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        void Attach(Component component)
        {
            component.go = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Runtime.Register(component);
            return component;
        }

        internal void AddComponentCopy(Component component)
        {
            Attach(component);
            Runtime.Track(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));

        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            if (activeInHierarchy || isAsset) Collect(result, true, typeof(T));
            return result.ToArray();
        }

        internal void Collect<T>(List<T> result, bool activeOnly, Type type)
        {
            if (activeOnly && !m_Active) return;
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) result.Add((T)(object)c);
            foreach (var child in transform.children.ToList())
                child.gameObject.Collect(result, activeOnly, type);
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool wasActive = activeInHierarchy;
            m_Active = value;
            bool isActive = activeInHierarchy;
            if (wasActive && !isActive) Runtime.Deactivated(this);
            else if (!wasActive && isActive) Runtime.Activated(this);
        }

        internal void SetActiveSilently(bool value) => m_Active = value;

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            if (activeInHierarchy) Runtime.Deactivated(this);
            foreach (var child in transform.children.ToList())
                child.gameObject.DestroyHierarchy();
            foreach (var c in components.ToList())
            {
                if (Runtime.IsAwake(c)) Runtime.Send(c, "OnDestroy");
                c.destroyed = true;
                Runtime.Forget(c);
            }
            transform.SetParentRaw(null);
            destroyed = true;
            Runtime.RemoveRoot(this);
        }

        internal override string Show() => activeInHierarchy ? "shown" : "hidden";
    }
}
