/*
 * Holds evolution tree progress: the node assets loaded from the EvolutionNodes resources folder,
 * the set of purchased nodes and one impulse value per branch. GetState decides availability from
 * prerequisites, and Purchase spends resources after subtracting an impulse-based adaptation
 * discount. After each purchase it recomputes the summed bonus totals before raising its events.
 * Starter nodes count as purchased from construction and again after every reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORMEVIA.AudioSystem;
using LORMEVIA.Gameplay.Resources;
using UnityEngine;

namespace LORMEVIA.Gameplay.Evolution
{
    public class EvolutionTreeService
    {
        private readonly ResourceService _resourceService;
        private readonly EvolutionNodeSO[] _nodes;

        /// <summary>
        /// The discount is at most half the adaptation cost, rounded down.
        /// </summary>
        private const float MaxImpulseDiscountShare = 0.5f;

        public event Action Changed;
        public event Action<EvolutionNodeSO> NodePurchased;

        public float TotalEnergyRateBonus { get; private set; }
        public float TotalGeneticsRateBonus { get; private set; }
        public float TotalAdaptationRateBonus { get; private set; }
        public int TotalClickAreaLevel { get; private set; }
        public float TotalOrganismSeekBonus { get; private set; }
        private readonly HashSet<EvolutionNodeSO> _purchasedNodes = new();

        /// <summary>
        /// Holds only the largest impulse offered per branch; it is removed when a purchase in that
        /// branch uses a discount.
        /// </summary>
        private readonly Dictionary<EvolutionBranch, int> _impulses = new();

        public EvolutionTreeService(ResourceService resourceService)
        {
            _resourceService = resourceService;
            _nodes = UnityEngine.Resources.LoadAll<EvolutionNodeSO>("EvolutionNodes");

            InitializeStarters();
            RecomputeTotals();
        }

        public IReadOnlyList<EvolutionNodeSO> AllNodes => _nodes;

        public bool IsPurchased(EvolutionNodeSO node) =>
            _purchasedNodes.Contains(node);

        public EvolutionNodeState GetState(EvolutionNodeSO node)
        {
            if (node == null)
                return EvolutionNodeState.Locked;

            if (_purchasedNodes.Contains(node))
                return EvolutionNodeState.Purchased;

            // The final node becomes available only when every other loaded node has been
            // purchased, ignoring its own RequiredNodes.
            if (node.IsFinal)
            {
                bool allOthersPurchased = _nodes.Where(other => other != node)
                    .All(other => _purchasedNodes.Contains(other));

                return allOthersPurchased
                    ? EvolutionNodeState.Available
                    : EvolutionNodeState.Locked;
            }

            bool prerequisitesMet = node.RequiredNodes == null ||
                                     node.RequiredNodes.Length == 0 ||
                                     node.RequiredNodes.All(required =>
                                         _purchasedNodes.Contains(required));

            return prerequisitesMet
                ? EvolutionNodeState.Available
                : EvolutionNodeState.Locked;
        }
        public IEnumerable<EvolutionNodeSO> GetUnlockedBy(EvolutionNodeSO node)
        {
            return _nodes.Where(n =>
                n.RequiredNodes != null &&
                n.RequiredNodes.Contains(node));
        }
        public bool Purchase(EvolutionNodeSO node)
        {
            if (GetState(node) != EvolutionNodeState.Available)
                return false;

            // The discount is read before spending, while the node is still Available. With
            // AdaptationCost 30 and impulse 20, the cap is floor(15) = 15, so 15 adaptation is
            // spent.
            int adaptationDiscount = GetAdaptationDiscount(node);
            float adaptationCost = node.AdaptationCost - adaptationDiscount;

            if (!_resourceService.TrySpend(
                    node.EnergyCost,
                    node.GeneticsCost,
                    adaptationCost))
            {
                return false;
            }

            // The whole impulse is removed even if only part was used; in the example above, the
            // remaining 5 is lost.
            if (adaptationDiscount > 0)
                _impulses.Remove(node.Branch);

            _purchasedNodes.Add(node);

            // Totals are updated before the events fire, so listeners read the new bonuses.
            RecomputeTotals();

            GameAudioService.Instance?.PlayNodePurchased(node.IsFinal);
            NodePurchased?.Invoke(node);
            Changed?.Invoke();
            return true;
        }

        public int GetImpulse(EvolutionBranch branch) =>
            _impulses.TryGetValue(branch, out int value) ? value : 0;

        public void AddImpulse(EvolutionBranch branch, int amount)
        {
            if (branch == EvolutionBranch.None || amount <= 0)
                return;

            int current = GetImpulse(branch);

            // Impulses do not stack: with a current value of 5, adding 3 changes nothing and
            // raises no Changed event.
            if (current >= amount)
                return;

            _impulses[branch] = amount;
            Changed?.Invoke();
        }

        public int GetAdaptationDiscount(EvolutionNodeSO node)
        {
            if (node.Branch == EvolutionBranch.None ||
                node.AdaptationCost <= 0)
            {
                return 0;
            }

            if (GetState(node) != EvolutionNodeState.Available)
                return 0;

            int impulse = GetImpulse(node.Branch);

            if (impulse <= 0)
                return 0;

            int maxDiscount = Mathf.FloorToInt(
                node.AdaptationCost * MaxImpulseDiscountShare);

            return Mathf.Min(impulse, maxDiscount);
        }

        public float GetEffectiveAdaptationCost(EvolutionNodeSO node) =>
            node.AdaptationCost - GetAdaptationDiscount(node);

        /// <summary>
        /// Raises Changed but not NodePurchased for the starters that are re-added.
        /// </summary>
        public void ResetProgress()
        {
            _impulses.Clear();
            _purchasedNodes.Clear();

            InitializeStarters();

            RecomputeTotals();
            Changed?.Invoke();
        }


        private void InitializeStarters()
        {
            _purchasedNodes.Clear();

            foreach (var node in _nodes)
            {
                if (node.IsStarter)
                    _purchasedNodes.Add(node);
            }
        }

        /// <summary>
        /// Sums the bonuses of purchased nodes. Seek is clamped to 0..1 and click area to 0..3, so
        /// levels 1 + 1 + 2 give 3.
        /// </summary>
        private void RecomputeTotals()
        {
            float energy = 0f;
            float genetics = 0f;
            float adaptation = 0f;
            float seek = 0f;
            int clickArea = 0;

            foreach (var node in _nodes)
            {
                if (!_purchasedNodes.Contains(node))
                    continue;

                energy += node.EnergyRateBonus;
                genetics += node.GeneticsRateBonus;
                seek += node.OrganismSeekBonus;
                clickArea += node.ClickAreaLevel;
            }

            TotalEnergyRateBonus = energy;
            TotalGeneticsRateBonus = genetics;
            TotalAdaptationRateBonus = adaptation;
            
            TotalOrganismSeekBonus = Mathf.Clamp01(seek);
            TotalClickAreaLevel = Mathf.Clamp(clickArea, 0, 3);
        }
    }
}
