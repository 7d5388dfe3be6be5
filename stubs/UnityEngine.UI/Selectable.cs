// Stands in for the engine's UnityEngine.UI selectables: Selectable, Button, Toggle, Slider and their ColorBlock.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private ColorBlock _colors = new ColorBlock { disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
        private Graphic _targetGraphic;

        // A click on a selectable that is not interactable does nothing (the host checks it before clicking).
        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        public ColorBlock colors { get { return _colors; } set { _colors = value; } }

        // As in the engine, the target graphic defaults to the Graphic on the same object (a scene
        // placeholder supplies an Image).
        public Image image
        {
            get
            {
                if (_targetGraphic == null) _targetGraphic = GetComponent<Graphic>() ?? GetComponent<Image>();
                return _targetGraphic as Image;
            }
            set { _targetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [NonSerialized] private ButtonClickedEvent _onClick;
        [NonSerialized] private int _onClickOwner;

        public ButtonClickedEvent onClick => OwnEvent(ref _onClick, ref _onClickOwner);
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool _isOn;
        [NonSerialized] private ToggleEvent _onValueChanged;
        [NonSerialized] private int _onValueChangedOwner;

        public ToggleEvent onValueChanged => OwnEvent(ref _onValueChanged, ref _onValueChangedOwner);

        // Setting a new value tells the listeners, as the engine's toggle does.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float _value;

        // The default range of the engine's slider, 0 to 1.
        public float value { get { return _value; } set { _value = System.Math.Max(0f, System.Math.Min(1f, value)); } }
    }
}
