/*
 * Shows the resource totals in compact form, with energy and genetics rates beside them. It
 * subscribes to ResourceService.Changed while enabled and also refreshes once on enable. Every
 * text field is used without a null check, so all of them must be assigned.
 */
using LORMEVIA.Core;
using TMPro;
using UnityEngine;

namespace LORMEVIA.Gameplay.Resources
{
    public class ResourceTopPanelView : MonoBehaviour
    {
        [Header("Resources Text View")]
        [Tooltip("Energy")]
        [SerializeField] private TMP_Text energyQuantityText;
        [SerializeField] private TMP_Text energyRateText;
        
        [Tooltip("Genetics")]
        [SerializeField] private TMP_Text geneticsQuantityText;
        [SerializeField] private TMP_Text geneticsRateText;
        
        [Tooltip("Adaptation")]
        [SerializeField] private TMP_Text adaptationQuantityText;

        [Tooltip("Population")]
        [SerializeField] private TMP_Text populationCounterText;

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
            
            energyQuantityText.text = NumberFormat.Compact(service.Energy);
            // A rate of 1500 per second shows as "+1.5K/с", and -2 shows as "-2/с".
            energyRateText.text = NumberFormat.CompactRate(service.EnergyRatePerSecond);
            
            geneticsQuantityText.text = NumberFormat.Compact(service.Genetics);
            geneticsRateText.text = NumberFormat.CompactRate(service.GeneticsRatePerSecond);
            
            adaptationQuantityText.text = NumberFormat.Compact(service.Adaptation);

            // Population is read from the service but never changed by it, so this shows the
            // starting value of 50.
            populationCounterText.text = NumberFormat.Compact(service.Population);
        }
    }
}
