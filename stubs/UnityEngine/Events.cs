// Stand-in for the Unity engine's UnityEngine.Events (no Unity here): plain lists of listeners.
// Listeners added in code (AddListener) are not serialized, so an instantiated copy starts with none, as in Unity;
// persistent ones (UnityEventTools, as a scene or prefab is made) are copied with it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();
        // Persistent listeners: an object's method without parameters, called whatever the event passes; an
        // instantiated copy calls its own copy of the object.
        [Serializable] class PersistentCall { public Object target; public string methodName; }
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal void AddPersistent(UnityAction call) => m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        protected void Remove(Delegate d) => calls.RemoveAll(c => c.Equals(d));
        // A snapshot, persistent listeners first as in Unity: listeners added while invoking take effect from the next Invoke.
        protected Delegate[] Calls() =>
            m_PersistentCalls.Where(p => p.target).Select(p => Delegate.CreateDelegate(typeof(UnityAction), p.target, p.methodName)).Concat(calls).ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction c in Calls()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (var c in Calls()) if (c is UnityAction<T0> a) a(arg0); else ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls()) if (c is UnityAction<T0, T1> a) a(arg0, arg1); else ((UnityAction)c)(); }
    }
}

namespace UnityEditor.Events
{
    // The editor's tool that adds a persistent listener, as a scene or prefab is made.
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction call) => unityEvent.AddPersistent(call);
    }
}
