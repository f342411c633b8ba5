/*
 * Asset describing one random event: its panel texts and icon, the strategy cards it offers, the
 * reward when nothing is chosen, the two phase durations and its effect multipliers.
 * GameEventService loads these assets from a GameEvents folder under Resources.
 */
using UnityEngine;
using UnityEngine.Localization;

namespace LORMEVIA.Gameplay.Events
{
    [CreateAssetMenu(fileName = "GameEvent", menuName = "LORMEVIA/Game Event")]
    public class GameEventSO : ScriptableObject
    {
        [Header("Отображение в панели события")] 
        public LocalizedString DisplayName;
        public LocalizedString Description;
        public Sprite Icon;
        
        /// <summary>
        /// Strategy i becomes card i in the selection view, and SelectStrategy(i) picks it.
        /// </summary>
        [Header("Стратегии (по одной на карточку)")] 
        public EventStrategy[] Strategies;
        
        [Header("Если игрок ничего не выбрал")]
        public int NoChoiceAdaptationPoints;
        
        [Header("Время")]
        [Tooltip("Сколько секунд игрок выбирает стратегию")]
        public float SelectionSeconds = 20f;
        [Tooltip("Сколько длится само событие")]
        public float DurationSeconds = 60f;
        
        /// <summary>
        /// The service exposes the genetics, orb-interval and energy-per-orb values whenever this
        /// event is current, including during Selection.
        /// </summary>
        [Header("Эффекты — множители к текущим механикам (1 = без изменений)")]
        [Tooltip("Во сколько раз меняется расход энергии от популяции")]
        public float EnergyUpkeepMultiplier = 1f;

        [Tooltip("Во сколько раз меняется пассивный прирост генетики от популяции")]
        public float GeneticsGainMultiplier = 1f;

        [Tooltip("Во сколько раз меняется интервал между спавном сфер энергии (больше = реже, меньше пищи)")]
        public float OrbSpawnIntervalMultiplier = 1f;

        [Tooltip("Во сколько раз меняется энергия от одной сферы (меньше = другие особи 'подъедают' часть)")]
        public float EnergyPerOrbMultiplier = 1f;
    }
}
