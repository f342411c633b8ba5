using System;
using System.IO;
using System.Linq;
using LORMEVIA.Core;
using LORMEVIA.Core.Bootstrap;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts the stand-in engine afresh, with PlayerPrefs in a file of its own.</summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly string _prefsPath = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");

        protected EngineTest()
        {
            EngineLoop.PlayerPrefsPath = _prefsPath;
            EngineLoop.Reset();
            UnityEngine.Random.InitState(7);
        }

        /// <summary>The game's own start of its services.</summary>
        protected static void Boot() => new GameBootstrap().Initialize(new AudioMixer());

        /// <summary>A shipped evolution node of the booted tree, by its asset name.</summary>
        protected static EvolutionNodeSO Node(string name) => G.EvolutionTreeService.AllNodes.Single(n => n.name == name);

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            File.Delete(_prefsPath);
        }
    }
}
