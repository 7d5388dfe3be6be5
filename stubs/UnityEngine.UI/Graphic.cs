// Stands in for the engine's UnityEngine.UI graphics: Graphic, Image and the legacy Text.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;

        public Color color { get { return _color; } set { _color = value; } }
        public bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        // The stand-in's sprites are blank and carry no pixel size, so the rect keeps its size.
        public void SetNativeSize() { }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";

        public string text { get { return _text; } set { _text = value ?? ""; } }
    }
}
