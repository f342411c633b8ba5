/*
 * Moves each background layer by an offset scaled by its depth, so near layers shift more than far
 * ones. The offset is a smoothed cursor term plus a slow sine/cosine drift. Awake records each
 * layer's starting position. Every Update sets the layer to that base plus a freshly computed
 * offset instead of adding to the current position, and OnDisable returns layers to the base. UI
 * layers move through anchoredPosition and other layers through localPosition. The choice depends
 * on whether the target is a RectTransform. After moving layers from code, call CacheBasePositions
 * again, or they snap back to the old base.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Параллакс слоёв фона, реагирующий на курсор (Input System) +
/// плавный автоматический "дрейф", чтобы сцена не замирала, когда мышь неподвижна.
/// Два режима на любое количество слоёв: RectTransform (UI) или Transform (спрайты).
/// </summary>
[DisallowMultipleComponent]
public class ParallaxController : MonoBehaviour
{
    [System.Serializable]
    public class Layer
    {
        [Tooltip("Просто для удобства в инспекторе")]
        public string name;

        [Tooltip("Объект слоя (Transform или RectTransform)")]
        public Transform target;

        [Range(0f, 1f)]
        [Tooltip("0 = неподвижен (дальний фон), 1 = двигается максимально (передний план)")]
        public float depth = 0.5f;

        /// <summary>
        /// A non-null rect makes ApplyOffsets take the UI path for this layer.
        /// </summary>
        [System.NonSerialized] public RectTransform rect;      // заполняется автоматически в Awake
        [System.NonSerialized] public Vector3 basePosition;    // localPosition / anchoredPosition — было изначально
        /// <summary>
        /// Set only for UI layers, which read it instead of basePosition.
        /// </summary>
        [System.NonSerialized] public Vector2 baseAnchored;
    }

    [Header("Слои (от дальнего к ближнему)")]
    public Layer[] layers;

    [Header("Реакция на мышь")]
    [Tooltip("Максимальный сдвиг САМОГО БЛИЖНЕГО слоя (depth = 1). Для спрайтов - в единицах мира (напр. 0.3), для UI - в пикселях канваса (напр. 30).")]
    public Vector2 maxOffset = new Vector2(0.3f, 0.15f);

    [Tooltip("Чем больше, тем быстрее слои догоняют курсор. 2-4 - плавно.")]
    [Min(0.01f)]
    public float smoothing = 3f;

    [Tooltip("Если выключено, слои сдвигаются В ПРОТИВОПОЛОЖНУЮ от курсора сторону (ощущение, что камера смотрит в сторону курсора). Обычно так выглядит естественнее.")]
    public bool moveWithPointer = false;

    [Header("Автоматический дрейф (когда игрок ничего не делает)")]
    [Tooltip("Амплитуда дрейфа для слоя с depth = 1. Той же единицей, что и maxOffset.")]
    public Vector2 driftAmplitude = new Vector2(0.08f, 0.05f);

    [Tooltip("Период одного цикла дрейфа по X и Y, в секундах. Разные значения дают мягкую 'восьмёрку'.")]
    public Vector2 driftPeriod = new Vector2(11f, 14f);

    [Header("Общее")]
    [Tooltip("Общий множитель эффекта. 1 = полностью, 0 = выключено. Можно менять из кода для разных экранов.")]
    [Range(0f, 1f)]
    public float strength = 1f;

    [Tooltip("Использовать время, не зависящее от Time.timeScale (чтобы не замирало на паузе)")]
    public bool useUnscaledTime = true;

    /// <summary>
    /// Smoothed cursor offset for a depth-1 layer, before strength is applied. OnEnable zeroes it
    /// so layers ease in from their base.
    /// </summary>
    private Vector2 _pointerOffset;
    /// <summary>
    /// Running clock that sets the drift phase. Nothing resets it, so after a re-enable the drift
    /// continues from where it stopped.
    /// </summary>
    private float _time;

    private void Awake()
    {
        CacheBasePositions();
    }

    private void OnEnable()
    {
        _pointerOffset = Vector2.zero;
    }

    private void OnDisable()
    {
        // вернуть слои в исходное положение, чтобы при повторном показе не было скачка
        ApplyOffsets(Vector2.zero, Vector2.zero);
    }

    private void Update()
    {
        float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        _time += dt;

        // --- реакция на мышь ---
        Vector2 targetPointer = Vector2.zero;
        if (TryGetMouseNormalized(out Vector2 norm))
        {
            float sign = moveWithPointer ? 1f : -1f;
            // Example: with the cursor at the right edge, norm.x is 1. With maxOffset.x 0.3 and
            // moveWithPointer off, the target X is -0.3.
            targetPointer = new Vector2(norm.x * maxOffset.x, norm.y * maxOffset.y) * sign;
        }

        // экспоненциальное сглаживание не зависит от FPS
        float k = 1f - Mathf.Exp(-smoothing * dt);
        // k is the share of the remaining gap closed this frame. With smoothing 3 and dt 1/60, k =
        // 1 - e^-0.05 ≈ 0.049. Two frames of 1/120 close the same total, so the easing speed does
        // not depend on frame rate.
        _pointerOffset = Vector2.Lerp(_pointerOffset, targetPointer, k);

        // --- автоматический дрейф ---
        Vector2 drift = new Vector2(
            Mathf.Sin(_time * Mathf.PI * 2f / Mathf.Max(0.01f, driftPeriod.x)) * driftAmplitude.x,
            Mathf.Cos(_time * Mathf.PI * 2f / Mathf.Max(0.01f, driftPeriod.y)) * driftAmplitude.y
        );

        // In the drift terms above, Max(0.01, period) prevents division by zero. Sine on X and
        // cosine on Y with periods 11 s and 14 s trace a slowly changing loop. Both the cursor and
        // drift terms are scaled by strength, so strength 0 holds every layer at its base.
        ApplyOffsets(_pointerOffset * strength, drift * strength);
    }

    /// <summary>Перезапоминает исходную позицию каждого слоя. Вызывай, если слои перемещают из кода.</summary>
    public void CacheBasePositions()
    {
        // An unset layers array makes this a no-op, and ApplyOffsets behaves the same way.
        if (layers == null) return;
        foreach (Layer l in layers)
        {
            // Empty entries and layers without a target are skipped here and in ApplyOffsets.
            if (l == null || l.target == null) continue;
            l.rect = l.target as RectTransform;
            l.basePosition = l.target.localPosition;
            if (l.rect != null) l.baseAnchored = l.rect.anchoredPosition;
        }
    }

    /// <summary>
    /// Clamped to 0..1 to match the inspector range. The new value takes effect on the next Update.
    /// </summary>
    public void SetStrength(float value) => strength = Mathf.Clamp01(value);

    private void ApplyOffsets(Vector2 pointerOffset, Vector2 drift)
    {
        if (layers == null) return;
        Vector2 total = pointerOffset + drift;
        foreach (Layer l in layers)
        {
            if (l == null || l.target == null) continue;
            // Example: a total of (0.2, 0.1) on a depth-0.5 layer moves it by (0.1, 0.05). A
            // depth-0 layer never moves.
            Vector2 delta = total * l.depth;
            if (l.rect != null)
                l.rect.anchoredPosition = l.baseAnchored + delta;
            else
                l.target.localPosition = l.basePosition + new Vector3(delta.x, delta.y, 0f);
        }
    }

    private bool TryGetMouseNormalized(out Vector2 normalized)
    {
        normalized = Vector2.zero;

        // Не реагируем на курсор, когда окно не в фокусе - иначе при Alt+Tab
        // курсор вернётся за пределы экрана и слои 'дёрнуться' к краю.
        if (!Application.isFocused || Mouse.current == null || Screen.width <= 0 || Screen.height <= 0)
            return false;

        // Screen pixel coordinates, with the origin at the bottom-left of the window.
        Vector2 pos = Mouse.current.position.ReadValue();
        // нормируем в [-1, 1] относительно центра экрана
        normalized.x = Mathf.Clamp((pos.x / Screen.width) * 2f - 1f, -1f, 1f);
        // Example: x = 1440 on a 1920-wide screen gives 0.75 * 2 - 1 = 0.5. The clamp keeps a
        // cursor outside the window within -1..1.
        normalized.y = Mathf.Clamp((pos.y / Screen.height) * 2f - 1f, -1f, 1f);
        return true;
    }
}
