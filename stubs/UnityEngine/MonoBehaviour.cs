// Engine stand-in: Unity's MonoBehaviour with Invoke and coroutines on scaled game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class YieldInstruction { }
    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal float resumeAt = float.NegativeInfinity;
        internal Coroutine waitingFor;
        internal int lastFrame = -1;
        internal bool waitFixed, waitEnd;

        // Runs the routine up to its next yield; false when it has finished.
        internal void Step()
        {
            lastFrame = Time.frameCount;
            waitingFor = null; waitFixed = waitEnd = false; resumeAt = float.NegativeInfinity;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { done = true; return; }
            switch (routine.Current)
            {
                case WaitForSeconds w: resumeAt = Time.time + w.seconds; break;
                case Coroutine c: if (!c.done) waitingFor = c; break;
                case WaitForFixedUpdate _: waitFixed = true; break;
                case WaitForEndOfFrame _: waitEnd = true; break;
            }
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledNotified;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        // Unity copies only serialized fields: public ones and those marked [SerializeField].
        internal override bool Copied(FieldInfo f)
        {
            if (f.DeclaringType.Assembly == typeof(MonoBehaviour).Assembly) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            // Unlike Unity, this check ignores the field's type, so a public field of a type Unity
            // cannot serialize, such as a Dictionary, is copied here too, while Unity's copy
            // leaves it at its default.
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }
        internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
            if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); c.done = true; return c; }
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in coroutines) if (c.methodName == methodName) c.done = true;
        }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1f }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate }); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.owner == this && i.method == methodName); }
    }
}
