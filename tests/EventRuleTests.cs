/*
 * Drives the game-event cycle and the achievement rules directly on the booted services, without
 * the host's scenes. The event tests push GameEventService through Waiting, Selection and Active
 * with one oversized Tick per step, which shows that a single tick never skips a phase. The
 * achievement tests first fund purchases with one resource tick, then buy nodes or play whole
 * events and check unlock state, PlayerPrefs keys and the Unlocked event. Tests that edit a field
 * of a shared asset restore it in a finally block, because the loaded assets outlive a single
 * test.
 */
using System;
using System.IO;
using System.Linq;
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Achievements;
using LORMEVIA.Gameplay.Events;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EventRuleTests : EngineTest
    {
        public EventRuleTests()
        {
            Boot();
        }

        /// <summary>
        /// Shortcut to the booted event service. The constructor calls Boot before each test, so G
        /// resolves here.
        /// </summary>
        private static GameEventService Events => G.GameEventService;

        [Fact]
        public void Tick_StepsOnePhaseAtATime()
        {
            // A 1,000 second tick far overshoots the 20 second wait, yet it only enters Selection.
            Events.Tick(1_000f);
            Assert.Equal(GameEventPhase.Selection, Events.Phase);

            // The next tick ends selection without a choice and starts Active with the event's
            // full duration, so the overshoot is not carried into the new phase.
            Events.Tick(1_000f);
            Assert.Equal(GameEventPhase.Active, Events.Phase);
            Assert.Equal(Events.CurrentEvent.DurationSeconds, Events.ActiveEventTimeRemaining);

            Events.Tick(1_000f);
            // The third tick ends the event and restarts the wait at 20 seconds.
            Assert.Equal((GameEventPhase.Waiting, 20f), (Events.Phase, Events.TimeUntilNextEvent));
        }

        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, -1)]
        [InlineData(true, 3)]
        public void SelectStrategy_IsIgnoredOutsideSelectionOrWithABadIndex(bool inSelection, int index)
        {
            // Case (false, 0) selects while Waiting, and the other two cases select during
            // Selection with indices -1 and 3. Every case must leave the phase unchanged, with no
            // strategy chosen and no adaptation awarded.
            if (inSelection)
                Events.Tick(1_000f);
            GameEventPhase phase = Events.Phase;

            Events.SelectStrategy(index);

            Assert.Equal(phase, Events.Phase);
            Assert.Null(Events.SelectedStrategy);
            Assert.Equal(0f, G.ResourceService.Adaptation);
        }

        [Fact]
        public void StrategyMultipliers_ApplyOnlyAfterAChoice_AndEndWithTheEvent()
        {
            Events.Tick(1_000f);
            // During Selection, before any choice, the energy rate multiplier stays at the neutral
            // 1.
            Assert.Equal(1f, Events.EnergyRateStrategyMultiplier);

            Events.SelectStrategy(0);
            // Choosing strategy 0 copies that strategy's multiplier straight through. The NotEqual
            // check needs the shipped strategy to use a value other than 1, or the change could
            // not be seen.
            Assert.Equal(Events.CurrentEvent.Strategies[0].EnergyRateStrategyMultiplier, Events.EnergyRateStrategyMultiplier);
            Assert.NotEqual(1f, Events.EnergyRateStrategyMultiplier);

            // Ticking from Active back to Waiting restores both energy multipliers to 1.
            Events.Tick(1_000f);
            Assert.Equal((1f, 1f), (Events.EnergyRateStrategyMultiplier, Events.EnergyPerOrbMultiplier));
        }

        [Fact]
        public void WithNoEventsLoaded_TheWaitRestarts()
        {
            // Renaming the resources folder makes a freshly built service find no events. The
            // finally block renames it back so that later tests still load them.
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "GameEvents");
            Directory.Move(folder, folder + ".off");
            try
            {
                var events = new GameEventService();
                // With no event to pick, a 25 second tick past the 20 second wait leaves the
                // service Waiting with the wait reset to 20, instead of entering Selection.
                events.Tick(25f);

                Assert.Equal((GameEventPhase.Waiting, 20f), (events.Phase, events.TimeUntilNextEvent));
            }
            finally
            {
                Directory.Move(folder + ".off", folder);
            }
        }
    }

    /// <summary>
    /// Achievement rules, driven through node purchases and full events on the booted services.
    /// </summary>
    public class AchievementRuleTests : EngineTest
    {
        public AchievementRuleTests()
        {
            Boot();
            // One second at 10,000 energy and 10,000 genetics per second funds the node purchases
            // made in these tests.
            G.ResourceService.Tick(1f, 1f, 10_000f, 10_000f);
        }

        private static AchievementSO Achievement(string name) => G.AchievementService.AllAchievements.Single(a => a.name == name);

        private static void Buy(string name) => G.EvolutionTreeService.Purchase(Node(name));

        /// <summary>
        /// Plays one whole event. The first tick enters Selection. Then either a strategy is
        /// chosen, which starts Active, or a second tick lets selection lapse into Active with no
        /// choice. The last tick ends the event in both cases.
        /// </summary>
        private static void PlayEvent(int? strategy)
        {
            G.GameEventService.Tick(1_000f);
            if (strategy.HasValue)
                G.GameEventService.SelectStrategy(strategy.Value);
            else
                G.GameEventService.Tick(1_000f);
            G.GameEventService.Tick(1_000f);
        }

        /// <summary>
        /// Each event achievement is tied to a strategy index, or to finishing an event with no
        /// choice (null). It must be locked before one full event and unlocked after it.
        /// </summary>
        [Theory]
        [InlineData("Enduring", 0)]
        [InlineData("Adaptive", 1)]
        [InlineData("Careful", 2)]
        [InlineData("Survivor", null)]
        public void EventConditions_UnlockAfterTheirEvent(string name, int? strategy)
        {
            Assert.False(G.AchievementService.IsUnlocked(Achievement(name)));

            PlayEvent(strategy);

            Assert.True(G.AchievementService.IsUnlocked(Achievement(name)));
        }

        [Fact]
        public void NodeConditions_UnlockOnTheNode_AndOnTheCount()
        {
            // Two purchases unlock neither achievement. Buying Cilia as the third purchase then
            // unlocks both the node achievement and the count achievement in the same step.
            Buy("Membrane");
            Buy("Chloroplast");
            Assert.False(G.AchievementService.IsUnlocked(Achievement("FirstCilia")));
            Assert.False(G.AchievementService.IsUnlocked(Achievement("ThreeNodes")));

            Buy("Cilia");

            Assert.True(G.AchievementService.IsUnlocked(Achievement("FirstCilia")));
            Assert.True(G.AchievementService.IsUnlocked(Achievement("ThreeNodes")));
        }

        [Fact]
        public void TargetBelowOne_CountsAsOne()
        {
            // Survivor's target is set to 0. Because a target below one counts as one, buying a
            // node, which plays no event, must not unlock it.
            AchievementSO survivor = Achievement("Survivor");
            survivor.TargetValue = 0;
            try
            {
                Buy("Cilia");
                Assert.False(G.AchievementService.IsUnlocked(survivor));
            }
            finally
            {
                // Restores the shared asset's target so that later tests see 1 again.
                survivor.TargetValue = 1;
            }
        }

        [Fact]
        public void Unlock_FiresOnce_IsSavedUnderItsKey_AndResetAllForgetsIt()
        {
            AchievementSO first = Achievement("FirstCilia");
            int fired = 0;
            // The handler counts only raises for FirstCilia, so other achievements unlocked by
            // these purchases do not affect the count.
            G.AchievementService.Unlocked += a => fired += a == first ? 1 : 0;

            Buy("Cilia");
            // A second purchase runs the checks again. fired staying at 1 shows that an unlocked
            // achievement is not raised twice.
            Buy("Membrane");

            Assert.Equal(1, fired);
            // The unlock is saved under "achievement." plus the Id. ResetAll both relocks it and
            // deletes that key.
            Assert.Equal(1, PlayerPrefs.GetInt("achievement.firstCilia"));
            G.AchievementService.ResetAll();
            Assert.False(G.AchievementService.IsUnlocked(first));
            Assert.False(PlayerPrefs.HasKey("achievement.firstCilia"));
        }

        [Fact]
        public void EmptyId_FallsBackToTheAssetName()
        {
            AchievementSO first = Achievement("FirstCilia");
            // A whitespace-only Id makes the key fall back to the asset name, which is why the key
            // below has a capital F.
            first.Id = " ";
            try
            {
                Buy("Cilia");
                Assert.Equal(1, PlayerPrefs.GetInt("achievement.FirstCilia"));
                // Booting again rebuilds the services, which must read the unlock back under the
                // name-based key.
                Boot();
                Assert.True(G.AchievementService.IsUnlocked(first));
            }
            finally
            {
                first.Id = "firstCilia";
            }
        }
    }
}
