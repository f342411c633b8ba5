/*
 * Gives static access to the services held in one shared container, resolving from it on every
 * property read instead of caching. SetContainer must run before any property is read, because
 * _container starts null and every property dereferences it.
 */
using LORMEVIA.Core.DI;
using LORMEVIA.Core.SceneManagement;
using LORMEVIA.Core.Settings;
using LORMEVIA.Gameplay.Achievements;
using LORMEVIA.Gameplay.Evolution;
using LORMEVIA.Gameplay.Events;
using LORMEVIA.Gameplay.Resources;

namespace LORMEVIA.Core
{
    public static class G
    {
        private static ServiceContainer _container;

        /// <summary>
        /// Replaces the container outright, so later property reads resolve from the new one.
        /// </summary>
        public static void SetContainer(ServiceContainer container)
            => _container = container;

        public static SceneLoader SceneLoader => _container.Resolve<SceneLoader>();
        public static SettingsService SettingsService => _container.Resolve<SettingsService>();
        public static LocalizationService LocalizationService => _container.Resolve<LocalizationService>();

        public static ResourceService ResourceService => _container.Resolve<ResourceService>();
        public static EvolutionTreeService EvolutionTreeService => _container.Resolve<EvolutionTreeService>();
        public static EvolutionNodeSelectionService EvolutionNodeSelection => _container.Resolve<EvolutionNodeSelectionService>();
        public static GameEventService GameEventService => _container.Resolve<GameEventService>();
        public static AchievementService AchievementService => _container.Resolve<AchievementService>();
    }
}
