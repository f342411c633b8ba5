/*
 * Drives the random event cycle through Tick. A 20-second wait leads to a selection phase for a
 * randomly drawn event, then an active phase, then a return to waiting. Both a choice through
 * SelectStrategy and a selection timeout award adaptation points and start the active phase.
 * Changed fires on every transition, and the multiplier properties expose the current effects,
 * falling back to 1.
 */
using System;
using UnityEngine;
using LORMEVIA.AudioSystem;
using LORMEVIA.Core;

namespace LORMEVIA.Gameplay.Events
{
    public class GameEventService
    {
        private const float IntervalSeconds = 20f;

        private readonly GameEventSO[] _events;

        public GameEventService()
        {
            // Loaded once at construction; an empty result makes StartSelection keep rescheduling
            // without ever leaving Waiting.
            _events = UnityEngine.Resources.LoadAll<GameEventSO>("GameEvents");
        }

        public event Action Changed;

        public event Action<int> AdaptationPointsAwarded;

        public GameEventPhase Phase { get; private set; }
        public EventStrategy SelectedStrategy { get; private set; }
        public float SelectionTimeRemaining { get; private set; }
        public float ActiveEventTimeRemaining { get; private set; }
        public float TimeUntilNextEvent { get; private set; } = IntervalSeconds;
        public GameEventSO CurrentEvent { get; private set; }

        private bool IsActive => Phase == GameEventPhase.Active && CurrentEvent != null;

        /// <summary>
        /// Event multipliers apply whenever an event is current, which includes the Selection phase
        /// and not only Active.
        /// </summary>
        public float GeneticsGainMultiplier => CurrentEvent != null ? CurrentEvent.GeneticsGainMultiplier : 1f;

        public float OrbSpawnIntervalMultiplier => CurrentEvent != null ? CurrentEvent.OrbSpawnIntervalMultiplier : 1f;
        
        public float EnergyPerOrbMultiplier => CurrentEvent != null ? CurrentEvent.EnergyPerOrbMultiplier : 1f;
        
        /// <summary>
        /// Strategy multipliers stay at 1 during Selection and after a timeout, because
        /// SelectedStrategy is null then.
        /// </summary>
        public float EnergyRateStrategyMultiplier => SelectedStrategy?.EnergyRateStrategyMultiplier ?? 1f;
        
        public float EnergyOrbStrategyMultiplier => SelectedStrategy?.EnergyOrbStrategyMultiplier ?? 1f;

        public float GeneticRateStrategyMultiplier => SelectedStrategy?.GeneticRateStrategyMultiplier ?? 1f;

        public float OrganismRateStrategyMultiplier => SelectedStrategy?.OrganismRateStrategyMultiplier ?? 1f;

        public float OrganismSpeedStrategyMultiplier => SelectedStrategy?.OrganismSpeedStrategyMultiplier ?? 1f;

        public void Tick(float deltaTime)
        {
            // At most one transition happens per call. Leftover time past zero is dropped, because
            // each following timer starts at its full length. For example, with 0.3 s left and a
            // deltaTime of 0.5, selection starts with the full SelectionSeconds.
            switch (Phase)
            {
                case GameEventPhase.Waiting:
                    TimeUntilNextEvent -= deltaTime;
                    if (TimeUntilNextEvent <= 0f)
                    {
                        StartSelection();
                    }
                    break;

                case GameEventPhase.Selection:
                    SelectionTimeRemaining -= deltaTime;
                    if (SelectionTimeRemaining <= 0f)
                    {
                        ResolveNoChoice();
                    }
                    break;

                case GameEventPhase.Active:
                    ActiveEventTimeRemaining -= deltaTime;
                    if (ActiveEventTimeRemaining <= 0f)
                    {
                        EndEvent();
                    }
                    break;
            }
        }

        public void SelectStrategy(int index)
        {
            // StartActive leaves Selection, which makes any later call a no-op, so each event
            // yields at most one choice.
            if (Phase != GameEventPhase.Selection || CurrentEvent == null) 
                return;
            var strategies = CurrentEvent.Strategies;
            if (strategies == null || index < 0 || index >= strategies.Length) 
                return;

            SelectedStrategy = strategies[index];
            GameAudioService.Instance?.PlayChooseStrategy();
            // Adaptation is credited before listeners are notified through
            // AdaptationPointsAwarded. The impulse and the phase change follow in the same call.
            G.ResourceService.AddAdaptation(SelectedStrategy.AdaptationPoints);
            AdaptationPointsAwarded?.Invoke(SelectedStrategy.AdaptationPoints);

            G.EvolutionTreeService.AddImpulse(SelectedStrategy.ImpulseBranch, SelectedStrategy.ImpulseAmount);

            StartActive();
        }
        
        

        private void StartSelection()
        {
            if (_events == null || _events.Length == 0)
            {
                TimeUntilNextEvent = IntervalSeconds;
                return;
            }

            CurrentEvent = _events[UnityEngine.Random.Range(0, _events.Length)];
            // Keeps strategy multipliers at 1 until a card is chosen.
            SelectedStrategy = null;
            SelectionTimeRemaining = CurrentEvent.SelectionSeconds;
            Phase = GameEventPhase.Selection;
            GameAudioService.Instance?.PlayNewEvent();
            Changed?.Invoke();
        }

        /// <summary>
        /// Timeout path: SelectedStrategy stays null, so no impulse is applied and the strategy
        /// multipliers remain 1.
        /// </summary>
        private void ResolveNoChoice()
        {
            G.ResourceService.AddAdaptation(CurrentEvent.NoChoiceAdaptationPoints);
            AdaptationPointsAwarded?.Invoke(CurrentEvent.NoChoiceAdaptationPoints);
            StartActive();
        }

        private void StartActive()
        {
            SelectionTimeRemaining = 0f;
            ActiveEventTimeRemaining = CurrentEvent.DurationSeconds;
            Phase = GameEventPhase.Active;
            Changed?.Invoke();
        }

        private void EndEvent()
        {
            CurrentEvent = null;
            SelectedStrategy = null;
            ActiveEventTimeRemaining = 0f;
            // TimeUntilNextEvent is reset only here and when the event list is empty, so it can
            // sit below zero during Selection and Active.
            TimeUntilNextEvent = IntervalSeconds;
            Phase = GameEventPhase.Waiting;
            Changed?.Invoke();
        }
    }
}
