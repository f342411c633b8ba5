/*
 * Unit checks of the resource rules and the service container on fresh instances, without a boot.
 * They cover compact number formatting with K and M, spending and adding that refuse bad input
 * without raising Changed, and the timed tick. A fresh ResourceService starts at 100 energy, 50
 * genetics and 0 adaptation, and the expected values rely on that.
 */
using System;
using LORMEVIA.Core.DI;
using LORMEVIA.Gameplay.Resources;
using Xunit;

namespace Tests
{
    public class ResourceRuleTests : EngineTest
    {
        [Theory]
        [InlineData(999f, "999")]
        [InlineData(1000f, "1K")]
        [InlineData(1540f, "1.5K")]
        [InlineData(-1540f, "-1.5K")]
        [InlineData(2_000_000f, "2M")]
        [InlineData(1_260_000f, "1.3M")]
        public void Compact_UsesKAndMWithOneOptionalDecimalAndADot(float value, string expected)
        {
            // 1540 becomes 1.5K and 1,260,000 becomes 1.3M. There is one decimal, dropped when it
            // is zero, as 1000 giving 1K shows. Negatives keep their minus sign.
            Assert.Equal(expected, NumberFormat.Compact(value));
        }

        [Theory]
        [InlineData(0f, "+0/с")]
        [InlineData(1540f, "+1.5K/с")]
        [InlineData(-3f, "-3/с")]
        public void CompactRate_ShowsTheSign(float value, string expected)
        {
            // Zero and positive values get a leading +, and the /с suffix follows the compact
            // number.
            Assert.Equal(expected, NumberFormat.CompactRate(value));
        }

        [Theory]
        [InlineData(101f, 0f, 0f)]
        [InlineData(0f, 51f, 0f)]
        [InlineData(0f, 0f, 1f)]
        public void TrySpend_ChecksAllThree_AndSpendsNothingOnFailure(float energy, float genetics, float adaptation)
        {
            var resources = new ResourceService();
            int changes = 0;
            resources.Changed += () => changes++;

            // Each case is over by a little on exactly one of the three balances. Nothing is spent
            // and Changed is not raised. Spending exactly the balances then succeeds with a single
            // Changed.
            Assert.False(resources.TrySpend(energy, genetics, adaptation));

            Assert.Equal((100f, 50f, 0f, 0), (resources.Energy, resources.Genetics, resources.Adaptation, changes));
            Assert.True(resources.TrySpend(100f, 50f, 0f));
            Assert.Equal((0f, 0f, 1), (resources.Energy, resources.Genetics, changes));
        }

        [Theory]
        [InlineData(0f)]
        [InlineData(-5f)]
        public void AddEnergyAndAdaptation_IgnoreNonPositiveAmounts_WithoutAChange(float amount)
        {
            var resources = new ResourceService();
            int changes = 0;
            resources.Changed += () => changes++;

            resources.AddEnergy(amount);
            resources.AddAdaptation(amount);

            // Zero and negative amounts leave both balances unchanged and raise no Changed.
            Assert.Equal((100f, 0f, 0), (resources.Energy, resources.Adaptation, changes));
        }

        [Fact]
        public void TrySpendGenetics_AcceptsNothingToSpend_RefusesTooMuch_AndSpends()
        {
            var resources = new ResourceService();

            // A negative amount succeeds and leaves genetics at 50. An amount above the balance
            // fails.
            Assert.True(resources.TrySpendGenetics(-1f));
            Assert.False(resources.TrySpendGenetics(51f));
            Assert.Equal(50f, resources.Genetics);
            Assert.True(resources.TrySpendGenetics(20f));
            Assert.Equal(30f, resources.Genetics);
        }

        [Fact]
        public void Tick_IgnoresNonPositiveTime_FloorsAtZero_AndItsEnergyRateIsTheBonusAlone()
        {
            var resources = new ResourceService();
            int changes = 0;
            resources.Changed += () => changes++;

            // A zero time step is ignored entirely.
            resources.Tick(0f, 1f, 5f, 5f);
            Assert.Equal((100f, 0), (resources.Energy, changes));

            // Two seconds at 5 energy and -100 genetics per second give 100 + 10 = 110 energy and
            // 50 - 200 floored to 0 genetics. The reported energy rate is the bonus 5, unaffected
            // by the 3 passed second. This one tick raises Changed once.
            resources.Tick(2f, 3f, 5f, -100f);
            Assert.Equal((5f, 110f, 0f), (resources.EnergyRatePerSecond, resources.Energy, resources.Genetics));
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ServiceContainer_ThrowsForAnUnregisteredType_AndANewRegistrationReplacesTheOld()
        {
            var container = new ServiceContainer();
            // Resolving an unregistered type throws Exception. Registering the same type twice
            // keeps the later instance.
            Assert.Throws<Exception>(() => container.Resolve<ResourceService>());

            var second = new ResourceService();
            container.Register(new ResourceService());
            container.Register(second);

            Assert.Same(second, container.Resolve<ResourceService>());
        }
    }
}
