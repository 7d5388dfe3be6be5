// Stands in for the engine's CanvasGroup (namespace UnityEngine): the alpha and raycast switch of a UI subtree.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : UIBehaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _blocksRaycasts = true;

        public float alpha { get { return _alpha; } set { _alpha = System.Math.Max(0f, System.Math.Min(1f, value)); } }
        // False lets presses pass through the group's objects.
        public bool blocksRaycasts { get { return _blocksRaycasts; } set { _blocksRaycasts = value; } }
    }
}
