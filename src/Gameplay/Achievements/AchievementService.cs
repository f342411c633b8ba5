/*
 * Tracks achievement progress and unlocks achievements whose conditions are met. Achievement
 * assets are loaded from the Resources folder "Achievements", and earlier unlocks are restored
 * from PlayerPrefs. Every locked achievement is checked again whenever the evolution tree or game
 * events change, with chosen strategies and survived events counted from event phase transitions.
 * Each unlock is saved at once and reported through Unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORMEVIA.Gameplay.Events;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;

namespace LORMEVIA.Gameplay.Achievements
{
    public class AchievementService
    {
        private const string SaveKeyPrefix = "achievement.";

        private readonly EvolutionTreeService _tree;
        private readonly GameEventService _events;
        private readonly AchievementSO[] _achievements;
        private readonly HashSet<AchievementSO> _unlocked = new HashSet<AchievementSO>();

        /// <summary>
        /// These counters live only in memory: they start at zero each time the service is created
        /// and, unlike unlocks, are not saved.
        /// </summary>
        private readonly Dictionary<StrategyType, int> _strategyChosenCounts = new Dictionary<StrategyType, int>();
        private GameEventPhase _previousPhase;
        private int _eventsSurvived;

        public IReadOnlyList<AchievementSO> AllAchievements => _achievements;

        public event Action<AchievementSO> Unlocked;

        public AchievementService(EvolutionTreeService tree, GameEventService events)
        {
            _tree = tree;
            _events = events;
            _achievements = UnityEngine.Resources.LoadAll<AchievementSO>("Achievements");

            foreach (AchievementSO achievement in _achievements)
            {
                if (PlayerPrefs.GetInt(SaveKeyPrefix + achievement.SaveKey, 0) == 1)
                    _unlocked.Add(achievement);
            }

            // Starting from the current phase keeps the first Changed from being read as a
            // transition out of a default phase.
            _previousPhase = _events.Phase;
            _tree.Changed += OnTreeChanged;
            _events.Changed += OnEventsChanged;
        }

        public bool IsUnlocked(AchievementSO achievement) => _unlocked.Contains(achievement);

        /// <summary>Для проверки в редакторе: забыть все полученные достижения.</summary>
        public void ResetAll()
        {
            foreach (AchievementSO achievement in _achievements)
                PlayerPrefs.DeleteKey(SaveKeyPrefix + achievement.SaveKey);

            PlayerPrefs.Save();
            // The counters are not reset, so achievements whose counts are already reached unlock
            // again on the next tree or event change.
            _unlocked.Clear();
        }

        private void OnTreeChanged()
        {
            Evaluate();
        }

        private void OnEventsChanged()
        {
            GameEventPhase newPhase = _events.Phase;

            // Стратегия выбрана: из выбора перешли к активному событию.
            if (_previousPhase == GameEventPhase.Selection && newPhase == GameEventPhase.Active)
            {
                EventStrategy chosen = _events.SelectedStrategy;
                if (chosen != null)
                    _strategyChosenCounts[chosen.Type] = GetStrategyCount(chosen.Type) + 1;
            }
            // Завершилось основное событие и игрок снова свободен.
            else if (_previousPhase == GameEventPhase.Active && newPhase == GameEventPhase.Waiting)
                _eventsSurvived++;

            // Stored before Evaluate so each Changed compares against the phase seen last time;
            // repeated Changed calls within the same phase count nothing.
            _previousPhase = newPhase;
            Evaluate();
        }

        private void Evaluate()
        {
            foreach (AchievementSO achievement in _achievements)
            {
                if (_unlocked.Contains(achievement))
                    continue;
                if (!IsConditionMet(achievement))
                    continue;

                Unlock(achievement);
            }
        }

        private bool IsConditionMet(AchievementSO achievement)
        {
            // A TargetValue of zero or less is treated as 1, so such achievements need at least
            // one occurrence.
            int target = Mathf.Max(1, achievement.TargetValue);

            return achievement.Condition switch
            {
                AchievementCondition.NodePurchased => achievement.Node != null && _tree.IsPurchased(achievement.Node),
                AchievementCondition.NodesPurchasedCount => CountPurchasedNodes() >= target,
                AchievementCondition.EventsSurvived => _eventsSurvived >= target,
                AchievementCondition.EnduranceChosen => GetStrategyCount(StrategyType.Endurance) >= target,
                AchievementCondition.AdaptationChosen => GetStrategyCount(StrategyType.Adaptation) >= target,
                AchievementCondition.CautionChosen => GetStrategyCount(StrategyType.Caution) >= target,
                _ => false,
            };
        }

        /// <summary>
        /// Starter nodes are excluded, so with 3 starters among 5 purchased nodes the count is 2.
        /// </summary>
        private int CountPurchasedNodes()
            => _tree.AllNodes.Count(node => !node.IsStarter && _tree.IsPurchased(node));

        private int GetStrategyCount(StrategyType type)
            => _strategyChosenCounts.TryGetValue(type, out int count) ? count : 0;

        private void Unlock(AchievementSO achievement)
        {
            // Added to the set before Unlocked is raised, so a listener that triggers another
            // Evaluate cannot unlock this achievement twice.
            _unlocked.Add(achievement);
            PlayerPrefs.SetInt(SaveKeyPrefix + achievement.SaveKey, 1);
            PlayerPrefs.Save();
            Unlocked?.Invoke(achievement);
        }
    }
}
