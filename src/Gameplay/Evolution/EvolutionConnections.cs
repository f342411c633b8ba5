/*
 * A UI Graphic that draws straight line segments as flat quads in its own local coordinates.
 * SetSegments replaces the list and marks the graphic dirty, and Unity then rebuilds the mesh
 * through OnPopulateMesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.Evolution
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class EvolutionConnections : Graphic
    {
        [SerializeField, Min(1f)] private float _lineWidth = 5f;

        /// <summary>
        /// Endpoints are in this graphic's local space.
        /// </summary>
        private readonly List<(Vector2 From, Vector2 To)> _segments = new List<(Vector2, Vector2)>();

        public void SetSegments(IEnumerable<(Vector2 From, Vector2 To)> segments)
        {
            _segments.Clear();
            _segments.AddRange(segments);
            // Marking everything dirty makes Unity rebuild the mesh, so the new segments show up.
            SetAllDirty();
        }

        protected override void Awake()
        {
            base.Awake();
            // Lines are not raycast targets, so they do not block clicks on the UI beneath them.
            raycastTarget = false;
            color = Color.white;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            foreach (var (from, to) in _segments)
            {
                Vector2 delta = to - from;
                // Segments with nearly equal endpoints are skipped: their perpendicular would
                // normalise to zero and give a degenerate quad.
                if (delta.sqrMagnitude < 0.001f)
                {
                    continue;
                }

                // Half the width is added on each side; e.g. from (0,0) to (10,0) with width 5 the
                // perpendicular is (0,2.5), giving corners (0,-2.5), (0,2.5), (10,2.5) and
                // (10,-2.5).
                Vector2 perpendicular = new Vector2(-delta.y, delta.x).normalized * (_lineWidth * 0.5f);
                Vector2 a = from - perpendicular;
                Vector2 b = from + perpendicular;
                Vector2 c = to + perpendicular;
                Vector2 d = to - perpendicular;

                // Indices are offset by the current vertex count, so each quad's two triangles use
                // only its own four vertices.
                int startIndex = vh.currentVertCount;
                vh.AddVert(a, color, Vector2.zero);
                vh.AddVert(b, color, Vector2.zero);
                vh.AddVert(c, color, Vector2.zero);
                vh.AddVert(d, color, Vector2.zero);

                vh.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
                vh.AddTriangle(startIndex + 2, startIndex + 3, startIndex);
            }
        }
    }
}
