using LORMEVIA.Core.DI;
using LORMEVIA.Gameplay.Resources;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine;

namespace LORMEVIA.Gameplay.Events
{
}
