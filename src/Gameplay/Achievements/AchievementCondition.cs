/*
 * Kinds of condition an achievement can check: purchases, events survived, strategies chosen.
 */
using LORMEVIA.Gameplay.Evolution;
using LORMEVIA.Gameplay.Events;

namespace LORMEVIA.Gameplay.Achievements
{
    public enum AchievementCondition
    {
        NodePurchased,
        NodesPurchasedCount,
        EventsSurvived,
        EnduranceChosen,
        AdaptationChosen,
        CautionChosen
    }
}
