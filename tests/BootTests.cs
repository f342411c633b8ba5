/*
 * Boots the game's services, then checks by reflection that every public static property of G
 * returns a non-null value.
 */
using System.Reflection;
using LORMEVIA.Core;
using Xunit;

namespace Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void Initialize_MakesEveryServiceOfGResolve()
        {
            Boot();

            foreach (PropertyInfo service in typeof(G).GetProperties(BindingFlags.Public | BindingFlags.Static))
                Assert.NotNull(service.GetValue(null));
        }
    }
}
