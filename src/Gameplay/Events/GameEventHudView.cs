/*
 * Keeps the HUD in step with GameEventService. When the service raises Changed, it switches
 * between a waiting block and an active-event block, and it rewrites the countdown text every
 * frame. Times are rounded up to whole seconds.
 */
using LORMEVIA.Core;
using TMPro;
using UnityEngine;

namespace LORMEVIA.Gameplay.Events
{
    public class GameEventHudView : MonoBehaviour
    {
        [Header("Ожидание")]
        [SerializeField] private GameObject waitingRoot;
        [SerializeField] private TMP_Text nextEventTimeText;

        [Header("Активное событие")]
        [SerializeField] private GameObject activeRoot;
        [SerializeField] private TMP_Text eventTitleText;
        [SerializeField] private TMP_Text eventTimeLeftText;

        private void OnEnable()
        {
            G.GameEventService.Changed += RefreshPhase;
            // Called once on enable so the HUD matches the current phase without waiting for the
            // next Changed.
            RefreshPhase();
        }

        private void OnDisable()
        {
            G.GameEventService.Changed -= RefreshPhase;
        }

        private void Update()
        {
            RefreshTimers();
        }

        private void RefreshPhase()
        {
            var events = G.GameEventService;

            // During Selection both roots are hidden, because neither comparison matches.
            waitingRoot.SetActive(events.Phase == GameEventPhase.Waiting);
            activeRoot.SetActive(events.Phase == GameEventPhase.Active);

            if (events.Phase == GameEventPhase.Active && eventTitleText != null)
            {
                eventTitleText.text = events.CurrentEvent.DisplayName.GetLocalizedString();
            }

            RefreshTimers();
        }

        private void RefreshTimers()
        {
            var events = G.GameEventService;

            if (events.Phase == GameEventPhase.Waiting)
            {
                // Rounded up, so 19.2 seconds left shows as 20с.
                nextEventTimeText.text = $"{Mathf.CeilToInt(events.TimeUntilNextEvent)}с";
            }
            else if (events.Phase == GameEventPhase.Active)
            {
                eventTimeLeftText.text = $"{Mathf.CeilToInt(events.ActiveEventTimeRemaining)}с";
            }
        }
    }
}
