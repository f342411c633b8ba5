// Stand-in for UnityEngine.Events, UnityEngine.UI and TextMeshPro (not the engine): state and events, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
                listener();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in _listeners.ToArray())
                listener(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    /// <summary>
    /// No pointer or submit input exists here, so onClick fires only when it is invoked directly,
    /// and interactable is not checked. Unity's Button ignores presses while it is inactive or not
    /// interactable.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [NonSerialized] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => _onClick;
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : MonoBehaviour
    {
        private static readonly Material DefaultMaterial = new Material { name = "Default UI Material" };

        public Color color = Color.white;
        public bool raycastTarget = true;
        private Material _material;

        /// <summary>The triangles of the mesh last built by OnPopulateMesh, or -1 before the first build.</summary>
        [NonSerialized] internal int MeshTriangles = -1;

        public RectTransform rectTransform => (RectTransform)transform;

        public Material material
        {
            get => _material ?? DefaultMaterial;
            set => _material = value;
        }

        /// <summary>The mesh is rebuilt at the end of the frame.</summary>
        public void SetAllDirty() => EngineLoop.DirtyGraphics.Add(this);

        protected virtual void Awake()
        {
        }

        /// <summary>
        /// The base fills nothing here, so a Graphic that does not override this has a mesh with 0
        /// triangles. Unity's Graphic fills its rect with a quad of two triangles.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

        internal void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            MeshTriangles = vh.Triangles;
        }
    }

    public sealed class VertexHelper
    {
        private int _vertices;
        internal int Triangles;

        public int currentVertCount => _vertices;

        public void Clear()
        {
            _vertices = 0;
            Triangles = 0;
        }

        /// <summary>
        /// Only the count is kept, and the position, color and uv are dropped. Unity's VertexHelper
        /// stores them for the mesh.
        /// </summary>
        public void AddVert(Vector3 position, Color color, Vector2 uv0) => _vertices++;
        public void AddTriangle(int idx0, int idx1, int idx2) => Triangles++;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float alphaHitTestMinimumThreshold;
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        private float _value;
        [NonSerialized] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged => _onValueChanged;

        public float value
        {
            get => _value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float next = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
                next = Mathf.RoundToInt(next);
            if (next == _value)
                return;
            _value = next;
            if (notify)
                _onValueChanged.Invoke(next);
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = string.Empty;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text) => this.text = text;
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        public List<OptionData> options = new List<OptionData>();
        private int _value;
        [NonSerialized] private DropdownEvent _onValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged => _onValueChanged;

        public int value
        {
            get => _value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool notify)
        {
            int next = Math.Clamp(input, 0, Math.Max(0, options.Count - 1));
            if (next == _value)
                return;
            _value = next;
            if (notify)
                _onValueChanged.Invoke(next);
        }
    }
}
