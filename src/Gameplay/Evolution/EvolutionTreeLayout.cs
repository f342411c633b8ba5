/*
 * Computes centered 2D positions for every node of an evolution tree and the content size needed
 * to show them. Generate requires exactly one starter and one final node and builds prerequisite
 * and dependent maps from RequiredNodes. It then orders nodes with a queue-based topological sort
 * that rejects cycles. Depth along that order picks the row and LayoutBranch picks a fixed column;
 * the starter sits at the top and the final node sits below the last row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LORMEVIA.Gameplay.Evolution
{
public static class EvolutionTreeLayout
{
    /// <summary>
    /// Column order from left to right: index i maps to x = (i - 2.5) * horizontalSpacing, so with
    /// the default 230 Predator is at -575 and Reproduction at 575. Branches not listed here, apart
    /// from Common at 0, fall back to x = 0.
    /// </summary>
    private static readonly EvolutionLayoutBranch[] BranchOrder =
    {
        EvolutionLayoutBranch.Predator,
        EvolutionLayoutBranch.NonPredator,
        EvolutionLayoutBranch.Structure,
        EvolutionLayoutBranch.Protection,
        EvolutionLayoutBranch.Movement,
        EvolutionLayoutBranch.Reproduction
    };

    public struct Result
    {
        public Dictionary<EvolutionNodeSO, Vector2> Positions;
        public Vector2 ContentSize;
    }

    public static Result Generate(
        IReadOnlyList<EvolutionNodeSO> nodes,
        float horizontalSpacing = 230f,
        float verticalSpacing = 250f,
        float margin = 150f)
    {
        if (nodes == null || nodes.Count == 0)
            throw new ArgumentException("Evolution tree contains no nodes.");

        var positions = new Dictionary<EvolutionNodeSO, Vector2>();
        var nodeSet = new HashSet<EvolutionNodeSO>(nodes);

        var starters = nodes.Where(n => n.IsStarter).ToList();
        var finals = nodes.Where(n => n.IsFinal).ToList();

        if (starters.Count != 1)
            throw new InvalidOperationException(
                $"Expected exactly one starter node. Found: {starters.Count}");

        if (finals.Count != 1)
            throw new InvalidOperationException(
                $"Expected exactly one final node. Found: {finals.Count}");

        var starter = starters[0];
        var final = finals[0];

        var prerequisites = nodes.ToDictionary(n => n, _ => new List<EvolutionNodeSO>());
        var dependents = nodes.ToDictionary(n => n, _ => new List<EvolutionNodeSO>());
        var indegree = nodes.ToDictionary(n => n, _ => 0);

        foreach (var node in nodes)
        {
            if (node.RequiredNodes == null)
                continue;

            // Required entries that are null, repeated or outside the input list add no edge, so
            // they cannot keep a node's indegree above zero.
            foreach (var required in node.RequiredNodes.Distinct())
            {
                if (required == null) continue;

                if (!nodeSet.Contains(required))
                    continue;

                prerequisites[node].Add(required);
                dependents[required].Add(node);
                indegree[node]++;
            }
        }

        // Nodes with no counted prerequisites seed the queue, sorted ordinally by name so the
        // result repeats. Each dequeued node lowers its dependents' indegree and enqueues a
        // dependent when that indegree reaches zero.
        var queue = new Queue<EvolutionNodeSO>(
            nodes
                .Where(n => indegree[n] == 0)
                .OrderBy(n => n.name, StringComparer.Ordinal));

        var ordered = new List<EvolutionNodeSO>();

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            ordered.Add(current);

            foreach (var child in dependents[current])
            {
                indegree[child]--;

                if (indegree[child] == 0)
                    queue.Enqueue(child);
            }
        }

        // Nodes on a cycle never reach indegree zero, so they never enter the ordered list.
        if (ordered.Count != nodes.Count)
            throw new InvalidOperationException(
                "Evolution tree contains a dependency cycle.");

        var depths = new Dictionary<EvolutionNodeSO, int>();

        // Topological order sets every prerequisite's depth before a dependent reads it. A node
        // requiring only the starter gets 0 + 1 = 1, and a node with no prerequisites also gets 1.
        foreach (var node in ordered)
        {
            if (node == starter)
            {
                depths[node] = 0;
                continue;
            }

            depths[node] = prerequisites[node].Count == 0
                ? 1
                : prerequisites[node].Max(p => depths[p]) + 1;
        }

        if (final == starter)
            throw new InvalidOperationException(
                "Starter and final nodes cannot be the same.");

        var branchX = new Dictionary<EvolutionLayoutBranch, float>();
        
        for (int i = 0; i < BranchOrder.Length; i++)
        {
            branchX[BranchOrder[i]] =
                (i - (BranchOrder.Length - 1) * 0.5f) * horizontalSpacing;
        }
        
        branchX[EvolutionLayoutBranch.Common] = 0f;

        positions[starter] = Vector2.zero;

        int maxRegularDepth = nodes
            .Where(n => !n.IsStarter && !n.IsFinal)
            .Select(n => depths[n])
            .DefaultIfEmpty(0)
            .Max();

        float yCursor = 0f;

        for (int depth = 1; depth <= maxRegularDepth; depth++)
        {
            var rowNodes = nodes
                .Where(n => !n.IsStarter && !n.IsFinal && depths[n] == depth)
                .ToList();

            if (rowNodes.Count == 0)
                continue;

            var branchGroups = rowNodes
                .GroupBy(n => n.LayoutBranch)
                .ToList();

            // Each row is as tall as its largest branch group, and smaller groups are centered in
            // that block. With capacity 3 and default spacing, a one-node group gets rowOffset 1
            // and y = -(yCursor + 375).
            int rowCapacity = branchGroups.Max(g => g.Count());
            float rowBlockHeight = rowCapacity * verticalSpacing;

            foreach (var group in branchGroups)
            {
                var branchNodes = group
                    .OrderBy(n => n.name, StringComparer.Ordinal)
                    .ToList();

                float x = branchX.TryGetValue(group.Key, out var value)
                    ? value
                    : 0f;

                float rowOffset = (rowCapacity - branchNodes.Count) * 0.5f;

                for (int i = 0; i < branchNodes.Count; i++)
                {
                    float y = -(yCursor +
                                (rowOffset + i + 0.5f) * verticalSpacing);

                    positions[branchNodes[i]] = new Vector2(x, y);
                }
            }

            yCursor += rowBlockHeight;
        }

        // With two one-node rows at -125 and -375, the final node lands one spacing lower at y =
        // -750, x = 0.
        yCursor += verticalSpacing;
        positions[final] = new Vector2(0f, -yCursor);

        float minX = positions.Values.Min(p => p.x);
        float maxX = positions.Values.Max(p => p.x);
        float minY = positions.Values.Min(p => p.y);
        float maxY = positions.Values.Max(p => p.y);

        // Shifting by the bounding-box center makes the extremes symmetric around the origin. The
        // size below uses extents measured before this shift.
        var center = new Vector2(
            (minX + maxX) * 0.5f,
            (minY + maxY) * 0.5f);

        foreach (var node in nodes)
            positions[node] -= center;

        var contentSize = new Vector2(
            (maxX - minX) + margin * 2f + 100f,
            (maxY - minY) + margin * 2f + 100f);

        return new Result
        {
            Positions = positions,
            ContentSize = contentSize
        };
    }
}
}
