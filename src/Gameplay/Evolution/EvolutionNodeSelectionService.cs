using System;
using LORMEVIA.Core;
using UnityEngine;

namespace LORMEVIA.Gameplay.Evolution
{
    /// <summary>
    /// Храним текущий выбранный узел эволюции.
    /// </summary>
    public class EvolutionNodeSelectionService
    {
        /// <summary>
        /// Текущий выбранный узел, либо null, если ничего не выбрано.
        /// </summary>
        public EvolutionNodeSO SelectedNode { get; private set; }

        /// <summary>
        /// Происходит при любом изменении выбранного узла.
        /// </summary>
        public event Action Changed;

        public void Select(EvolutionNodeSO node)
        {
            // Reselecting the same node raises no event, so the panel does not replay its
            // shortfall flash.
            if (SelectedNode == node) return;
            SelectedNode = node;
            Changed?.Invoke();
        }
    }
}
