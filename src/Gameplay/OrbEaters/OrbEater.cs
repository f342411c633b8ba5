/*
 * A UI-space organism that wanders inside a movement rect and bounces off its edges. It steers
 * toward the nearest energy orb by a weight equal to the evolution tree's organism seek bonus,
 * clamped to 0..1. Initialize must be called after spawning to give it its area, speed, size and a
 * random heading. Each Update refreshes the target at most every quarter second, or sooner if the
 * target was destroyed, and then moves. A 2D trigger hit on an object tagged "EnergyOrb" collects
 * that orb as an organism pickup.
 */
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Resources;
using UnityEngine;

namespace LORMEVIA.Gameplay.OrbEaters
{
    public class OrbEater : MonoBehaviour
    {
        private const float RetargetInterval = 0.25f;

        private RectTransform _rectTransform;
        private RectTransform _movementArea;
        private float _speed;
        private Vector2 _size;
        private Vector2 _direction;

        private float _eatDistance ;
        
        private EnergyOrb _targetOrb;
        private bool _hasTarget;
        private float _retargetTimer;

        private void Awake()
        {
            // The object must have a RectTransform, because this cast throws otherwise.
            _rectTransform = (RectTransform)transform;
        }

        public void Initialize(RectTransform movementArea, float speed, Vector2 size, float eatDistance)
        {
            _movementArea = movementArea;
            _speed = speed;
            _size = size;
            _eatDistance = eatDistance;
            // insideUnitCircle can return the zero vector, which stays zero after normalising,
            // hence the fallback below.
            _direction = Random.insideUnitCircle.normalized;

            if (_direction == Vector2.zero)
            {
                _direction = Vector2.right;
            }
        }

        private void Update()
        {
            float organismSeekBonus = G.EvolutionTreeService.TotalOrganismSeekBonus;
            // Clamping makes a bonus of 1 or more mean full pursuit, and 0 or less mean pure
            // wandering.
            float seekStrength = Mathf.Clamp01(organismSeekBonus);
            UpdateTarget(seekStrength);
            Move(seekStrength);
        }

        private void Move(float seekStrength)
        {
            Vector2 position = _rectTransform.anchoredPosition;
            position += GetMoveDirection(seekStrength) * _speed * Time.deltaTime;

            Rect movementRect = _movementArea.rect;
            // The limits keep the eater's bounds inside the area, measured from its centre; e.g.
            // an area 800 wide and an eater 100 wide give maxX 350. If the eater is wider than the
            // area, the limit is 0 and it is pinned at the centre.
            float maxX = Mathf.Max(0f, movementRect.width / 2f - _size.x / 2f);
            float maxY = Mathf.Max(0f, movementRect.height / 2f - _size.y / 2f);

            if (position.x <= -maxX)
            {
                position.x = -maxX;
                // The sign is forced with Abs rather than flipped, so an eater that is still past
                // the edge on the next frame keeps heading back inward.
                _direction.x = Mathf.Abs(_direction.x);
            }
            else if (position.x >= maxX)
            {
                position.x = maxX;
                _direction.x = -Mathf.Abs(_direction.x);
            }

            if (position.y <= -maxY)
            {
                position.y = -maxY;
                _direction.y = Mathf.Abs(_direction.y);
            }
            else if (position.y >= maxY)
            {
                position.y = maxY;
                _direction.y = -Mathf.Abs(_direction.y);
            }

            _rectTransform.anchoredPosition = position;
        }

        private void UpdateTarget(float seekStrength)
        {
            // With seeking off, any target is dropped so GetMoveDirection falls back to the wander
            // heading.
            if (seekStrength <= 0f)
            {
                _targetOrb = null;
                _hasTarget = false;
                return;
            }

            _retargetTimer -= Time.deltaTime;
            // A target that was set but is now Unity-null (destroyed, e.g. collected) forces an
            // immediate retarget instead of waiting for the timer.
            bool needsNewTarget = _hasTarget && _targetOrb == null;
            if (_retargetTimer > 0f && !needsNewTarget)
            {
                return;
            }

            _retargetTimer = RetargetInterval;
            _targetOrb = FindNearestOrb();
            _hasTarget = _targetOrb != null;
        }

        private EnergyOrb FindNearestOrb()
        {
            // This scans the whole scene, so the retarget interval limits how often it runs.
            EnergyOrb[] orbs = FindObjectsByType<EnergyOrb>(FindObjectsSortMode.None);
            EnergyOrb nearestOrb = null;
            float nearestDistance = float.MaxValue;
            Vector2 position = transform.position;

            foreach (EnergyOrb orb in orbs)
            {
                float distance = Vector2.Distance(position, orb.transform.position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestOrb = orb;
                }
            }

            return nearestOrb;
        }

        private Vector2 GetMoveDirection(float seekStrength)
        {
            if (seekStrength <= 0f || _targetOrb == null)
            {
                return _direction;
            }

            Vector2 targetDirection = ((Vector2)_targetOrb.transform.position - (Vector2)transform.position).normalized;
            // Lerp blends the wander and target headings; e.g. seek 0.5, heading (1,0) and target
            // (0,1) give (0.5,0.5), normalised to about (0.71,0.71). _direction itself is left
            // unchanged.
            Vector2 blendedDirection = Vector2.Lerp(_direction, targetDirection, seekStrength);
            // Opposite headings at seek 0.5 blend to zero length, so the target direction is used
            // instead.
            return blendedDirection.sqrMagnitude <= 0.0001f ? targetDirection : blendedDirection.normalized;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            Debug.Log($"OrbEater collided with {other.name}");
            if (!other.gameObject.CompareTag("EnergyOrb"))
            {
                return;
            }

            EnergyOrb orb = other.gameObject.GetComponent<EnergyOrb>();

            if (orb != null)
            {
                // Passing true marks this as an organism pickup; Collect ignores orbs that were
                // already collected.
                orb.Collect(true);
            }
        }
    }
}
