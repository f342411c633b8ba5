using LORMEVIA.Core.Data;

namespace LORMEVIA.Gameplay.Evolution
{
    /// <summary>
    /// Branch a node belongs to; None marks nodes outside any branch.
    /// </summary>
    public enum EvolutionBranch
    {
        None,
        Filtration,
        Predation,
        Structure,
        Movement,
        Defensive
    }
}
