/*
 * Lists the evolution branches and maps each one to a Russian display label for the UI.
 */
namespace LORMEVIA.Gameplay.Evolution
{
    public enum EvolutionBranch
    {
        /// <summary>
        /// None is the default value (0) and has no label.
        /// </summary>
        None,
        Filtration,
        Predation,
        Structure,
        Movement,
        Defensive
    }

    public static class EvolutionBranchExtensions
    {
        public static string ToDisplayName(this EvolutionBranch branch)
        {
            switch (branch)
            {
                case EvolutionBranch.Filtration: return "Фильтрация";
                case EvolutionBranch.Predation:  return "Хищничество";
                case EvolutionBranch.Structure:  return "Строение";
                case EvolutionBranch.Movement:   return "Движение";
                case EvolutionBranch.Defensive:  return "Защита";
                // None and any value not listed here give an empty string rather than throwing.
                default:                         return string.Empty;
            }
        }
    }
}
