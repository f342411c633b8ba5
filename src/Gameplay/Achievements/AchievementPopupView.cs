/*
 * Shows a popup for each achievement unlocked while this view is enabled, one at a time. Unlocks
 * are queued, and a single coroutine shows each for displaySeconds, hides the panel, waits
 * pauseBetweenSeconds and moves on until the queue is empty. Disabling stops the coroutine and
 * drops any queued popups.
 */
using System.Collections;
using System.Collections.Generic;
using LORMEVIA.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.Achievements
{
    public class AchievementPopupView : MonoBehaviour
    {
        [SerializeField] private GameObject panelRoot;
        [SerializeField] private Image iconImage;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;

        [Header("Показ")]
        [SerializeField] private float displaySeconds = 5f;
        [SerializeField] private float pauseBetweenSeconds = 0.4f;

        [Header("Звук (необязательно)")]
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip unlockClip;

        private readonly Queue<AchievementSO> _queue = new Queue<AchievementSO>();
        /// <summary>
        /// Non-null while ShowQueue runs, so OnUnlocked does not start a second coroutine.
        /// </summary>
        private Coroutine _showRoutine;

        private void OnEnable()
        {
            panelRoot.SetActive(false);
            G.AchievementService.Unlocked += OnUnlocked;
        }

        private void OnDisable()
        {
            G.AchievementService.Unlocked -= OnUnlocked;

            if (_showRoutine != null)
            {
                StopCoroutine(_showRoutine);
                _showRoutine = null;
            }
            _queue.Clear();

            if (panelRoot != null)
                panelRoot.SetActive(false);
        }

        private void OnUnlocked(AchievementSO achievement)
        {
            _queue.Enqueue(achievement);

            if (_showRoutine == null)
                _showRoutine = StartCoroutine(ShowQueue());
        }

        private IEnumerator ShowQueue()
        {
            while (_queue.Count > 0)
            {
                Show(_queue.Dequeue());
                // Realtime waits ignore Time.timeScale, so popups keep advancing while the game is
                // paused with a zero time scale.
                yield return new WaitForSecondsRealtime(displaySeconds);
                panelRoot.SetActive(false);
                yield return new WaitForSecondsRealtime(pauseBetweenSeconds);
            }
            // Cleared here so the next unlock starts a new coroutine; an unlock that arrives
            // during the last pause is picked up by the loop before this point.
            _showRoutine = null;
        }

        private void Show(AchievementSO achievement)
        {
            titleText.text = achievement.Title;
            descriptionText.text = achievement.Description;

            if (iconImage != null)
            {
                iconImage.sprite = achievement.Icon;
                // The icon is hidden when the achievement has no sprite, so no empty image shows.
                iconImage.enabled = achievement.Icon != null;
            }

            panelRoot.SetActive(true);

            if (audioSource != null && unlockClip != null)
                audioSource.PlayOneShot(unlockClip);
        }

        [ContextMenu("Показать первое достижение из списка (тест плашки)")]
        private void ShowFirstForTest()
        {
            if (!Application.isPlaying || G.AchievementService.AllAchievements.Count == 0)
                return;

            // Goes through OnUnlocked, so the test popup queues like a real one, but nothing is
            // marked as unlocked.
            OnUnlocked(G.AchievementService.AllAchievements[0]);
        }

        [ContextMenu("Сбросить все достижения (тест)")]
        private void ResetAchievementsForTest()
        {
            if (Application.isPlaying)
                G.AchievementService.ResetAll();
        }
    }
}
