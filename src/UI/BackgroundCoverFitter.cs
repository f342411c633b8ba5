using UnityEngine;

namespace LORMEVIA.UI
{
    /// <summary>
    /// Растягивает фоновое изображение так, чтобы оно всегда закрывало весь экран.
    /// Скрипт увеличивает прямоугольник картинки, чтобы он закрывал экран в любом
    /// соотношении сторон.
    /// Подбор: предпочтительно масштаб 1:1 (четкость), иначе — минимум, который
    /// закрывает экран. Никогда не масштабирует меньше 1:1.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class BackgroundCoverFitter : MonoBehaviour
    {
        private RectTransform _rect;
        private RectTransform _canvasRect;
        private Vector2 _baseSize;
        private Vector2 _lastCanvasSize;

        private void Awake()
        {
            _rect = (RectTransform)transform;
            // The base size is read once. Later changes to this rect's size are not picked up.
            _baseSize = _rect.rect.size;

            Canvas canvas = GetComponentInParent<Canvas>().rootCanvas;
            _canvasRect = (RectTransform)canvas.transform;
        }

        private void Update()
        {
            Vector2 canvasSize = _canvasRect.rect.size;
            // Work is redone only when the canvas size changes. The first frame always applies,
            // unless the canvas size is zero.
            if (canvasSize == _lastCanvasSize) return;

            _lastCanvasSize = canvasSize;
            Apply(canvasSize);
        }

        private void Apply(Vector2 canvasSize)
        {
            if (_baseSize.x <= 0f || _baseSize.y <= 0f) return;

            float ux = canvasSize.x / _baseSize.x;
            // Extra canvas height beyond the image's base height, per side. Canvas 1200 and base
            // height 1080 give over = 60 and uh = 1 + 60/540 ≈ 1.11.
            float over = Mathf.Max(0f, (canvasSize.y - _baseSize.y) * 0.5f);
            float uh = 1f + over / (_baseSize.y * 0.5f);

            // The floor of 1 means the image is never shrunk below its authored size.
            float fitUniform = Mathf.Max(1f, ux, uh);

            _rect.localScale = new Vector3(fitUniform, fitUniform, 1f);
        }
    }
}
