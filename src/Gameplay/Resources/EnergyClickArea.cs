/*
 * Turns the mouse into a circular collection area whose diameter in screen pixels comes from
 * _sizes, indexed by the current level; level 0 turns it off. Each frame a visual circle follows
 * the cursor. On a left click, every energy orb whose on-screen circle overlaps the click circle
 * is collected as a non-organism pickup. The level is read from the evolution tree in Awake and
 * can be changed later through SetLevel.
 */
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;

namespace LORMEVIA.Gameplay.Resources
{
    public class EnergyClickArea : MonoBehaviour
    {
        [Header("Click area size in screen pixels")]
        [SerializeField] private float[] _sizes = { 0f, 32f, 64f, 128f };

        [Header("Visual")]
        [SerializeField] private RectTransform _circle;
        [SerializeField] private Canvas _canvas;

        private int _level;

        void Awake()
        {
            SetLevel(G.EvolutionTreeService.TotalClickAreaLevel);
        }

        void Update()
        {
            UpdateCirclePosition();
            if (Input.GetMouseButtonDown(0))
                CollectNearbyOrbs();
        }

        public void SetLevel(int level)
        {
            // Out-of-range levels are clamped; e.g. level 7 with four sizes becomes 3, which is
            // 128 px.
            _level = Mathf.Clamp(level, 0, _sizes.Length - 1);

            // The level is stored before this check, so clicking still collects even when no
            // circle visual is assigned.
            if (_circle == null)
                return;

            _circle.gameObject.SetActive(_level > 0);

            if (_level == 0)
                return;

            float size = _sizes[_level];

            float factor = _canvas != null
                ? _canvas.scaleFactor
                : 1f;

            // Dividing by the canvas scale factor keeps the circle at the same size in screen
            // pixels; e.g. 64 px at scale factor 2 gives a sizeDelta of 32.
            _circle.sizeDelta = new Vector2(
                size / factor,
                size / factor
            );
        }

        void UpdateCirclePosition()
        {
            if (_circle == null || _canvas == null)
                return;

            RectTransform parentRect =
                _circle.parent as RectTransform;

            if (parentRect == null)
                return;

            // Screen Space Overlay canvases need a null camera for this conversion; other modes
            // use the canvas camera.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    parentRect,
                    Input.mousePosition,
                    _canvas.renderMode == RenderMode.ScreenSpaceOverlay
                        ? null
                        : _canvas.worldCamera,
                    out Vector2 localPoint))
            {
                _circle.localPosition = localPoint;
            }
        }

        private void CollectNearbyOrbs()
        {
            if (_level == 0)
                return;

            // An orb is hit when the centre distance is at most the sum of the two radii; e.g.
            // level 2 gives radius 32, and a 100×120 orb at scale 1 has radius 50, so orbs within
            // 82 px are collected.
            float radius = _sizes[_level] * 0.5f;
            Vector2 clickPosition = Input.mousePosition;

            Camera cam =
                _canvas != null && _canvas.renderMode != RenderMode.ScreenSpaceOverlay
                    ? _canvas.worldCamera
                    : null;

            EnergyOrb[] orbs = FindObjectsByType<EnergyOrb>(FindObjectsSortMode.None);

            foreach (EnergyOrb orb in orbs)
            {
                RectTransform orbRect = orb.transform as RectTransform;

                if (orbRect == null)
                    continue;

                // The rect centre is used rather than the pivot, so orbs with an off-centre pivot
                // are measured from their visual middle.
                Vector2 orbScreenPosition =
                    RectTransformUtility.WorldToScreenPoint(
                        cam,
                        orbRect.TransformPoint(orbRect.rect.center));

                float orbRadius = GetScreenRadius(orbRect, cam);

                if (Vector2.Distance(clickPosition, orbScreenPosition) <= radius + orbRadius)
                {
                    orb.Collect(false);
                }
            }
        }

        private float GetScreenRadius(RectTransform rect, Camera cam)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);

            Vector2 min =
                RectTransformUtility.WorldToScreenPoint(cam, corners[0]);

            Vector2 max =
                RectTransformUtility.WorldToScreenPoint(cam, corners[2]);

            float widthPx = Mathf.Abs(max.x - min.x);
            float heightPx = Mathf.Abs(max.y - min.y);

            // Half the smaller on-screen side is used, i.e. the circle that fits inside the rect.
            return Mathf.Min(widthPx, heightPx) * 0.5f;
        }
    }
}
