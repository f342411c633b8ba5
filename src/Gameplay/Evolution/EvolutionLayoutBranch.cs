/*
 * Lists the seven branch values used to lay out the evolution tree.
 */
using UnityEngine;

namespace LORMEVIA.Gameplay.Evolution
{
    public enum EvolutionLayoutBranch
    {
        Common,
        Predator,
        NonPredator,
        Structure,
        Protection,
        Movement,
        Reproduction
    }
}
