/*
 * Shows the four resource totals as whole numbers with Russian labels. It redraws on every
 * ResourceService.Changed while enabled, and once on enable so it never starts stale. The
 * population text is optional; the other three must be assigned.
 */
using LORMEVIA.Core;
using TMPro;
using UnityEngine;

namespace LORMEVIA.Gameplay.Resources
{
    public class ResourcePanelView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _energyText;
        [SerializeField] private TMP_Text _geneticsText;
        [SerializeField] private TMP_Text _adaptationText;
        [SerializeField] private TMP_Text _populationText;

        private void OnEnable()
        {
            G.ResourceService.Changed += Refresh;
            Refresh();
        }

        private void OnDisable()
        {
            G.ResourceService.Changed -= Refresh;
        }

        private void Refresh()
        {
            var service = G.ResourceService;
            // The F0 format rounds to a whole number, so 99.6 shows as 100.
            _energyText.text = $"Энергия: {service.Energy:F0}";
            _geneticsText.text = $"Генетика: {service.Genetics:F0}";
            _adaptationText.text = $"Адаптация: {service.Adaptation:F0}";
            if (_populationText != null)
                _populationText.text = $"Популяция: {service.Population:F0}";
        }
    }
}
