// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent listener lists. Plain.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A list of listeners called in the order they were added. Serializable, so an instantiated copy
    /// gets its own list (as Unity copies an event's inspector listeners).</summary>
    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) calls.Add(call); }

        // A copy is walked, so a listener may add listeners.
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { if (call != null) calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}
