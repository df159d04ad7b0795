// Stand-in for the Unity engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is not stored, so this attribute cannot get that component added,
        /// unlike Unity, which adds the required component automatically.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => (name ?? "") + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Host.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Host.Destroy(obj, t);

        // For the host: the live objects of a type in the scene.
        public static T[] FindObjectsOfType<T>() where T : Component =>
            Host.objects.Where(g => g.inScene && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Material material)
                return (T)(Object)material.Copy();
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            GameObject clone = Clone(source);
            clone.transform.position = source.transform.position;
            clone.transform.rotation = source.transform.rotation;
            Host.Release(clone);
            if (original is GameObject) return (T)(Object)clone;
            return (T)(Object)clone.components[source.components.IndexOf((Component)(Object)original)];
        }

        // Copies the hierarchy, then points each field that named a part of the original at the clone's part.
        static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    foreach (FieldInfo f in Host.SerializedFields(from.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(from), map));
            return clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(parent == null ? source.name + "(Clone)" : source.name) { layer = source.layer };
            clone.activeSelf0 = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            if (parent != null) clone.transform.parent = parent;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).enabled0 = b.enabled;
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToList())
                CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object to) ? to : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf0 = true, released, asset;
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf => activeSelf0;
        public bool activeInHierarchy => activeSelf0 && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && !transform.root.gameObject.asset;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Host.FillSerialized(c);
            Attach(c);
            if (released) Host.Wake(c);
            return c;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf0) return;
            bool was = activeInHierarchy;
            activeSelf0 = value;
            if (was != activeInHierarchy) Host.ActiveChanged(this, !was);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
        }

        // This object and its descendants; with activeOnly, none below an inactive child.
        internal IEnumerable<GameObject> Tree(bool activeOnly = false) =>
            new[] { this }.Concat(transform.children.ToList().Where(c => !activeOnly || c.gameObject.activeSelf)
                .SelectMany(c => c.gameObject.Tree(activeOnly)));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal bool awoken, started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabled0 = true;

        public bool enabled
        {
            get => enabled0;
            set
            {
                if (value == enabled0) return;
                enabled0 = value;
                if (awoken && gameObject.activeInHierarchy)
                    Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabled0 && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(string methodName) =>
            Host.StartCoroutine(this, methodName, (IEnumerator)Host.Send(this, methodName));

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, null, routine);

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Host.coroutines)
                if (c.owner == this && c.name == methodName) c.done = true;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal float waitUntil;
        internal int startFrame;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        Vector3 localPosition0;
        Quaternion localRotation0 = Quaternion.identity;
        Vector3 localScale0 = Vector3.one;
        Transform parent0;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPosition0; set => localPosition0 = value; }
        public Quaternion localRotation { get => localRotation0; set => localRotation0 = value; }
        public Vector3 localScale { get => localScale0; set => localScale0 = value; }
        /// <summary>
        /// Write-only in this stub; Unity's localEulerAngles can also be read.
        /// </summary>
        public Vector3 localEulerAngles { set => localRotation0 = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parent0 == null ? localPosition0 : parent0.localToWorldMatrix.MultiplyPoint(localPosition0);
            set => localPosition0 = parent0 == null ? value : parent0.worldToLocalMatrix.MultiplyPoint(value);
        }

        public Quaternion rotation
        {
            get => parent0 == null ? localRotation0 : parent0.rotation * localRotation0;
            set => localRotation0 = parent0 == null ? value : Quaternion.Inverse(parent0.rotation) * value;
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // Setting the parent keeps the world position and rotation, as in Unity.
        public Transform parent
        {
            get => parent0;
            // Only the world position and rotation are restored after reparenting, so localScale
            // is left as it was; Unity's parent setter also adjusts the local scale to keep the
            // world scale.
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parent0?.children.Remove(this);
                parent0 = value;
                parent0?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Transform root => parent0 == null ? this : parent0.root;

        public Matrix4x4 localToWorldMatrix =>
            (parent0 == null ? Matrix4x4.identity : parent0.localToWorldMatrix) * Matrix4x4.TRS(localPosition0, localRotation0, localScale0);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint(p);
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint(p);
    }
}
