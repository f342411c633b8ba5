namespace LORMEVIA.Gameplay.Evolution
{
    public enum EvolutionBranch
    {
        Filtration,
        Predation,
        Structure,
        Movement,
        Defensive
    }

    /// <summary>
    /// Localized display names for evolution branches.
    /// </summary>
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
                // Values outside the enum yield an empty label instead of an exception.
                default:                         return string.Empty;
            }
        }
    }
}
