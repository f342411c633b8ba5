using LORMEVIA.Core;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;

namespace LORMEVIA.Gameplay.Resources
{
    /// <summary>
    /// Keeps the click area's level in step with the evolution tree whenever the tree changes.
    /// </summary>
    public class EnergyClickAreaPresenter : MonoBehaviour
    {
        [SerializeField]
        private EnergyClickArea clickArea;

        void Awake()
        {
            var evolutionTreeService = G.EvolutionTreeService;
            evolutionTreeService.Changed += Refresh;
            // Called once here so the level is right before the first Changed event.
            Refresh();
        }

        private void OnDestroy()
        {
            var evolutionTreeService = G.EvolutionTreeService;
            // Unsubscribes because the service can outlive this object, and a destroyed listener
            // would still be invoked.
            evolutionTreeService.Changed -= Refresh;
        }

        private void Refresh()
        {
            var evolutionTreeService = G.EvolutionTreeService;
            clickArea.SetLevel(evolutionTreeService.TotalClickAreaLevel);
        }
    }
}
