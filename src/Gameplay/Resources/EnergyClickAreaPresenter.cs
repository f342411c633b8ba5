/*
 * Keeps the click area's level in step with the evolution tree: it subscribes to the tree's
 * Changed event in Awake, applies the current level straight away, and unsubscribes when
 * destroyed.
 */
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;

namespace LORMEVIA.Gameplay.Resources
{
    public class EnergyClickAreaPresenter : MonoBehaviour
    {
        [SerializeField]
        private EnergyClickArea clickArea;

        void Awake()
        {
            G.EvolutionTreeService.Changed += Refresh;
            Refresh();
        }

        private void OnDestroy()
        {
            G.EvolutionTreeService.Changed -= Refresh;
        }

        private void Refresh()
        {
            clickArea.SetLevel(G.EvolutionTreeService.TotalClickAreaLevel);
        }
    }
}
