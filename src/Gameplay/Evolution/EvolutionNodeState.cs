/*
 * States of an evolution node: locked, available, or purchased.
 */
using UnityEngine;
using LORMEVIA.Gameplay.Resources;

namespace LORMEVIA.Gameplay.Evolution
{
    public enum EvolutionNodeState
    {
        Locked,
        Available,
        Purchased
    }
}
