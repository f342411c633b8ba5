/*
 * Asset describing one achievement: popup text and icon, the condition with its target count or
 * node, and the key under which its unlock is stored.
 */
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;

namespace LORMEVIA.Gameplay.Achievements
{
    [CreateAssetMenu(fileName = "Achievement", menuName = "LORMEVIA/Achievement")]
    public class AchievementSO : ScriptableObject
    {
        [Header("Что видит игрок")]
        public string Title;
        [TextArea] public string Description;
        public Sprite Icon;

        [Header("Условие получения")]
        public AchievementCondition Condition;
        [Tooltip("Нужна только для условия NodePurchased. Стартовые ноды не подходят: они куплены с самого начала.")]
        public EvolutionNodeSO Node;

        [Header("Сохранение")]
        [Tooltip("Уникальный ключ, под которым запоминается получение. Если пусто, берётся имя файла. У разных достижений должен быть разным.")]
        public string Id;

        /// <summary>
        /// A blank or whitespace Id falls back to the asset name; assets that share a key also
        /// share one saved unlock flag.
        /// </summary>
        public string SaveKey => string.IsNullOrWhiteSpace(Id) ? name : Id;

        [Tooltip("Сколько раз или штук нужно. Для условия NodePurchased не используется.")]
        public int TargetValue = 1;
    }
}
