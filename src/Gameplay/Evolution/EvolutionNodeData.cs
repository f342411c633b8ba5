using UnityEngine;

namespace LORMEVIA.Gameplay.Evolution
{
    /// <summary>
    /// Описание одного узла в графе мутаций.
    /// </summary>
    public class EvolutionNodeData
    {
        /// <summary>
        /// Локальный идентификатор узла.
        /// </summary>
        public string Id;

        /// <summary>
        /// Отображаемое название узла.
        /// </summary>
        public string DisplayName;

        /// <summary>
        /// Категория улучшения.
        /// </summary>
        public string Category;

        /// <summary>
        /// Стоимость покупки в генетическом материале.
        /// </summary>
        public float GeneticsCost;

        /// <summary>
        /// Идентификаторы узлов-родителей, требуемых для разблокировки.
        /// </summary>
        public string[] RequiredNodeIds;

        /// <summary>
        /// Указывает, можно ли открыть узел без предварительной покупки родительских узлов.
        /// </summary>
        public bool IsStarter;
    }
}
