/*
 * Spawns orb eater prefabs into a UI area at a fixed interval while enabled. The live count is
 * capped at maxOrbEaters times the event service's organism rate multiplier. Each eater gets a
 * movement speed scaled by the organism speed multiplier at spawn time. The spawned eaters are
 * tracked so that SetSprite can reskin live ones, and SetMaxOrbEaters changes the cap at run time.
 * The loop starts in OnEnable and stops in OnDisable, so re-enabling restarts the interval from
 * zero.
 */
using System.Collections.Generic;
using LORMEVIA.Core;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.OrbEaters
{
    public class OrbEaterSpawner : MonoBehaviour
    {
        [Header("Spawn")]
        [SerializeField] private RectTransform spawnArea;
        [SerializeField] private GameObject orbEaterPrefab;
        [SerializeField] private float spawnIntervalSeconds = 2f;
        [SerializeField] private int maxOrbEaters = 10;

        [Header("Orb Eater")]
        [SerializeField] private Vector2 orbEaterSize = new Vector2(100f, 100f);
        [SerializeField] private float movementSpeed = 100f;
        [SerializeField] private float eatDistance = 60f;


        [Header("Visual")]
        [SerializeField] private Sprite orbEaterSprite;

        /// <summary>
        /// Destroyed eaters are pruned before each cap check and by SetSprite, so the cap counts
        /// live eaters only.
        /// </summary>
        private readonly List<OrbEater> _spawnedOrbEaters = new List<OrbEater>();

        private void OnEnable()
        {
            StartCoroutine(SpawnLoop());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private System.Collections.IEnumerator SpawnLoop()
        {
            while (true)
            {
                // The service is looked up before the wait, but its multiplier is read after it,
                // so the cap uses the value current at check time.
                var events = G.GameEventService;
                yield return new WaitForSeconds(spawnIntervalSeconds);
                _spawnedOrbEaters.RemoveAll(orbEater => orbEater == null);
                // The cap is compared as a float; e.g. max 10 with a multiplier of 1.5 allows up
                // to 15 eaters, and a multiplier of 0 allows none.
                if (_spawnedOrbEaters.Count < maxOrbEaters * events.OrganismRateStrategyMultiplier)
                {
                    SpawnOrbEater();
                }
            }
        }

        private void SpawnOrbEater()
        {
            var events = G.GameEventService;
            // Parenting to the spawn area makes anchoredPosition, and the eater's bounce limits,
            // relative to that area.
            GameObject orbEaterObject = Instantiate(orbEaterPrefab, spawnArea);
            RectTransform orbEaterRect = (RectTransform)orbEaterObject.transform;
            orbEaterRect.sizeDelta = orbEaterSize;
            orbEaterRect.anchoredPosition = GetRandomPositionInArea();

            // The prefab must carry an OrbEater, because Initialize is called on the result
            // without a null check.
            OrbEater orbEater = orbEaterObject.GetComponent<OrbEater>();
            // Speed is fixed at spawn, so later changes to the multiplier only affect new eaters.
            orbEater.Initialize(spawnArea, movementSpeed * events.OrganismSpeedStrategyMultiplier, orbEaterSize, eatDistance);

            Image image = orbEaterObject.GetComponent<Image>();
            if (image != null)
            {
                image.sprite = orbEaterSprite;
            }

            _spawnedOrbEaters.Add(orbEater);
        }

        private Vector2 GetRandomPositionInArea()
        {
            Rect rect = spawnArea.rect;
            float maxX = Mathf.Max(0f, rect.width / 2f - orbEaterSize.x / 2f);
            float maxY = Mathf.Max(0f, rect.height / 2f - orbEaterSize.y / 2f);
            // When the area is no larger than the eater, maxX is 0 and the eater spawns on the
            // centre line.
            float x = Random.Range(-maxX, maxX);
            float y = Random.Range(-maxY, maxY);

            return new Vector2(x, y);
        }
        
        public void SetSprite(Sprite newSprite)
        {
            orbEaterSprite = newSprite;

            // The list is walked backwards so that RemoveAt does not skip the entry that shifts
            // into the removed slot.
            for (int i = _spawnedOrbEaters.Count - 1; i >= 0; i--)
            {
                OrbEater orbEater = _spawnedOrbEaters[i];

                if (orbEater == null)
                {
                    _spawnedOrbEaters.RemoveAt(i);
                    continue;
                }

                Image image = orbEater.GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = newSprite;
                }
            }
        }

        public void SetMaxOrbEaters(int maxCount)
        {
            // Negative counts become 0, which stops all spawning.
            maxOrbEaters = Mathf.Max(0, maxCount);
        }
    }
}
