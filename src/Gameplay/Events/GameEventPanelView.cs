/*
 * Mirrors GameEventService's current event in an overlay. On each Changed it shows or hides the
 * root and fills in the text and icon, and every frame it rewrites the remaining-time label. The
 * label reads the selection timer in Selection and the active timer in any other phase that has an
 * event.
 */
using LORMEVIA.AudioSystem;
using LORMEVIA.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.Events
{
    /// <summary>
    /// Overlay that shows the current event's title, description, icon and remaining selection or
    /// active time whenever an event exists.
    /// </summary>
    public class GameEventPanelView : MonoBehaviour
    {
        [SerializeField] private GameObject screenRoot;
        [SerializeField] private Image iconImage;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private TMP_Text timeRemainingText;
        
        [Header("Audio")]
        [SerializeField] private SimpleAudioManager audioManager;
        [SerializeField] private AudioClip eventSpawnSound;
        [SerializeField] private AudioClip strategySelectSound;

        private int _eventCountdown;
        private int _strategyDuration = 20;
        private int _eventDuration = 10;

        private void OnEnable()
        {
            G.GameEventService.Changed += RefreshEventState;
            // Initial sync, since an event may already be running when the panel is enabled.
            RefreshEventState();
        }

        private void OnDisable()
        {
            G.GameEventService.Changed -= RefreshEventState;
        }

        private void Update()
        {
            RefreshCountdown();
        }

        private void RefreshEventState()
        {
            GameEventSO current = G.GameEventService.CurrentEvent;

            // Visibility depends only on whether an event exists, so the panel stays up through
            // both Selection and Active.
            screenRoot.SetActive(current != null);

            if (current == null)
            {
                return;
            }

            titleText.text = current.DisplayName.GetLocalizedString();
            descriptionText.text = current.Description.GetLocalizedString();

            if (iconImage != null)
            {
                iconImage.sprite = current.Icon;
                // The Image is disabled when the event has no icon, so no empty sprite box is
                // drawn.
                iconImage.enabled = current.Icon != null;
            }
            
            RefreshCountdown();
        }

        private void RefreshCountdown()
        {
            // During Selection the label counts down the selection timer.
            var events = G.GameEventService;
            // Without an event there is no timer to show, so the label is left as it is.
            if (events.CurrentEvent == null)
                return;
            int remaining = Mathf.CeilToInt(events.Phase == GameEventPhase.Selection
                ? events.SelectionTimeRemaining : events.ActiveEventTimeRemaining);
            timeRemainingText.text = $"{remaining}с";
        }
    }
}
