/*
 * Zooms a tree panel by a uniform localScale, driven by two step buttons and optionally the mouse
 * wheel. Every change goes through SetScale, which clamps to [minScale, maxScale], applies the
 * factor on all three axes and rewrites the percentage label, so _currentScale, the panel and the
 * text stay in step. Awake takes the panel's current X scale as the starting value. Wheel zoom
 * runs in Update. It is skipped while time is frozen, while the panel is inactive, or when the
 * cursor is outside wheelArea.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.UI_Scripts
{
    public class TreePanelScaleController : MonoBehaviour
    {
        [Header("Buttons")]
        [SerializeField] private Button buttonLessScale;
        [SerializeField] private Button buttonMoreScale;

        [Header("Tree Panel")]
        [SerializeField] private RectTransform treePanel;
        [Tooltip("Область, над которой работает колесо. Если пусто, колесо работает везде, пока дерево открыто.")]
        [SerializeField] private RectTransform wheelArea;

        [Header("Text for display of Current Scale")] 
        [SerializeField] private TMP_Text currentScaleText;

        [Header("Scale Settings")]
        [Range(0.5f, 0.7f)]
        [SerializeField] private float minScale = 0.5f;
        [Range(0.95f, 1.5f)]
        [SerializeField] private float maxScale = 1f;
        [Range(0.01f, 0.1f)]
        [SerializeField] private float scaleStep = 0.05f;

        [Header("Mouse Wheel")]
        [SerializeField] private bool zoomWithMouseWheel = true;
        
        
        private float _currentScale;

        private void Awake()
        {
            buttonLessScale.onClick.AddListener(ScaleDown);
            buttonMoreScale.onClick.AddListener(ScaleUp);
            // The starting scale is clamped too. A panel authored at 1.2 with maxScale 1 is reset
            // to 1 at once.
            SetScale(treePanel.localScale.x);
        }

        private void OnDestroy()
        {
            buttonLessScale.onClick.RemoveListener(ScaleDown);
            buttonMoreScale.onClick.RemoveListener(ScaleUp);
        }

        private void Update()
        {
            if (!zoomWithMouseWheel) return;
            // The pause menu sets timeScale to exactly 0, so wheel zoom stops while it is open.
            if (Time.timeScale == 0f) return; // пауза
            if (!treePanel.gameObject.activeInHierarchy) return;

            float scroll = Input.mouseScrollDelta.y;
            if (Mathf.Approximately(scroll, 0f)) return;

            // (опционально) реагировать только когда курсор над областью дерева
            if (wheelArea != null && 
                !RectTransformUtility.RectangleContainsScreenPoint(wheelArea, Input.mousePosition, GetCanvasCamera()))
                return;

            // Clamping the delta limits the wheel to one step per frame. A delta of 3 still adds
            // only 0.05 with the default scaleStep.
            SetScale(_currentScale + Mathf.Clamp(scroll, -1f, 1f) * scaleStep);
        }
        
        private void ScaleDown()
        {
            SetScale(_currentScale - scaleStep);
        }

        private void ScaleUp()
        {
            SetScale(_currentScale + scaleStep);
        }

        private void SetScale(float scale)
        {
            _currentScale = Mathf.Clamp(scale, minScale, maxScale);
            treePanel.localScale = new Vector3(_currentScale, _currentScale, _currentScale);
            UpdateScaleText();
        }

        private void UpdateScaleText()
        {
            // Example: a scale of 0.85 shows "85%", because F0 rounds to a whole percent.
            currentScaleText.text = $"{_currentScale * 100f:F0}%";
        }

        private Camera GetCanvasCamera()
        {
            // Nested canvases take their render mode and camera from the root canvas, so the root
            // is the one checked.
            Canvas canvas = treePanel.GetComponentInParent<Canvas>();
            if (canvas == null) return null;
            canvas = canvas.rootCanvas;

            // для Overlay-канваса камера не нужна (null); для Camera/World нужна их камера
            return canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        }
    }
}
