/*
 * Tests the evolution tree's rules against booted game state. The rules covered are node states
 * derived from required nodes, purchases gated by state and resources, per-branch impulses that
 * discount adaptation, clamped bonus totals, reset and visibility. Enrich tops up resources
 * wherever purchases must succeed. The last tests build small node sets with Make and check that
 * EvolutionTreeLayout.Generate rejects malformed trees by exception message and centres a valid
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TreeRuleTests : EngineTest
    {
        public TreeRuleTests()
        {
            // xUnit constructs the class anew for each test, so Boot runs before every test.
            Boot();
        }

        private static EvolutionTreeService Tree => G.EvolutionTreeService;

        /// <summary>
        /// Adds resources through a tick and a direct adaptation grant, so that later purchases are
        /// not held back by cost.
        /// </summary>
        private static void Enrich()
        {
            G.ResourceService.Tick(1f, 1f, 10_000f, 10_000f);
            G.ResourceService.AddAdaptation(1_000f);
        }

        [Fact]
        public void States_FollowTheRequiredNodes_AndTheFinalNeedsEveryOtherNode()
        {
            // Right after Boot the starter is already bought, Cilia is available and Flagellum is
            // still locked.
            Assert.Equal(EvolutionNodeState.Purchased, Tree.GetState(Node("Protocell")));
            Assert.Equal(EvolutionNodeState.Available, Tree.GetState(Node("Cilia")));
            Assert.Equal(EvolutionNodeState.Locked, Tree.GetState(Node("Flagellum")));
            Enrich();

            // Purchase must return true for each node, so the list puts every node after the ones
            // it requires.
            foreach (EvolutionNodeSO node in new[] { "Cilia", "Membrane", "Chloroplast", "Nucleus", "Flagellum", "Shell" }.Select(Node))
                Assert.True(Tree.Purchase(node));
            // The final node stays locked while only Jaws is missing, and becomes available as
            // soon as Jaws is bought.
            Assert.Equal(EvolutionNodeState.Locked, Tree.GetState(Node("Multicellularity")));

            Assert.True(Tree.Purchase(Node("Jaws")));
            Assert.Equal(EvolutionNodeState.Available, Tree.GetState(Node("Multicellularity")));
        }

        [Theory]
        [InlineData("Nucleus")]
        [InlineData("Chloroplast")]
        public void Purchase_IsRefusedWhenLockedOrUnaffordable_AndSpendsNothing(string name)
        {
            // Without Enrich the purchase must fail; energy and genetics still reading 100 and 50
            // shows that a refused purchase deducts nothing.
            Assert.False(Tree.Purchase(Node(name)));

            Assert.False(Tree.IsPurchased(Node(name)));
            Assert.Equal((100f, 50f), (G.ResourceService.Energy, G.ResourceService.Genetics));
        }

        [Fact]
        public void Impulses_NeverStack_AndIgnoreNoneAndNonPositiveAmounts()
        {
            // A lower second impulse on a branch is dropped (5 then 3 stays 5), while a higher one
            // replaces it (8). A zero amount and the None branch leave their values at 0.
            Tree.AddImpulse(EvolutionBranch.Movement, 5);
            Tree.AddImpulse(EvolutionBranch.Movement, 3);
            Assert.Equal(5, Tree.GetImpulse(EvolutionBranch.Movement));

            Tree.AddImpulse(EvolutionBranch.Movement, 8);
            Tree.AddImpulse(EvolutionBranch.Defensive, 0);
            Tree.AddImpulse(EvolutionBranch.None, 4);

            Assert.Equal((8, 0, 0), (Tree.GetImpulse(EvolutionBranch.Movement), Tree.GetImpulse(EvolutionBranch.Defensive), Tree.GetImpulse(EvolutionBranch.None)));
        }

        [Fact]
        public void Discount_IsCappedAtHalfTheCost_AndUsingItConsumesTheImpulse()
        {
            Enrich();
            Tree.Purchase(Node("Cilia"));
            // With a Movement impulse of 8 the expected discount for Flagellum is only 3. The
            // purchase lowers adaptation by 3 overall and empties the Movement impulse.
            Tree.AddImpulse(EvolutionBranch.Movement, 8);
            float adaptation = G.ResourceService.Adaptation;

            Assert.Equal(3, Tree.GetAdaptationDiscount(Node("Flagellum")));
            Assert.True(Tree.Purchase(Node("Flagellum")));

            Assert.Equal(adaptation - 3f, G.ResourceService.Adaptation);
            Assert.Equal(0, Tree.GetImpulse(EvolutionBranch.Movement));
        }

        [Fact]
        public void ResetProgress_KeepsTheStarterBought_AndClearsImpulses()
        {
            Tree.Purchase(Node("Cilia"));
            Tree.AddImpulse(EvolutionBranch.Defensive, 5);

            // After a purchase and an impulse, a reset leaves only Protocell bought and the
            // Defensive impulse at 0.
            Tree.ResetProgress();

            Assert.Equal(new[] { Node("Protocell") }, Tree.AllNodes.Where(Tree.IsPurchased));
            Assert.Equal(0, Tree.GetImpulse(EvolutionBranch.Defensive));
        }

        [Fact]
        public void Totals_ClampSeekToOne_AndClickAreaToThree()
        {
            var nodes = new[] { Node("Cilia"), Node("Membrane") };
            try
            {
                foreach (EvolutionNodeSO node in nodes)
                {
                    // Each of the two nodes gives a 0.9 seek bonus and click level 2, so the raw
                    // sums 1.8 and 4 are expected to clamp to 1 and 3.
                    node.OrganismSeekBonus = 0.9f;
                    node.ClickAreaLevel = 2;
                }
                Enrich();
                Tree.Purchase(nodes[0]);
                Tree.Purchase(nodes[1]);

                Assert.Equal((1f, 3), (Tree.TotalOrganismSeekBonus, Tree.TotalClickAreaLevel));
            }
            finally
            {
                (nodes[0].OrganismSeekBonus, nodes[0].ClickAreaLevel) = (0.5f, 0);
                (nodes[1].OrganismSeekBonus, nodes[1].ClickAreaLevel) = (0f, 1);
            }
        }

        [Fact]
        public void Visibility_RevealsTwoLevelsAhead_AndTheFinalOnlyWhenAllOthersAreBought()
        {
            // Before any purchase Flagellum is already visible though locked, while Jaws and the
            // final node are hidden.
            HashSet<EvolutionNodeSO> visible = EvolutionTreeVisibility.GetVisibleNodes(Tree.AllNodes, Tree);
            Assert.Contains(Node("Flagellum"), visible);
            Assert.DoesNotContain(Node("Jaws"), visible);
            Assert.DoesNotContain(Node("Multicellularity"), visible);

            Enrich();
            foreach (EvolutionNodeSO node in new[] { "Cilia", "Membrane", "Chloroplast", "Nucleus", "Flagellum", "Shell", "Jaws" }.Select(Node))
                Tree.Purchase(node);

            // Once all seven other nodes are bought, the final node becomes visible.
            Assert.Contains(Node("Multicellularity"), EvolutionTreeVisibility.GetVisibleNodes(Tree.AllNodes, Tree));
        }

        /// <summary>
        /// Builds a bare node in memory for the layout tests; with no required nodes passed, the
        /// params array is empty rather than null.
        /// </summary>
        private static EvolutionNodeSO Make(string name, bool starter = false, bool final = false, params EvolutionNodeSO[] required)
        {
            var node = ScriptableObject.CreateInstance<EvolutionNodeSO>();
            node.name = name;
            node.IsStarter = starter;
            node.IsFinal = final;
            node.RequiredNodes = required;
            return node;
        }

        /// <summary>
        /// Each case pairs a malformed node set with text its exception message must contain. The
        /// sets are no nodes, two starters, no final, a two-node cycle, and one node that is both
        /// starter and final.
        /// </summary>
        public static IEnumerable<object[]> BrokenTrees()
        {
            yield return new object[] { new EvolutionNodeSO[0], "no nodes" };
            yield return new object[] { new[] { Make("a", starter: true), Make("b", starter: true), Make("c", final: true) }, "one starter" };
            yield return new object[] { new[] { Make("a", starter: true), Make("b") }, "one final" };
            EvolutionNodeSO x = Make("x"), y = Make("y", required: x);
            // y was built requiring x, so pointing x back at y closes the cycle.
            x.RequiredNodes = new[] { y };
            yield return new object[] { new[] { Make("a", starter: true), x, y, Make("c", final: true) }, "cycle" };
            yield return new object[] { new[] { Make("a", starter: true, final: true) }, "cannot be the same" };
        }

        [Theory]
        [MemberData(nameof(BrokenTrees))]
        public void Layout_RejectsBrokenTrees(EvolutionNodeSO[] nodes, string message)
        {
            // ThrowsAny accepts any exception type, so only the message text decides the test.
            Exception error = Assert.ThrowsAny<Exception>(() => EvolutionTreeLayout.Generate(nodes));

            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void Layout_CentresTheContent()
        {
            EvolutionNodeSO starter = Make("a", starter: true), final = Make("z", final: true, required: starter);

            // Starter and final are expected symmetric about the origin, 250 apart vertically with
            // the starter on top, and the content size is expected to be 400 by 650.
            var layout = EvolutionTreeLayout.Generate(new[] { starter, final }, 230f, 250f, 150f);

            Assert.Equal(new Vector2(0f, 125f), layout.Positions[starter]);
            Assert.Equal(new Vector2(0f, -125f), layout.Positions[final]);
            Assert.Equal(new Vector2(400f, 650f), layout.ContentSize);
        }
    }
}
