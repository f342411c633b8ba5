/*
 * While enabled, spawns energy orbs into a UI area at an interval scaled by the event service's
 * orb spawn interval multiplier. It subscribes to each orb's Collected event and adds the
 * resulting energy to the resource service. FormerlySerializedAs keeps inspector values that were
 * saved under the underscore-prefixed field names.
 */
using LORMEVIA.Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace LORMEVIA.Gameplay.Resources
{
    public class EnergyOrbSpawner : MonoBehaviour
    {
        [FormerlySerializedAs("_spawnIntervalSeconds")] [SerializeField] private float spawnIntervalSeconds = 2f;
        [FormerlySerializedAs("_energyPerOrb")] [SerializeField] private float energyPerOrb = 5f;
        [FormerlySerializedAs("_spawnArea")] [SerializeField] private RectTransform spawnArea;
        [SerializeField] private GameObject energyOrbPrefab;
        [FormerlySerializedAs("_orbSize")] [SerializeField] private Vector2 orbSize = new Vector2(100f, 120f);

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
                // The interval is recomputed on every pass, so multiplier changes apply from the
                // next orb; e.g. 2 s × 0.5 gives 1 s.
                float spawnInterval = spawnIntervalSeconds * G.GameEventService.OrbSpawnIntervalMultiplier;
                yield return new WaitForSeconds(spawnInterval);
                SpawnOrb();
            }
        }

        private void SpawnOrb()
        {
            GameObject orbObject = Instantiate(energyOrbPrefab);
            orbObject.name = "EnergyOrb";
            // worldPositionStays false keeps the prefab's local layout relative to the spawn area.
            orbObject.transform.SetParent(spawnArea, false);
            RectTransform orbRect = (RectTransform)orbObject.transform;
            orbRect.sizeDelta = orbSize;
            orbRect.anchoredPosition = GetRandomPositionInArea();

            EnergyOrb energyOrb = orbObject.GetComponent<EnergyOrb>();
            if (energyOrb == null)
            {
                // Adding EnergyOrb also adds a Button, because EnergyOrb declares
                // RequireComponent(typeof(Button)).
                energyOrb = orbObject.AddComponent<EnergyOrb>();
            }

            energyOrb.Collected += HandleOrbCollected;
        }

        private Vector2 GetRandomPositionInArea()
        {
            Rect rect = spawnArea.rect;
            float maxX = Mathf.Max(0f, rect.width / 2f - orbSize.x / 2f);
            float maxY = Mathf.Max(0f, rect.height / 2f - orbSize.y / 2f);
            float x = Random.Range(-maxX, maxX);
            float y = Random.Range(-maxY, maxY);

            return new Vector2(x, y);
        }

        private void HandleOrbCollected(bool isByOrbEater)
        {
            // The base energy is scaled by both event multipliers; e.g. 5 × 1.2 × 1.5 gives 9.
            float energy = energyPerOrb * G.GameEventService.EnergyPerOrbMultiplier * G.GameEventService.EnergyOrbStrategyMultiplier;
            // Organism pickups give double; e.g. 5 energy with both multipliers at 1 becomes 10.
            if (isByOrbEater) energy *= 2;
            G.ResourceService.AddEnergy(energy);
        }
    }
}
