/*
 * Draws the evolution tree UI from EvolutionTreeService. Each Rebuild destroys every node view,
 * creates one view per visible node at positions from EvolutionTreeLayout, and passes the
 * prerequisite links between visible nodes to EvolutionConnections as segments. A selection change
 * only toggles highlights on the existing views. A purchase marks the node so it plays its
 * level-up animation on the next rebuild.
 */
using LORMEVIA.Core;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LORMEVIA.Gameplay.Evolution
{
    public class EvolutionTreeView: MonoBehaviour
    {
        [Header("Tree")]
        [SerializeField] private RectTransform content;
        [SerializeField] private RectTransform _nodesRoot;
        [SerializeField] private EvolutionConnections _connections;

        [Header("Layout")]
        [SerializeField] private float _horizontalSpacing = 230f;
        [SerializeField] private float _verticalSpacing = 250f;
        [SerializeField] private float _margin = 150f;

        [Header("Node Prefab")]
        [SerializeField] private EvolutionNodeButtonView _nodePrefab;

        /// <summary>
        /// Maps each visible node to its current view; it is emptied and refilled on every Rebuild.
        /// </summary>
        private readonly Dictionary<EvolutionNodeSO, EvolutionNodeButtonView> _views = new();
        private readonly List<(Vector2 from, Vector2 to)> _segments = new();

        /// <summary>
        /// Set by NodePurchased and consumed by the next Rebuild that creates a view for this node,
        /// since that rebuild destroys the node's earlier view.
        /// </summary>
        private EvolutionNodeSO _nodeWaitingForPurchaseAnimation;

        private void OnEnable()
        {
            G.EvolutionTreeService.NodePurchased += OnNodePurchased;
            G.EvolutionTreeService.Changed += Rebuild;
            G.EvolutionNodeSelection.Changed += UpdateSelection;

            // Initial build so the tree appears without waiting for a Changed event.
            Rebuild();
        }

        private void OnDisable()
        {
            G.EvolutionTreeService.NodePurchased -= OnNodePurchased;
            G.EvolutionTreeService.Changed -= Rebuild;
            G.EvolutionNodeSelection.Changed -= UpdateSelection;
        }

        private void Rebuild()
        {
            var treeService = G.EvolutionTreeService;
            var allNodes = treeService.AllNodes;

            if (allNodes == null || allNodes.Count == 0) {
                return;
            }

            // The layers are stretched to fill their parent on every build, so nodes and lines
            // share one coordinate frame.
            ConfigureLayers();

            var visibleNodes = EvolutionTreeVisibility.GetVisibleNodes(allNodes, treeService);

            // The layout is generated over every node, and the Positions lookups below need an
            // entry for each visible node.
            var layout = EvolutionTreeLayout.Generate(allNodes, _horizontalSpacing, _verticalSpacing, _margin);

            Debug.Log($"[EvolutionTree] Content size: {layout.ContentSize}");
            Debug.Log($"[EvolutionTree] All nodes: {allNodes.Count}");
            Debug.Log($"[EvolutionTree] Visible nodes: {visibleNodes.Count}");

            foreach (var node in visibleNodes) {
                Debug.Log($"[EvolutionTree] {node.name}: {layout.Positions[node]}");
            }

            content.sizeDelta = layout.ContentSize;

            foreach (var view in _views.Values) {
                if (view != null) {
                    Destroy(view.gameObject);
                }
            }

            _views.Clear();
            _segments.Clear();

            var selected = G.EvolutionNodeSelection.SelectedNode;

            foreach (var node in allNodes)
            {
                // Iterating allNodes rather than the hash set keeps the order of view creation,
                // and so the sibling order, the same as the list order.
                if (!visibleNodes.Contains(node))
                    continue;

                var view = Instantiate(_nodePrefab, _nodesRoot, false);

                var rect = (RectTransform)view.transform;

                // Center anchors and pivot make anchoredPosition an offset from the center of the
                // stretched nodes layer.
                rect.anchorMin = new Vector2(0.5f, 0.5f);
                rect.anchorMax = new Vector2(0.5f, 0.5f);
                rect.pivot = new Vector2(0.5f, 0.5f);

                rect.localRotation = Quaternion.identity;

                rect.anchoredPosition = layout.Positions[node];

                var state = treeService.GetState(node);

                view.Bind(node, state, node == selected, OnNodeClicked);
                
                if (node == _nodeWaitingForPurchaseAnimation) {
                    view.PlayLevelUpAnimation();
                    _nodeWaitingForPurchaseAnimation = null;
                }

                _views.Add(node, view);

                Debug.Log($"[EvolutionTree] Created {node.name} | " +
                          $"Anchored: {rect.anchoredPosition} | " +
                          $"Local: {rect.localPosition} | " +
                          $"Parent: {rect.parent.name}");
            }

            foreach (var node in visibleNodes)
            {
                if (node.RequiredNodes == null)
                    continue;

                foreach (var required in node.RequiredNodes)
                {
                    if (required == null)
                        continue;

                    // Links to hidden prerequisites are skipped, so every segment joins two drawn
                    // nodes.
                    if (!visibleNodes.Contains(required))
                        continue;
    
                    // Each segment runs from the prerequisite to the node that requires it.
                    var from = layout.Positions[required];
                    var to = layout.Positions[node];

                    _segments.Add((from, to));
                }
            }

            Debug.Log($"[EvolutionTree] Connections: {_segments.Count}");

            _connections.SetSegments(_segments);
        }

        private void OnNodeClicked(EvolutionNodeSO node) {
            G.EvolutionNodeSelection.Select(node);
        }

        private void OnNodePurchased(EvolutionNodeSO node) {
            _nodeWaitingForPurchaseAnimation = node;
        }

        private void UpdateSelection()
        {
            var selected = G.EvolutionNodeSelection.SelectedNode;

            // Updates the highlight in place rather than rebuilding, so a click does not recreate
            // the views.
            foreach (var pair in _views) {
                pair.Value.SetSelected(
                    pair.Key == selected);
            }
        }

        private void ConfigureLayers() {
            ConfigureLayer(_nodesRoot);
            ConfigureLayer(_connections.GetComponent<RectTransform>());
        }

        private void ConfigureLayer(RectTransform layer) {
            // Anchors from 0 to 1 with zero offsets stretch the layer over its parent's rect, and
            // the layer is given unit scale and no rotation.
            layer.anchorMin = Vector2.zero;
            layer.anchorMax = Vector2.one;
            layer.pivot = new Vector2(0.5f, 0.5f);
            layer.offsetMin = Vector2.zero;
            layer.offsetMax = Vector2.zero;

            layer.localScale = Vector3.one;


            layer.localRotation = Quaternion.identity;
        }
    }
}
