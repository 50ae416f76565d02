// Engine stand-in: the player loop behind the scene (lifecycle of MonoBehaviours in Unity's order, invokes,
// coroutines, messages, cloning, destruction, blank parts for missing art). The host drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static bool loading, BuildingAsset;

        static readonly Type[] blankParts = { typeof(Renderer), typeof(AudioSource), typeof(Animation), typeof(Rigidbody), typeof(Collider), typeof(CharacterController), typeof(Camera), typeof(TextMesh) };
        internal static bool IsBlankPart(Type t) { return Array.IndexOf(blankParts, t) >= 0; }

        internal static Transform BlankChild(Transform parent, string name)
        {
            var child = new GameObject(name, parent.gameObject.isAsset);
            child.transform.Attach(parent);
            return child.transform;
        }

        internal static void Reset()
        {
            foreach (var r in roots.ToArray()) Kill(r);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            loading = true;
        }

        // ----- lifecycle -----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, object arg = null)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        // Calls a method by name; a method returning IEnumerator runs as a coroutine. False if there is none.
        internal static bool Call(MonoBehaviour b, string name, object arg = null)
        {
            var m = FindMethod(b.GetType(), name, arg);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                var r = m.Invoke(b, args);
                if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator)) b.StartCoroutine(e, name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static bool Deliver(GameObject go, string name, object arg)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) any |= Call(b, name, arg);
            return any;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                foreach (var g in Hierarchy(c.gameObject)) yield return g;
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.isAsset) return;
            if (go.transform.parent == null && !roots.Contains(go)) roots.Add(go);
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (!loading && go.activeInHierarchy) Wake(b);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledFlag && !b.enabledNotified && !b.destroyed && b.gameObject.activeInHierarchy) { b.enabledNotified = true; Call(b, "OnEnable"); }
        }
        static void Sleep(MonoBehaviour b)
        {
            if (b.enabledNotified) { b.enabledNotified = false; Call(b, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (go.isAsset || loading) return;
            var list = Hierarchy(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in list)
            {
                bool now = b.gameObject.activeInHierarchy;
                if (now) Wake(b);
                else
                {
                    Sleep(b);
                    foreach (var c in b.coroutines) c.done = true;
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour m) || m.gameObject.isAsset || loading || !m.awoken || !m.gameObject.activeInHierarchy) return;
            if (m.enabledFlag) Wake(m); else Sleep(m);
        }

        internal static void WakeScene()
        {
            loading = false;
            foreach (var b in behaviours.ToArray()) if (b.gameObject.activeInHierarchy) Wake(b);
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.awoken && b.gameObject.activeInHierarchy; }

        // A prefab's parts start before the object that holds them (the General switches off its MagicCircle in Start).
        internal static void Starts()
        {
            foreach (var b in behaviours.Where(b => !b.started).OrderByDescending(b => Depth(b.transform)).ToArray())
                if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
        }
        static int Depth(Transform t) { int d = 0; for (; t.parent != null; t = t.parent) d++; return d; }

        static void Broadcast(string name)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && Live(b) && FindMethod(b.GetType(), name) != null) Call(b, name);
        }

        static float fixedTime;

        internal static void Frame(float dt)
        {
            if (loading) WakeScene();
            Time.Advance(dt);
            Input.Advance();
            Starts();
            // Every fixed step that is due runs here, with no cap on how many run in one frame;
            // Unity caps this catch-up through Time.maximumDeltaTime.
            while (Time.timeScale > 0f && fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Resume(c => c.waitFixed);
            }
            Starts();
            Broadcast("Update");
            RunInvokes();
            Resume(c => !c.waitFixed && !c.waitEnd && (c.waitingFor == null || c.waitingFor.done) && Time.time >= c.resumeAt);
            Broadcast("LateUpdate");
            Animation.AdvanceAll(Time.deltaTime);
            GUI.BeginFrame();
            // OnGUI runs once a frame here, while Unity calls it at least twice a frame, once for
            // each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            Resume(c => c.waitEnd);
            DestroyDue();
        }

        internal static void ResetClock() { fixedTime = 0f; }

        static void Resume(Func<Coroutine, bool> ready)
        {
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.lastFrame != Time.frameCount && ready(c) && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy)
                    c.Step();
            foreach (var b in behaviours) b.coroutines.RemoveAll(c => c.done);
        }

        // As in Unity, invokes do not run while time is stopped (timeScale 0).
        static void RunInvokes()
        {
            if (Time.timeScale == 0f) return;
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.at) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner.gameObject.activeInHierarchy && !Call(i.owner, i.method))
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ----- destruction -----
        internal static void ScheduleDestroy(Object o, float at) { pendingDestroy.Add(new KeyValuePair<Object, float>(o, at)); }

        static void DestroyDue()
        {
            foreach (var p in pendingDestroy.ToArray())
                if (Time.time >= p.Value) { pendingDestroy.Remove(p); if (p.Key) DestroyNow(p.Key); }
        }

        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here; Unity also leaves the Transform in
            // place but logs an error.
            if (o is Transform) return;
            if (o is GameObject go)
            {
                foreach (var g in Hierarchy(go).ToList())
                    foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Sleep(b);
                foreach (var g in Hierarchy(go).ToList())
                    foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) if (b.awoken) Call(b, "OnDestroy");
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                Kill(go);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) { Sleep(b); if (b.awoken) Call(b, "OnDestroy"); behaviours.Remove(b); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var g in Hierarchy(go).ToList())
            {
                g.destroyed = true;
                foreach (var c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour b) { behaviours.Remove(b); invokes.RemoveAll(i => i.owner == b); }
                }
            }
            roots.Remove(go);
        }

        internal static Object[] FindSceneObjects(Type type)
        {
            return behaviours.Where(b => type.IsInstanceOfType(b) && b.gameObject.activeInHierarchy).Cast<Object>().ToArray();
        }

        // ----- cloning -----
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is GameObject g) return CloneObject(g, position, rotation);
            if (original is Component c)
            {
                var copy = CloneObject(c.gameObject, position, rotation);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            var m = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            var o = (Object)m.Invoke(original, null);
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneObject(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            if (position.HasValue) copy.transform.localPosition = position.Value;
            if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
            Func<object, object> remap = null;
            remap = v =>
            {
                if (v is Object o && map.TryGetValue(o, out var mapped)) return mapped;
                if (v is Array a && !a.GetType().GetElementType().IsValueType)
                {
                    var n = (Array)a.Clone();
                    for (int i = 0; i < n.Length; i++) n.SetValue(remap(n.GetValue(i)), i);
                    return n;
                }
                if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    var n = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) n.Add(remap(e));
                    return n;
                }
                return v;
            };
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) src.CopyTo((Component)pair.Value, remap);
            var gos = Hierarchy(copy).ToList();
            if (!copy.isAsset)
            {
                roots.Add(copy);
                foreach (var g in gos)
                    foreach (var b in g.components.OfType<MonoBehaviour>()) behaviours.Add(b);
                if (!loading)
                    foreach (var g in gos)
                        foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                            if (g.activeInHierarchy) Wake(b);
            }
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, BuildingAsset) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = go;
            map[src.transform] = go.transform;
            var t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            if (parent != null) t.Attach(parent);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = go;
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children.ToArray()) CopyTree(child.gameObject, t, map);
            return go;
        }
    }
}
