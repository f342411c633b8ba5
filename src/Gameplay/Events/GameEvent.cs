/*
 * Three strategy types and three event phases: waiting, selection, active.
 */
namespace LORMEVIA.Gameplay.Events
{
    public enum StrategyType
    {
        Endurance,
        Adaptation,
        Caution
    }

    public enum GameEventPhase
    {
        Waiting,
        Selection,
        Active
    }
}
