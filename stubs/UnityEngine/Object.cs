// Engine stand-in: Unity's Object, GameObject and Component. A destroyed object equals null; Instantiate copies a whole
// hierarchy with its components and their (serialized) field values; missing art answers lookups with blank parts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { Self = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public partial class Object
    {
        internal bool destroyed;
        string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// The ID here is the runtime identity hash, which two live objects can share, whereas
        /// Unity hands out distinct instance IDs.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : (o == null && destroyed); }
        public override int GetHashCode() { return GetInstanceID(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, Time.time + t); }

        public static T FindObjectOfType<T>() where T : Object { foreach (var o in FindObjectsOfType(typeof(T))) return (T)o; return null; }
        public static Object[] FindObjectsOfType(Type type) { return Engine.FindSceneObjects(type); }
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        Transform _transform;

        /// <summary>
        /// A plain field in this stub, so any string is stored, unlike Unity, which throws when a
        /// tag that is not defined is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// A plain field with no range check in this stub, whereas Unity reports an error for a
        /// layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, Engine.BuildingAsset) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            _transform = new Transform();
            _transform.gameObject = this;
            components.Add(_transform);
        }

        public Transform transform { get { return _transform; } }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.ActiveChanged(this);
        }

        public void SetActiveRecursively(bool state)
        {
            SetFlagRecursively(_transform, state);
            Engine.ActiveChanged(this);
        }
        static void SetFlagRecursively(Transform t, bool state)
        {
            t.gameObject.activeSelfFlag = state;
            foreach (var c in t.children.ToArray()) SetFlagRecursively(c, state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // For a type that Engine.IsBlankPart accepts, a missing component on a live object is
            // added and returned here, unlike Unity, whose GetComponent never adds a component and
            // gives null.
            return Engine.IsBlankPart(type) && !destroyed ? AddComponent(type) : null;
        }
        public T GetComponentInChildren<T>() where T : class
        {
            foreach (var c in GetComponentsInChildren<T>(false)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            var list = new List<T>();
            Collect(_transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list) where T : class
        {
            if (!includeInactive && !t.gameObject.activeSelfFlag) return;
            foreach (var c in t.gameObject.components) if (c is T tc && !c.destroyed) list.Add(tc);
            foreach (var child in t.children) Collect(child, includeInactive, list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var go in Engine.Hierarchy(this)) any |= Engine.Deliver(go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public partial class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : class { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return go.GetComponentsInChildren<T>(false); }
        /// <summary>
        /// A plain string comparison here, so an undefined tag just gives false, whereas Unity
        /// reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) { return go.tag == t; }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, null, options); }

        public Renderer renderer { get { return go.renderer; } }
        public AudioSource audio { get { return go.audio; } }
        public Camera camera { get { return go.camera; } }
        public Animation animation { get { return go.animation; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Collider collider { get { return go.collider; } }

        // Copies this component's state into its clone; references are remapped into the cloned hierarchy.
        internal virtual void CopyTo(Component clone, Func<object, object> remap)
        {
            for (var t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Copied(f)) f.SetValue(clone, remap(f.GetValue(this)));
        }
        /// <summary>
        /// The base accepts every field, private and non-serialized ones included, so a clone gets
        /// them all, whereas Unity's Instantiate carries over only serialized fields.
        /// </summary>
        internal virtual bool Copied(FieldInfo f) { return true; }
    }

    public partial class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set { if (enabledFlag != value) { enabledFlag = value; Engine.EnabledChanged(this); } }
        }
    }
}
