using System.Reflection;
using LORMEVIA.Core;
using LORMEVIA.Core.Bootstrap;
using UnityEngine.Audio;
using Xunit;

namespace Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void Initialize_MakesEveryServiceOfGResolve()
        {
            new GameBootstrap().Initialize(new AudioMixer("SFX", "Music"));

            foreach (PropertyInfo service in typeof(G).GetProperties(BindingFlags.Public | BindingFlags.Static))
                Assert.NotNull(service.GetValue(null));
        }
    }
}
