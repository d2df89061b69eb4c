// Stand-in for UnityEngine's MonoBehaviour: script messages found by reflection, coroutines, Invoke timers and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool enableSent;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if ((object)go == null || !go.InScene || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, null);
            coroutines.Add(c);
            EngineLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
            Coroutine c = StartCoroutine(e);
            if (c != null) c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.methodName == methodName) c.Stop();
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.routine == routine) c.Stop();
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // A running coroutine: resumed by the frame loop when what it last yielded is over.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal bool atEndOfFrame;
        object waitingFor;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        // True when the coroutine may run its next step in the normal (after Update) pass.
        internal bool Ready()
        {
            if (done || atEndOfFrame) return false;
            object w = waitingFor;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= resumeAt;
            Coroutine c = w as Coroutine;
            if (c != null) return c.done;
            WWW www = w as WWW;
            if (www != null) return www.isDone;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return !Waits.StillWaiting(w);
        }

        internal void Advance()
        {
            if (done) return;
            atEndOfFrame = false;
            waitingFor = null;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || done) { Stop(); return; }
            object y = routine.Current;
            // WaitForFixedUpdate is handled like a null yield, so the coroutine resumes in the
            // next pass after Update, whereas Unity resumes it after the next FixedUpdate.
            if (y == null || y is WaitForFixedUpdate) return;
            if (y is WaitForEndOfFrame) { atEndOfFrame = true; return; }
            WaitForSeconds ws = y as WaitForSeconds;
            if (ws != null) { resumeAt = Time.time + ws.seconds; waitingFor = ws; return; }
            IEnumerator nested = y as IEnumerator;
            if (nested != null && !(y is WWW))
            {
                // A yielded IEnumerator runs as a nested coroutine of the same owner.
                Coroutine child = new Coroutine(owner, nested, null);
                owner.coroutines.Add(child);
                EngineLoop.coroutines.Add(child);
                child.Advance();
                waitingFor = child;
                return;
            }
            waitingFor = y;
        }
    }

    // Custom yieldables: an object with a keepWaiting or isDone member (property or field) is waited on.
    internal static class Waits
    {
        /// <summary>
        /// Any yielded object with a bool keepWaiting or isDone property or field is waited on
        /// here, whereas Unity waits only on its own yield types and CustomYieldInstruction and
        /// resumes after one frame for other objects.
        /// </summary>
        internal static bool StillWaiting(object w)
        {
            Type t = w.GetType();
            object v = Member(t, w, "keepWaiting");
            if (v is bool) return (bool)v;
            v = Member(t, w, "isDone");
            if (v is bool) return !(bool)v;
            return false;
        }

        static object Member(Type t, object o, string name)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo p = t.GetProperty(name, f);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(o, null);
            FieldInfo fi = t.GetField(name, f);
            return fi != null ? fi.GetValue(o) : null;
        }
    }

    // Script messages: methods found by name on the script's type or its bases, on any access level.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int preferredArgs)
        {
            (Type, string, int) key = (type, name, preferredArgs);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            MethodInfo other = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == preferredArgs) { found = m; break; }
                    if (n <= 1 && other == null) other = m;
                }
                if (found != null) break;
            }
            if (found == null) found = other;
            cache[key] = found;
            return found;
        }

        // Calls a message on one script; an exception is logged as Unity does, not passed on.
        internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = Find(mb.GetType(), name, hasArg ? 1 : 0);
            if (m == null) return false;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    object a = arg;
                    if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
                    args = new object[] { a };
                }
                object r = m.Invoke(mb, args);
                IEnumerator e = r as IEnumerator;
                if (e != null && (object)mb.go != null && mb.go.InScene && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static bool SendTo(GameObject go, string name, object value)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                received |= Call(mb, name, value, value != null);
            }
            return received;
        }
    }
}
