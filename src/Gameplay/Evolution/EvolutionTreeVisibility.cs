/*
 * Decides which evolution nodes the tree shows: purchased nodes, non-final nodes up to two
 * prerequisite steps past any purchased node, and each final node once every other node is
 * purchased. It builds a parent-to-children map from RequiredNodes and walks it breadth-first from
 * the purchased nodes.
 */
using System.Collections.Generic;
using System.Linq;

namespace LORMEVIA.Gameplay.Evolution
{
    public static class EvolutionTreeVisibility
    {
        private const int RevealDepth = 2;

        public static HashSet<EvolutionNodeSO> GetVisibleNodes(
            IReadOnlyList<EvolutionNodeSO> allNodes,
            EvolutionTreeService treeService)
        {
            var visible = new HashSet<EvolutionNodeSO>();

            // parent -> children
            var children =
                new Dictionary<EvolutionNodeSO, List<EvolutionNodeSO>>();

            // Every node gets an entry, even one without children, so the lookup
            // children[current.Node] below always finds a key.
            foreach (var node in allNodes)
                children[node] = new List<EvolutionNodeSO>();

            foreach (var node in allNodes)
            {
                if (node.RequiredNodes == null)
                    continue;

                foreach (var required in node.RequiredNodes)
                {
                    if (required == null)
                        continue;

                    // Prerequisites outside allNodes are ignored, so links form only within the
                    // given list.
                    if (children.ContainsKey(required))
                        children[required].Add(node);
                }
            }

            // --------------------------
            // Purchased nodes
            // --------------------------

            foreach (var node in allNodes)
            {
                if (treeService.IsPurchased(node))
                    visible.Add(node);
            }

            // --------------------------
            // Reveal 2 levels ahead
            // --------------------------

            var queue =
                new Queue<(EvolutionNodeSO Node, int Depth)>();

            foreach (var node in allNodes)
            {
                if (treeService.IsPurchased(node))
                    queue.Enqueue((node, 0));
            }

            var processed = new HashSet<EvolutionNodeSO>();

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();

                // FIFO order keeps depths non-decreasing, so a node is first visited at its
                // shortest depth and later duplicates are skipped.
                if (!processed.Add(current.Node))
                    continue;

                // Nodes at depth 2 are shown but not expanded. For example, if A is purchased in
                // the chain A, B, C, D, then B (depth 1) and C (depth 2) appear but D does not.
                if (current.Depth >= RevealDepth)
                    continue;

                foreach (var child in children[current.Node])
                {
                    // Final nodes are neither revealed nor walked through here.
                    if (child.IsFinal)
                        continue;

                    visible.Add(child);

                    queue.Enqueue(
                        (child, current.Depth + 1));
                }
            }

            foreach (var finalNode in
                     allNodes.Where(n => n.IsFinal))
            {
                // Every other node must be purchased, including any other final node; a purchased
                // final node is already visible from the first pass.
                bool allOtherPurchased =
                    allNodes
                        .Where(n => n != finalNode)
                        .All(treeService.IsPurchased);

                if (allOtherPurchased)
                {
                    visible.Add(finalNode);
                }
            }

            return visible;
        }
    }
}
