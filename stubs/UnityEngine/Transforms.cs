// Stand-in for Unity's Transform and RectTransform (not the engine): hierarchy and rect layout by Unity's rules; rotation is kept but not used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal bool Detached => _parent == null && !EngineLoop.Roots.Contains(this);

        public Transform parent => _parent;

        public int childCount => _children.Count;

        public virtual Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public virtual Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 position
        {
            // Unlike Unity, which also applies each parent's rotation, the world position here
            // comes only from the parents' positions and scales, so localRotation has no effect on
            // it.
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// Rotation is skipped here, unlike Unity's TransformPoint, so a rotated parent maps points
        /// as if it were unrotated. GetWorldCorners and WorldRect inherit this.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + Vector3.Scale(localScale, point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = (_parent == null ? point : _parent.InverseTransformPoint(point)) - localPosition;
            Vector3 scale = localScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        private static float Divide(float value, float by) => by == 0f ? 0f : value / by;

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>
        /// Only the world position and scale are kept when worldPositionStays is true. Unity also
        /// keeps the world rotation, which is never recomputed here.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;

            Detach();
            _parent = parent;
            (parent != null ? parent._children : EngineLoop.Roots).Add(this);

            if (worldPositionStays)
            {
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                position = worldPosition;
            }

            Lifecycle.Refresh(gameObject);
        }

        internal void Detach()
        {
            if (_parent != null)
                _parent._children.Remove(this);
            else
                EngineLoop.Roots.Remove(this);
            _parent = null;
        }

        /// <summary>Puts another transform in this one's place (AddComponent of a RectTransform).</summary>
        internal void ReplaceWith(Transform other)
        {
            other._gameObject = _gameObject;
            other._parent = _parent;
            other._children.AddRange(_children);
            foreach (Transform child in _children)
                child._parent = other;
            List<Transform> siblings = _parent != null ? _parent._children : EngineLoop.Roots;
            int index = siblings.IndexOf(this);
            if (index >= 0)
                siblings[index] = other;
            _gameObject._components[_gameObject._components.IndexOf(this)] = other;
            _gameObject._transform = other;
        }

        public int GetSiblingIndex() => (_parent != null ? _parent._children : EngineLoop.Roots).IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = _parent != null ? _parent._children : EngineLoop.Roots;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _anchoredPosition;
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private float _z;

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        /// <summary>The object carrying the outermost Canvas covers the screen.</summary>
        private Canvas RootCanvas
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                return canvas != null && (_parent == null || _parent.GetComponentInParent<Canvas>() == null) ? canvas : null;
            }
        }

        public Rect rect
        {
            get
            {
                Canvas canvas = RootCanvas;
                Vector2 size = canvas != null
                    ? new Vector2(Screen.width, Screen.height) / canvas.scaleFactor
                    : Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-Vector2.Scale(_pivot, size), size);
            }
        }

        private Rect ParentRect => _parent is RectTransform parentRect ? parentRect.rect : default;

        /// <summary>Where the anchors put the pivot when anchoredPosition is zero, in the parent's space.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect parentRect = ParentRect;
                Vector2 anchor = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
                return parentRect.min + Vector2.Scale(parentRect.size, anchor);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (RootCanvas != null)
                    return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                Vector2 point = AnchorReference + _anchoredPosition;
                return new Vector3(point.x, point.y, _z);
            }
            set
            {
                _anchoredPosition = (Vector2)value - AnchorReference;
                _z = value.z;
            }
        }

        public override Vector3 localScale
        {
            get
            {
                Canvas canvas = RootCanvas;
                return canvas != null ? Vector3.one * canvas.scaleFactor : base.localScale;
            }
            set => base.localScale = value;
        }

        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                Vector2 max = offsetMax;
                _sizeDelta = max - value;
                _anchoredPosition = value + Vector2.Scale(_sizeDelta, _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                Vector2 min = offsetMin;
                _sizeDelta = value - min;
                _anchoredPosition = min + Vector2.Scale(_sizeDelta, _pivot);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        /// <summary>The rect in world (screen) space.</summary>
        internal Rect WorldRect
        {
            get
            {
                var corners = new Vector3[4];
                GetWorldCorners(corners);
                Vector2 min = new Vector2(Math.Min(corners[0].x, corners[2].x), Math.Min(corners[0].y, corners[2].y));
                Vector2 max = new Vector2(Math.Max(corners[0].x, corners[2].x), Math.Max(corners[0].y, corners[2].y));
                return new Rect(min, max - min);
            }
        }
    }

    /// <summary>With no camera (overlay canvas) a screen point is a world point.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera argument is ignored and the result is always true. Unity projects the point
        /// through a given camera and returns false when the ray misses the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        /// <summary>
        /// The camera argument is ignored, so the world point is returned as is. Unity projects
        /// through a camera when one is given.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;

        /// <summary>
        /// The camera argument is ignored here, unlike Unity, which uses it to project the point
        /// when it is given.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => rect.rect.Contains(rect.InverseTransformPoint(screenPoint));
    }
}
