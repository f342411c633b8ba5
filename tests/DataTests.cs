/*
 * Checks the shipped data after a boot. The evolution tree must lay out with one position per
 * node. Some node that yields genetics must be owned or affordable from the start. Every localized
 * string of the nodes and game events must resolve in exactly the two expected locales. Strings
 * gathers an event's text and skips strategy lines that are left unset.
 */
using System.Collections.Generic;
using System.Linq;
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Events;
using LORMEVIA.Gameplay.Evolution;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Tests
{
    public class DataTests : EngineTest
    {
        [Fact]
        public void ShippedData_LaysOutAndResolvesInBothLanguages()
        {
            Boot();
            var nodes = G.EvolutionTreeService.AllNodes;

            var layout = EvolutionTreeLayout.Generate(nodes);

            // The layout must hold exactly one position for each node.
            Assert.Equal(nodes.Count, layout.Positions.Count);
            // Genetics come only from nodes' rates, so one must be owned or affordable from the start.
            Assert.Contains(nodes, n => n.GeneticsRateBonus > 0f
                && (G.EvolutionTreeService.IsPurchased(n) || n.GeneticsCost <= G.ResourceService.Genetics));
            // Each node adds its display name followed by its effects. Event strings come from
            // every GameEventSO loaded from the GameEvents resources folder.
            var strings = nodes.SelectMany(n => n.Effects.Prepend(n.DisplayName))
                .Concat(UnityEngine.Resources.LoadAll<GameEventSO>("GameEvents").SelectMany(Strings))
                .ToList();
            Assert.Equal(new[] { "en", "ru" }, LocalizationSettings.AvailableLocales.Locales.Select(l => l.Identifier.Code));
            foreach (Locale locale in LocalizationSettings.AvailableLocales.Locales)
            {
                // Setting the selected locale before each pass makes every string resolve against
                // that locale. Any result containing the "No translation found" text counts as
                // unresolved.
                LocalizationSettings.SelectedLocale = locale;
                Assert.All(strings, s => Assert.DoesNotContain("No translation found", s.GetLocalizedString()));
            }
        }

        private static IEnumerable<LocalizedString> Strings(GameEventSO ev)
        {
            yield return ev.DisplayName;
            yield return ev.Description;
            foreach (EventStrategy s in ev.Strategies)
            {
                foreach (LocalizedString line in new[] { s.Description, s.TemporaryEffect1, s.TemporaryEffect2, s.PermanentConsequence1, s.PermanentConsequence2 })
                {
                    // A strategy may leave any of its effect or consequence lines null, so null
                    // lines are skipped rather than yielded.
                    if (line != null)
                        yield return line;
                }
            }
        }
    }
}
