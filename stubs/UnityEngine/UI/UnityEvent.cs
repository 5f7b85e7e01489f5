// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Persistent listeners stand for the calls a scene wires in the inspector: the start program adds
    // them with AddPersistentListener; RemoveAllListeners leaves them, as in Unity.
    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> persistent = new List<UnityAction>();
        [NonSerialized] List<UnityAction> calls;

        List<UnityAction> Calls { get { return calls ?? (calls = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void RemoveAllListeners() { Calls.Clear(); }
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction a in persistent.ToArray()) a();
            foreach (UnityAction a in Calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> persistent = new List<UnityAction<T0>>();
        [NonSerialized] List<UnityAction<T0>> calls;

        List<UnityAction<T0>> Calls { get { return calls ?? (calls = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void AddPersistentListener(UnityAction<T0> call) { persistent.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in persistent.ToArray()) a(arg0);
            foreach (UnityAction<T0> a in Calls.ToArray()) a(arg0);
        }
    }
}
