/*
 * Full-screen strategy picker for the Selection phase. On each Changed it opens or closes itself
 * and tells EvolutionTreePanelToggle. It rebuilds its cards only when the current event differs
 * from the one already shown. Update keeps the countdown fresh, and clicking a card passes its
 * index to GameEventService.SelectStrategy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.Events
{
    public class GameEventSelectionView : MonoBehaviour
    {
        [SerializeField] private GameObject screenRoot;
        
        
        [Header("Левая панель - событие")]
        [SerializeField] private Image iconImage;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private TMP_Text durationText;
        
        [Header("Центральная панель - стратегии")]
        [SerializeField] private Transform cardsContainer;
        /// <summary>
        /// Indexed in parallel with the event's strategies: card i is instantiated from entry i.
        /// The array therefore needs at least as many prefabs as the largest event has strategies.
        /// </summary>
        [SerializeField] private StrategyCardView[] cardPrefab;
        [SerializeField] private TMP_Text selectionTimeText;
        
        [Header("Правая панель - если ничего не выбрать")]
        [SerializeField] private TMP_Text noChoiceEffectText;
        [SerializeField] private TMP_Text noChoiceAdaptationText;

        /// <summary>
        /// The event the cards were last built for. It is null whenever the screen is hidden, so an
        /// event picked again later is rebuilt.
        /// </summary>
        private GameEventSO _shownEvent;

        private void OnEnable()
        {
            Core.G.GameEventService.Changed += Refresh;
            Refresh();
        }

        private void OnDisable()
        {
            Core.G.GameEventService.Changed -= Refresh;
        }

        private void Update()
        {
            if (Core.G.GameEventService.Phase != GameEventPhase.Selection)
                return;

            selectionTimeText.text = $"{Mathf.CeilToInt(Core.G.GameEventService.SelectionTimeRemaining)}с";
        }
        
        private void Refresh()
        {
            var events = Core.G.GameEventService;
            
            var show = events.Phase == GameEventPhase.Selection && events.CurrentEvent != null;
            if(show)
            {
                LORMEVIA.Gameplay.Evolution.EvolutionTreePanelToggle.SetEventSelectionOpen(true);
                screenRoot.SetActive(true);
            }
            else
            {
                screenRoot.SetActive(false);
                LORMEVIA.Gameplay.Evolution.EvolutionTreePanelToggle.SetEventSelectionOpen(false);   
            }

            if (!show)
            {
                _shownEvent = null;
                return;
            }

            // Skips rebuilding when Changed fires again for the event already on screen.
            if (_shownEvent == events.CurrentEvent) return;

            _shownEvent = events.CurrentEvent;
            Build(_shownEvent);
        }
        
        private void Build(GameEventSO ev)
        {
            titleText.text = ev.DisplayName.GetLocalizedString();
            descriptionText.text = ev.Description.GetLocalizedString();
            durationText.text = $"{Mathf.CeilToInt(ev.DurationSeconds)}";
            iconImage.sprite = ev.Icon;
            iconImage.enabled = ev.Icon != null;
            noChoiceAdaptationText.text = $"+{ev.NoChoiceAdaptationPoints}";
            
            // Old cards are cleared before the new ones are added; Destroy takes effect at the end
            // of the frame.
            for (int i = cardsContainer.childCount - 1; i >= 0; i--)
                Destroy(cardsContainer.GetChild(i).gameObject);

            if (ev.Strategies == null) return;

            for (int i = 0; i < ev.Strategies.Length; i++)
            {
                // Copied on each iteration so every click handler captures its own index rather
                // than the shared loop variable.
                int index = i;
                var card = Instantiate(cardPrefab[index], cardsContainer);
                card.Setup(ev.Strategies[i], () => Core.G.GameEventService.SelectStrategy(index));
            }
        }
    }
}
