/*
 * Holds one node's data as a ScriptableObject asset: localized name and effect lines, three costs,
 * prerequisite nodes, per-second economy bonuses, organism and click-area upgrades, and the
 * sprites the tree button and detail panel display.
 */
using UnityEngine;
using UnityEngine.Localization;

namespace LORMEVIA.Gameplay.Evolution
{
    /// <summary>
    /// Ассет одного узла графа мутаций: каждый ассет описывает одно улучшение игровой экономики,
    /// его стоимость, требования и визуал в дереве.
    /// </summary>
    [CreateAssetMenu(fileName = "EvolutionNode", menuName = "LORMEVIA/Evolution Node")]
    public class EvolutionNodeSO : ScriptableObject
    {
        [Header("Идентификация")]
        public LocalizedString DisplayName;
        public string Category;

        [Header("Ветка (для Импульсов от событий)")]
        [Tooltip("К какой ветке относится узел. Нужна только узлам, которые стоят очки адаптации; остальным оставь None.")]
        public EvolutionBranch Branch;

        [Header("Визуальное направление")]
        public EvolutionLayoutBranch LayoutBranch;

        [Header("Информация для панели деталей")]
        public Sprite Icon;

        [Header("Спрайт для смены спрайта организма")]
        public Sprite changeSprite;

        [TextArea]
        public string Description;

        /// <summary>
        /// Paired by index with EffectsValues: the detail panel puts Effects[i] in a row's label
        /// and EffectsValues[i] in its value, so EffectsValues needs an entry for every effect.
        /// </summary>
        [Tooltip("Каждая строка — один эффект для отображения, например \"+50% скорость движения\".")]
        public LocalizedString[] Effects;
        public string[] EffectsValues;
        
        [Header("Требования и стоимость")]
        public bool IsStarter;
        public bool IsFinal;
        public float EnergyCost;
        public float GeneticsCost;
        /// <summary>
        /// The detail panel does not read this directly; both the shown cost and its affordability
        /// check use the tree service's GetEffectiveAdaptationCost for the node.
        /// </summary>
        public float AdaptationCost;
        public EvolutionNodeSO[] RequiredNodes;
        [Header("Визуальное раскрытие")]
        public EvolutionNodeSO[] RevealRequiredNodes;

        [Header("Реальный эффект на экономику — прирост в секунду после покупки")]
        [Tooltip("Насколько этот узел увеличивает выработку энергии в секунду (0, если не влияет).")]
        public float EnergyRateBonus;
        [Tooltip("Насколько этот узел увеличивает выработку генетического материала в секунду.")]
        public float GeneticsRateBonus;

        [Header("Поведение организмов")]
        [Tooltip("Насколько этот узел тянет организмы к сферам энергии: 0 — не влияет, 1 — плывут прямо к ближайшей сфере. Значения купленных узлов складываются, итог не больше 1.")]
        [Range(0f, 1f)]
        public float OrganismSeekBonus;

        [Header("Область клика")]
        [Tooltip("Уровень области клика: 0 — без улучшения, 1 — 32px, 2 — 64px, 3 — 128px.")]
        [Range(0, 3)]
        public int ClickAreaLevel;

        [Header("Визуал кнопки в дереве — спрайты по состояниям")]
        public Sprite LockedSprite;
        public Sprite AvailableSprite;
        public Sprite PurchasedSprite;
    }
}
