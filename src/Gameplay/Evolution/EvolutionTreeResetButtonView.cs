/*
 * Wires one button so that a click resets evolution tree progress through G.EvolutionTreeService,
 * adding the listener in Awake and removing it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using LORMEVIA.Core;

namespace LORMEVIA.Gameplay.Evolution
{
    public class EvolutionTreeResetButtonView : MonoBehaviour
    {
        [SerializeField] private Button _resetButton;

        private void Awake()
        {
            _resetButton.onClick.AddListener(OnResetClicked);
        }

        private void OnDestroy()
        {
            _resetButton.onClick.RemoveListener(OnResetClicked);
        }

        private void OnResetClicked()
        {
            G.EvolutionTreeService.ResetProgress();
        }
    }
}
