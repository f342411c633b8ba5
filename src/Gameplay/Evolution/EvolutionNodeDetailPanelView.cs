/*
 * Shows the node held by G.EvolutionNodeSelection and lets the player buy it. While enabled, it
 * rebuilds the whole panel on every selection, tree or resource change: icon visibility, title,
 * description, effect rows, the three cost fields, and the open button with its shiny material
 * flag. Only a selection change also fires the per-resource not-enough animations. The open button
 * re-checks all three costs itself. It then either purchases through G.EvolutionTreeService and
 * swaps the organisms' sprite, or plays the not-enough sound and animations.
 */
using LORMEVIA.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LORMEVIA.Gameplay.Resources;
using LORMEVIA.Gameplay.OrbEaters;
using LORMEVIA.AudioSystem;

namespace LORMEVIA.Gameplay.Evolution
{
    /// <summary>
    /// Панель деталей выбранного узла, использующая уже существующие элементы префаба:
    /// • иконка: для каждой из готовых картинок в маппинге указано, к какому узлу она относится —
    /// показывается картинка выбранного узла, остальные скрываются;
    /// • эффекты: существующие пары "подпись + поле значения";
    /// если у узла их меньше, лишние строки скрываются, если больше — лишние эффекты не показываются;
    /// • стоимость: энергия/геном/адаптация пишутся прямо в три существующих поля;
    /// • кнопка "Открыть узел" доступна, только пока узел в состоянии "Доступен".
    /// При нажатии узел покупается, если хватает всех ресурсов; иначе проигрываются звук
    /// и анимации нехватки недостающих ресурсов.
    /// </summary>
    public class EvolutionNodeDetailPanelView : MonoBehaviour
    {
        [Header("Заголовок / описание")]
        [SerializeField] private TMP_Text _titleText;
        [SerializeField] private TMP_Text _descriptionText;

        /// <summary>
        /// Each entry's object is active only when its Node equals the selection; with nothing
        /// selected, an entry whose Node is left empty is the one shown.
        /// </summary>
        [Header("Иконка — переключаем видимость среди уже существующих 24 картинок")]
        [SerializeField] private NodeIconMapping[] _iconMappings;

        /// <summary>
        /// Row i shows Effects[i] and EffectsValues[i]; rows beyond the node's effect count are
        /// hidden.
        /// </summary>
        [Header("Эффекты — используем существующие пары строк")]
        [SerializeField] private EffectRow[] _effectRows;

        [Header("Стоимость — существующие числовые поля (без отдельных подписей)")]
        [SerializeField] private TMP_Text _energyCostText;
        [SerializeField] private TMP_Text _geneticsCostText;
        [SerializeField] private TMP_Text _adaptationCostText;

        [SerializeField] private Button _openNodeButton;

        /// <summary>
        /// Receives the node's changeSprite after a purchase succeeds.
        /// </summary>
        [Header("Ссылка на спавнер организмов для смены спрайта")]
        [SerializeField] private OrbEaterSpawner orbEaterSpawner;

        /// <summary>
        /// Driven with the "NotEnough" trigger for an unaffordable resource and "Enough" when the
        /// selection is cleared.
        /// </summary>
        [Header("Аниматоры ресурсов")]
        [SerializeField] private Animator animatorEnergy;
        [SerializeField] private Animator animatorGenetics;
        [SerializeField] private Animator animatorAdaptation;

        [Header("Текст-заглушка, когда ничего не выбрано")]
        [SerializeField] private string _nothingSelectedTitle = "Выберите узел";
        [SerializeField] private string _nothingSelectedDescription = "Выберите узел на дереве, чтобы узнать больше о его эффектах и требованиях.";

        [System.Serializable]
        public struct EffectRow
        {
            public TMP_Text Label;
            public TMP_Text Value;
        }

        [System.Serializable]
        public struct NodeIconMapping
        {
            public EvolutionNodeSO Node;
            public GameObject      IconObject;
        }

        [System.Serializable]
        public struct RequirementRow
        {
            public TMP_Text   NameText;
            public GameObject CheckmarkObject;
        }

        /// <summary>
        /// The button listener lives for the component's whole lifetime, while the service
        /// subscriptions in OnEnable/OnDisable follow its active state.
        /// </summary>
        private void Awake()
        {
            _openNodeButton.onClick.AddListener(OnOpenNodeClicked);
        }

        private void OnDestroy()
        {
            _openNodeButton.onClick.RemoveListener(OnOpenNodeClicked);
        }

        private void OnEnable()
        {
            G.EvolutionNodeSelection.Changed += OnNodeSelectionChanged;
            G.EvolutionTreeService.Changed  += OnTreeChanged;
            G.ResourceService.Changed       += OnResourcesChanged;
            // Brings the panel up to date on being shown without playing the not-enough
            // animations.
            Refresh(false);
        }

        private void OnDisable()
        {
            G.EvolutionNodeSelection.Changed -= OnNodeSelectionChanged;
            G.EvolutionTreeService.Changed  -= OnTreeChanged;
            G.ResourceService.Changed       -= OnResourcesChanged;
        }

        /// <summary>
        /// The affordability check is repeated here rather than relying on the button state.
        /// Adaptation is compared against the tree service's effective cost, not the asset's raw
        /// AdaptationCost. Example: energy 100 against EnergyCost 150 plays the sound and the
        /// energy trigger, and nothing is bought.
        /// </summary>
        private void OnOpenNodeClicked()
        {
            EvolutionNodeSO node = G.EvolutionNodeSelection.SelectedNode;
            if (node == null) return;

            // если что-то одно не хватает: проигрывается соответствующая анимация и покупка не происходит
            ResourceService resources = G.ResourceService;
            bool enoughEnergy   = resources.Energy           >= node.EnergyCost;
            bool enoughGenetics = resources.Genetics         >= node.GeneticsCost;
            bool enoughAdapt    = resources.Adaptation       >= G.EvolutionTreeService.GetEffectiveAdaptationCost(node);

            if (!enoughEnergy || !enoughGenetics || !enoughAdapt)
            {
                GameAudioService.Instance?.PlayNotEnough();
                PlayNotEnoughAnimations(node);
                return;
            }

            G.EvolutionTreeService.Purchase(node);

            // The sprite changes only if the node reports as purchased after the call, so a
            // purchase the tree service did not complete leaves the organisms as they are.
            if (G.EvolutionTreeService.IsPurchased(node) && node.changeSprite != null)
            {
                orbEaterSpawner.SetSprite(node.changeSprite);
            }
        }

        private void Refresh(bool playInsufficientAnimations)
        {
            EvolutionNodeSO selectedNode = G.EvolutionNodeSelection.SelectedNode;

            // Runs before the null check so the icons are updated for an empty selection too.
            RefreshIcon(selectedNode);

            if (selectedNode == null)
            {
                ResetResourceAnimations();
                ShowNothingSelected();
                return;
            }

            // Only a selection change passes true, so resource and tree updates never replay the
            // shake on a node already shown.
            if (playInsufficientAnimations)
                PlayNotEnoughAnimations(selectedNode);

            EvolutionNodeState state = G.EvolutionTreeService.GetState(selectedNode);

            _titleText.text       = selectedNode.DisplayName.GetLocalizedString();
            _descriptionText.text = selectedNode.Description;

            RefreshEffects(selectedNode);
            RefreshResourceRequirements(selectedNode);

            // Кнопка доступна только в состоянии "Доступен".
            _openNodeButton.interactable = state == EvolutionNodeState.Available;

            // Запрещаем shiny эффект на кнопке purchase, если он не активен
            Image purchaseButtonImage = _openNodeButton.GetComponent<Image>();
            // The material's ShinyEnabled float is 1 only while the button is interactable, i.e.
            // the node is Available, and 0 otherwise.
            Material purchaseButtonMaterial = purchaseButtonImage != null ? purchaseButtonImage.material : null;
            if (purchaseButtonMaterial != null)
            {
                float shinyValue = _openNodeButton.interactable ? 1f : 0f;
                purchaseButtonMaterial.SetFloat("ShinyEnabled", shinyValue);
            }
        }

        /// <summary>
        /// Each resource is tested separately, so every missing one gets its own trigger; e.g.
        /// enough energy but too little genetics and adaptation fires two.
        /// </summary>
        private void PlayNotEnoughAnimations(EvolutionNodeSO node)
        {
            ResourceService resources = G.ResourceService;

            bool enoughEnergy   = resources.Energy           >= node.EnergyCost;
            bool enoughGenetics = resources.Genetics         >= node.GeneticsCost;
            bool enoughAdapt    = resources.Adaptation       >= G.EvolutionTreeService.GetEffectiveAdaptationCost(node);

            if (!enoughEnergy)
                animatorEnergy.SetTrigger("NotEnough");

            if (!enoughGenetics)
                animatorGenetics.SetTrigger("NotEnough");

            if (!enoughAdapt)
                animatorAdaptation.SetTrigger("NotEnough");
        }

        /// <summary>
        /// Used when the selection is cleared; animators left unassigned are skipped.
        /// </summary>
        private void ResetResourceAnimations()
        {
            if (animatorEnergy != null) animatorEnergy.SetTrigger("Enough");
            if (animatorGenetics != null) animatorGenetics.SetTrigger("Enough");
            if (animatorAdaptation != null) animatorAdaptation.SetTrigger("Enough");
        }

        /// <summary>
        /// Уже существующие 24 картинок: выбранный узел показывает свою, остальные скрываются.
        /// </summary>
        private void RefreshIcon(EvolutionNodeSO selectedNode)
        {
            foreach (NodeIconMapping mapping in _iconMappings)
            {
                if (mapping.IconObject == null) continue;
                mapping.IconObject.SetActive(mapping.Node == selectedNode);
            }
        }

        /// <summary>
        /// Использует существующие пары строк, обрезает или скрывает излишки.
        /// </summary>
        private void RefreshEffects(EvolutionNodeSO node)
        {
            // Example: with three rows and two effects, rows 0 and 1 are filled and row 2 is
            // hidden; a fourth effect would have no row and is not shown. A null Effects array
            // hides every row.
            for (int i = 0; i < _effectRows.Length; i++)
            {
                bool rowEnabled = node.Effects != null && i < node.Effects.Length;

                _effectRows[i].Label.gameObject.SetActive(rowEnabled);
                _effectRows[i].Value.gameObject.SetActive(rowEnabled);

                if (!rowEnabled)
                    continue;

                _effectRows[i].Label.text = node.Effects[i].GetLocalizedString();
                // EffectsValues is read at the same index, so it needs an entry for each shown
                // effect.
                _effectRows[i].Value.text = node.EffectsValues[i];
            }
        }

        /// <summary>
        /// Числовые значения стоимости пишутся прямо в три существующих поля.
        /// </summary>
        private void RefreshResourceRequirements(EvolutionNodeSO node)
        {
            _energyCostText.text = NumberFormat.Compact(node.EnergyCost);
            _geneticsCostText.text = NumberFormat.Compact(node.GeneticsCost);
            // The displayed adaptation cost is the same effective value the purchase check
            // compares against.
            _adaptationCostText.text = NumberFormat.Compact(G.EvolutionTreeService.GetEffectiveAdaptationCost(node));
        }

        /// <summary>
        /// Clears the cost fields, disables the button and switches the shiny flag off, leaving
        /// nothing that could start a purchase.
        /// </summary>
        private void ShowNothingSelected()
        {
            _titleText.text       = _nothingSelectedTitle;
            _descriptionText.text = _nothingSelectedDescription;

            foreach (EffectRow row in _effectRows)
            {
                row.Label.gameObject.SetActive(false);
                row.Value.gameObject.SetActive(false);
            }

            _energyCostText.text = string.Empty;
            _geneticsCostText.text = string.Empty;
            _adaptationCostText.text = string.Empty;

            _openNodeButton.interactable = false;
            Image purchaseButtonImage = _openNodeButton.GetComponent<Image>();
            if (purchaseButtonImage != null && purchaseButtonImage.material != null)
                purchaseButtonImage.material.SetFloat("ShinyEnabled", 0f);
        }

        /// <summary>
        /// The only path that passes true to Refresh.
        /// </summary>
        private void OnNodeSelectionChanged() => Refresh(playInsufficientAnimations: true);
        private void OnTreeChanged()          => Refresh(false);
        private void OnResourcesChanged()     => Refresh(false);
    }
}
