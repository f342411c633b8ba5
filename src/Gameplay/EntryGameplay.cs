/*
 * Runs the per-frame gameplay loop. Each Update advances the event service, sets Time.timeScale to
 * zero on entering its Selection phase and restores the saved scale on leaving it, then ticks the
 * resource service with evolution-tree rate bonuses scaled by event strategy multipliers. A
 * serialized button adds a fixed amount of energy per click. The pause flag and the saved scale
 * are shared by Update, OnDisable and OnDestroy, and RestoreTimeAfterEventSelection clears the
 * flag, so a scale is put back at most once per pause.
 */
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Events;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay
{
    public class EntryGameplay : MonoBehaviour
    {
        [SerializeField] private Button _testResourceButton;

        [SerializeField] private float _energyPerClick = 10f;
        private bool _pausedForEventSelection;
        private float _timeScaleBeforeEventSelection = 1f;

        private void Awake()
        {
            _testResourceButton.onClick.AddListener(OnTestResourceClicked);
        }

        private void OnTestResourceClicked()
        {
            G.ResourceService.AddEnergy(_energyPerClick);
        }

        private void Update()
        {
            var events = G.GameEventService;
            // Scaled deltaTime is 0 while timeScale is 0, so during selection the event service is
            // given real elapsed time instead.
            float deltaTime = _pausedForEventSelection || events.Phase == GameEventPhase.Selection
                ? Time.unscaledDeltaTime
                : Time.deltaTime;

            events.Tick(deltaTime);
            if (events.Phase == GameEventPhase.Selection && !_pausedForEventSelection)
            {
                // The current scale is saved before zeroing it, so a scale other than 1 (e.g. 2)
                // comes back unchanged after selection.
                _timeScaleBeforeEventSelection = Time.timeScale;
                Time.timeScale = 0f;
                _pausedForEventSelection = true;
            }
            else if (events.Phase != GameEventPhase.Selection && _pausedForEventSelection)
            {
                Time.timeScale = _timeScaleBeforeEventSelection;
                _pausedForEventSelection = false;
            }

            // While paused, Time.deltaTime is 0, so this skips resource growth for the whole
            // selection phase.
            if (Time.deltaTime <= 0f)
            {
                return;
            }

            var evolution = G.EvolutionTreeService;
            // Each rate passed in is a bonus times a multiplier; e.g. an energy bonus of 3 with a
            // strategy multiplier of 2 gives 6 per second.
            G.ResourceService.Tick(Time.deltaTime,
                events.GeneticsGainMultiplier,
                evolution.TotalEnergyRateBonus * events.EnergyRateStrategyMultiplier,
                evolution.TotalGeneticsRateBonus * events.GeneticRateStrategyMultiplier);
        }

        private void OnDisable()
        {
            RestoreTimeAfterEventSelection();
        }

        private void OnDestroy()
        {
            _testResourceButton.onClick.RemoveListener(OnTestResourceClicked);
            RestoreTimeAfterEventSelection();
        }

        /// <summary>
        /// Does nothing unless this component paused time, so a later disable or destroy cannot
        /// overwrite a scale set elsewhere.
        /// </summary>
        private void RestoreTimeAfterEventSelection()
        {
            if (!_pausedForEventSelection)
            {
                return;
            }

            Time.timeScale = _timeScaleBeforeEventSelection;
            _pausedForEventSelection = false;
        }
    }
}
