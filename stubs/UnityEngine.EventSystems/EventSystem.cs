// Stands in for the engine's UnityEngine.EventSystems: the UI base behaviour, the EventSystem and its input module.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.EventSystems
{
    // Base of every UI component; the engine stand-in gives objects that carry one a RectTransform.
    public abstract class UIBehaviour : MonoBehaviour
    {
        // A UnityEvent held by a component belongs to that component alone: a copy made by Instantiate
        // starts with no runtime listeners, as in the engine.
        protected T OwnEvent<T>(ref T argEvent, ref int argOwner) where T : class, new()
        {
            int self = RuntimeHelpers.GetHashCode(this);
            if (argEvent == null || argOwner != self)
            {
                argEvent = new T();
                argOwner = self;
            }
            return argEvent;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _all = new List<EventSystem>();
        private GameObject _selected;

        public EventSystem() { _all.Add(this); }

        // The first live event system that is enabled on an active object; a disabled one is not current.
        public static EventSystem current
        {
            get
            {
                _all.RemoveAll(e => e == null);
                return _all.Find(e => e.enabled && e.gameObject != null && e.gameObject.activeInHierarchy);
            }
        }

        // Set by the host while it presses a UI object, and cleared after that press.
        public GameObject currentSelectedGameObject => _selected;

        public void SetSelectedGameObject(GameObject argSelected) { _selected = argSelected; }

        // The host feeds the frame's press before the frame runs, so there is nothing left to poll.
        public void UpdateModules() { }
    }

    public class StandaloneInputModule : UIBehaviour { }
}
