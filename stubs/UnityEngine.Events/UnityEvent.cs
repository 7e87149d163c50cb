// Stands in for UnityEngine.Events: UnityAction and UnityEvent with runtime and persistent (inspector-wired) listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> persistent = new List<UnityAction>();
        List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) runtime.Add(call); }
        /// <summary>A listener wired as in the inspector; the host's scene setup adds these.</summary>
        public void AddPersistentListener(UnityAction call) { if (call != null) persistent.Add(call); }
        public int GetPersistentEventCount() { return persistent.Count; }

        public void Invoke()
        {
            List<UnityAction> calls = new List<UnityAction>(persistent);
            calls.AddRange(runtime);
            foreach (UnityAction call in calls) call();
        }
    }
}
