// Stands in for the engine's Transform and RectTransform: the hierarchy and local/world placement.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 argPoint)
        {
            var p = _localPosition + _localRotation * Vector3.Scale(_localScale, argPoint);
            return _parent == null ? p : _parent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 argPoint)
        {
            var p = _parent == null ? argPoint : _parent.InverseTransformPoint(argPoint);
            p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;

        public void SetParent(Transform argParent) => SetParent(argParent, true);
        public void SetParent(Transform argParent, bool argWorldPositionStays)
        {
            if (argParent == (object)_parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = argParent;
            argParent?._children.Add(this);
            if (argWorldPositionStays)
            {
                position = pos;
                rotation = rot;
                var parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            if (was != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !was);
        }

        // A placeholder answers for children nobody wrote: blank ones are made up to the index.
        public Transform GetChild(int argIndex)
        {
            if (argIndex >= _children.Count && gameObject._placeholder) Placeholders.SupplyChildren(gameObject, null, argIndex + 1 - _children.Count);
            // An index at or past the child count on an object that is not a placeholder, or a
            // negative index, throws the list's ArgumentOutOfRangeException in this stub, while
            // Unity throws a UnityException for a child index out of bounds.
            return _children[argIndex];
        }
        public Transform Find(string argName)
        {
            Transform current = this;
            foreach (var part in argName.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }
        public void SetSiblingIndex(int argIndex)
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(System.Math.Max(0, System.Math.Min(argIndex, _parent._children.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform argParent) => this == argParent || (_parent != null && _parent.IsChildOf(argParent));
        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        internal virtual void CopyFrom(Transform argOther)
        {
            _localPosition = argOther._localPosition;
            _localRotation = argOther._localRotation;
            _localScale = argOther._localScale;
        }
        // Takes the place of another transform of the same object in the hierarchy.
        internal void Replace(Transform argOther)
        {
            CopyFrom(argOther);
            _parent = argOther._parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(argOther)] = this;
            foreach (var child in argOther._children) { child._parent = this; _children.Add(child); }
            argOther._children.Clear();
        }
    }

    // anchoredPosition is kept as the x and y of localPosition (the anchors' reference point is the
    // parent's pivot); sizeDelta, pivot and the anchors are kept as set.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform argOther)
        {
            base.CopyFrom(argOther);
            if (argOther is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }
    }
}
