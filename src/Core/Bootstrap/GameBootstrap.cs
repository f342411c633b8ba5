/*
 * Builds the service container at startup: it creates a ServiceContainer, registers the core
 * services, then hands the filled container to G. Services that others take in their constructors
 * (settings, resources, evolution tree, events) are kept in locals and passed on, so each must be
 * created before the services that depend on it.
 */
using LORMEVIA.Core.DI;
using LORMEVIA.Core.SceneManagement;
using LORMEVIA.Core.Settings;
using LORMEVIA.Gameplay.Achievements;
using LORMEVIA.Gameplay.Evolution;
using LORMEVIA.Gameplay.Events;
using LORMEVIA.Gameplay.Resources;
using UnityEngine.Audio;

namespace LORMEVIA.Core.Bootstrap
{
    public class GameBootstrap
    {
        public void Initialize(AudioMixer audioMixer)
        {
            var container = new ServiceContainer();
            RegisterCoreServices(container, audioMixer);
            G.SetContainer(container);
        }
        
        private void RegisterCoreServices(ServiceContainer container, AudioMixer audioMixer)
        {
            container.Register(new SceneLoader());
            
            var settingsService = new SettingsService(audioMixer);
            container.Register(settingsService);
            
            container.Register(new LocalizationService(settingsService));
            
            var resourceService = new ResourceService();
            container.Register(resourceService);
            
            var evolutionTreeService = new EvolutionTreeService(resourceService);
            container.Register(evolutionTreeService);
            
            container.Register(new EvolutionNodeSelectionService());
            
            var eventService = new GameEventService();
            container.Register(eventService);

            // AchievementService needs both the evolution tree and event services, so it is
            // registered last.
            container.Register(new AchievementService(evolutionTreeService, eventService));
        }
    }
}
