using System;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.UI
{
    public class CanvasScreensStretcher : MonoBehaviour
    {
        [SerializeField] private string screenNamePrefix = "Screen_";

        private void Awake()
        {
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            // Without a CanvasScaler on this object, full-screen detection compares against
            // 1920x1080.
            Vector2 referenceSize = scaler != null ? scaler.referenceResolution : new Vector2(1920, 1080);

            int screensCount = 0;
            int stretchedChildren = 0;

            // Only direct children are screens. Screens nested deeper are not stretched.
            foreach (Transform screen in transform)
            {
                // The ordinal match is case-sensitive, so "screen_Menu" is skipped.
                if (!screen.name.StartsWith(screenNamePrefix, StringComparison.Ordinal)) continue;
                if (!(screen is RectTransform screenRect)) continue;

                // 1) корневой экран растягиваем на весь канвас
                Stretch(screenRect);
                screensCount++;

                // 2) детей внутри экрана — только если это полноэкранный фон (по размеру)
                foreach (Transform child in screenRect)
                {
                    if (!(child is RectTransform childRect)) continue;
                    // Only direct children of a screen are checked. Deeper full-screen elements
                    // keep their layout.
                    if (!IsFullScreenElement(childRect, referenceSize)) continue;

                    Stretch(childRect);
                    stretchedChildren++;
                }
            }

            Debug.Log($"[CanvasScreensStretcher] {this.name}: растянуто экранов {screensCount}, полноэкранных элементов {stretchedChildren}.");
        }

        // Элемент считаем фоном, только если он полноэкранный по размеру/якорям.
        // Компоненты UI тут не имеют значения — мало ли на фоне нужны любые компоненты.
        private static bool IsFullScreenElement(RectTransform element, Vector2 referenceSize)
        {
            // BackgroundCoverFitter сам подбирает масштаб по исходному размеру элемента,
            // поэтому его растягивать тут нельзя.
            if (element.GetComponent<BackgroundCoverFitter>() != null) return false;

            // Elements already anchored to stretch fail this check and are left as they are.
            bool centered = element.anchorMin == new Vector2(0.5f, 0.5f) &&
                            element.anchorMax == new Vector2(0.5f, 0.5f);

            // rect.size не учитывает localScale,
            // поэтому большой scale не ломает детекцию.
            Vector2 size = element.rect.size;
            // A 1-unit tolerance: a size of 1919.5 x 1080 still counts as full-screen.
            bool coversAll = Mathf.Abs(size.x - referenceSize.x) < 1f &&
                             Mathf.Abs(size.y - referenceSize.y) < 1f;

            return centered && coversAll;
        }

        /// <summary>
        /// Zero offsets with 0..1 anchors make the rect fill its parent exactly. Pivot and
        /// localScale are kept.
        /// </summary>
        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }
    }
}
