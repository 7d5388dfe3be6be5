// Stands in for the engine's UnityEngine.Events: runtime listeners of UI events (UnityEvent, UnityAction).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction argCall) { _calls.Add(argCall); }
        public void RemoveAllListeners() { _calls.Clear(); }

        // Listeners run in the order they were added; one added or removed meanwhile waits for the next Invoke.
        public void Invoke()
        {
            foreach (UnityAction call in _calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> argCall) { _calls.Add(argCall); }
        public void RemoveAllListeners() { _calls.Clear(); }

        public void Invoke(T0 argValue)
        {
            foreach (UnityAction<T0> call in _calls.ToArray()) call(argValue);
        }
    }
}
