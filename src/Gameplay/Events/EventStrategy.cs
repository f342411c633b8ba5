/*
 * Serializable data for one strategy card. It holds the display texts, an adaptation reward, a
 * branch impulse and resource multipliers, which GameEventService applies once the player picks
 * this card.
 */
using System;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;
using UnityEngine.Localization;

namespace LORMEVIA.Gameplay.Events
{
    [Serializable]
    public class EventStrategy
    {
        public StrategyType Type;
        public Sprite Icon;
        public LocalizedString Description;
        
        [Header("Временные эффекты (2 строки)")]
        public LocalizedString TemporaryEffect1;
        public LocalizedString TemporaryEffect2;
        
        [Header("Постоянные последствия (до 2 строк)")]
        public LocalizedString PermanentConsequence1;
        public LocalizedString PermanentConsequence2;
        
        /// <summary>
        /// Added to adaptation through ResourceService and reported through AdaptationPointsAwarded
        /// when this strategy is selected.
        /// </summary>
        [Header("Награда")]
        public int AdaptationPoints;
        
        /// <summary>
        /// Passed with ImpulseAmount to EvolutionTreeService.AddImpulse when the strategy is
        /// selected.
        /// </summary>
        [Header("Импульс ветки (для Адаптации и Осторожности; у Выносливости оставь None)")]
        [Tooltip("К узлам какой ветки применится скидка в ОА")]
        public EvolutionBranch ImpulseBranch;
        [Tooltip("Размер скидки в ОА (по документу: Адаптация 3, Осторожность 5)")]
        public int ImpulseAmount;
        
        /// <summary>
        /// Each multiplier defaults to 1, the same value GameEventService returns when no strategy
        /// is selected, so 1 leaves the matching rate unchanged.
        /// </summary>
        [Header("Влияние на ресурсы")]
        public float EnergyOrbStrategyMultiplier = 1f;
        public float EnergyRateStrategyMultiplier = 1f;
        public float GeneticRateStrategyMultiplier = 1f;
        public float OrganismRateStrategyMultiplier = 1f;
        public float OrganismSpeedStrategyMultiplier = 1f;
    }
}
