/*
 * An energy pickup that can be collected only once, either by clicking its button or by another
 * component calling Collect. Collecting raises Collected with a flag saying whether an organism
 * took it. The orb then shrinks toward targetScale for 0.3 seconds, flies to the object tagged
 * with nameTagEnergyImage, and destroys itself. Listeners are notified before the animation, so
 * they can credit energy at once.
 */
using System;
using System.Collections;
using LORMEVIA.AudioSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.Resources
{
    [RequireComponent(typeof(Button))]
    public class EnergyOrb : MonoBehaviour
    {
        public string nameTagEnergyImage = "EnergyImage";
        public event Action<bool> Collected;
        public Vector3 targetScale = new Vector3(0.4f, 0.4f, 0.4f);
        public Vector3 spawnScale = new Vector3(0.8f, 0.8f, 0.8f);
        public float speedChangeScale = 2f;
        public float speedMovingToContainer = 500f;
        private Button _buttonEnergyOrb;
        /// <summary>
        /// This guard stops a click and an organism hit in the same frame from crediting the orb
        /// twice.
        /// </summary>
        private bool _isCollected;
        private RectTransform _rectTransform;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _buttonEnergyOrb = GetComponent<Button>();

            // A button click uses the default argument and counts as a non-organism pickup.
            _buttonEnergyOrb.onClick.AddListener(() => { Collect(); });
            _rectTransform.localScale = spawnScale;
        }

        private void OnDestroy()
        {
            if (_buttonEnergyOrb != null)
            {
                _buttonEnergyOrb.onClick.RemoveAllListeners();
            }
        }

        public void Collect(bool isByOrbEater = false)
        {
            if (_isCollected)
            {
                return;
            }

            _isCollected = true;
            if (isByOrbEater)
            {
                GameAudioService.Instance?.PlayEnergyOrganism();
            }

            Collected?.Invoke(isByOrbEater);
            StartCoroutine(MovingEnergyToContainer());
        }

        private IEnumerator MovingEnergyToContainer()
        {
            GameObject placeToMove = GameObject.FindWithTag(nameTagEnergyImage);

            // With no tagged target present, the orb is destroyed at once with no animation.
            if (placeToMove == null)
            {
                Destroy(gameObject);
                yield break;
            }

            // The target position is captured once, so if the target moves, the orb still flies to
            // the old spot.
            Vector3 targetPosition = placeToMove.transform.position;
            var elapsedTime = 0f;
            var scalingDuration = 0.3f;
            // The shrink phase is time-bound and not scale-bound; e.g. shrinking from 0.8 to 0.4
            // at speed 2 takes 0.2 s, and the scale then holds until 0.3 s have passed.
            while (elapsedTime < scalingDuration)
            {
                Debug.Log(_rectTransform.localScale);
                elapsedTime += Time.deltaTime;
                _rectTransform.localScale = Vector3.MoveTowards(_rectTransform.localScale, targetScale,
                    speedChangeScale * Time.deltaTime);
                yield return null;
            }

            // The flight ends within 0.1 world units of the target.
            while (Vector3.Distance(_rectTransform.position, targetPosition) > 0.1f)
            {
                _rectTransform.position = Vector3.MoveTowards(_rectTransform.position, targetPosition,
                    speedMovingToContainer * Time.deltaTime);
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
