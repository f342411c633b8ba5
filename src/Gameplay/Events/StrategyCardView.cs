/*
 * Fills a strategy card from an EventStrategy: the icon, the localized description and effect
 * lines, an optional branch discount line and the adaptation point cost. It also hooks the select
 * button to the callback passed in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LORMEVIA.Gameplay.Evolution;

namespace LORMEVIA.Gameplay.Events
{
    public class StrategyCardView : MonoBehaviour
    {
        [SerializeField] private Image strategyCardImage;
        [SerializeField] private TMP_Text strategyDescription;

        [Header("Временные эффекты")]
        [SerializeField] private TMP_Text temporary1Text;
        [SerializeField] private TMP_Text temporary2Text;

        [Header("Постоянные последствия")]
        [SerializeField] private TMP_Text permanent1Text;
        [SerializeField] private TMP_Text permanent2Text;

        [Header("Импульс ветки (необязательно, можно оставить пустым)")]
        [SerializeField] private TMP_Text impulseText;

        [Header("Кнопка с очками адаптации")]
        [SerializeField] private Button selectButton;
        [SerializeField] private Image adaptationIcon;
        [SerializeField] private TMP_Text adaptationPointsText;

        /// <summary>Вызывается до показа: вставляет данные стратегии в карточку.</summary>
        public void Setup(EventStrategy strategy, Action onSelected)
        {
            strategyCardImage.sprite = strategy.Icon;
            // The image is hidden when the strategy has no icon.
            strategyCardImage.enabled = strategy.Icon != null;

            // A null localized field hides its line, so a reused card keeps no text from the
            // previous strategy.
            SetLine(strategyDescription, strategy.Description?.GetLocalizedString());
            SetLine(temporary1Text, strategy.TemporaryEffect1?.GetLocalizedString());
            SetLine(temporary2Text, strategy.TemporaryEffect2?.GetLocalizedString());
            SetLine(permanent1Text, strategy.PermanentConsequence1?.GetLocalizedString());
            SetLine(permanent2Text, strategy.PermanentConsequence2?.GetLocalizedString());
            SetLine(impulseText, BuildImpulseLine(strategy));

            adaptationPointsText.text = strategy.AdaptationPoints.ToString();

            // Listeners are cleared first, so calling Setup again on a reused card replaces the
            // previous strategy's callback instead of adding to it.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(() => onSelected?.Invoke());
        }

        private static string BuildImpulseLine(EventStrategy strategy)
        {
            // No line appears without a branch or with a non-positive amount; for example, an
            // amount of 2 with a branch set reads as a discount of 2 adaptation points on that
            // branch's display name.
            if (strategy.ImpulseBranch == EvolutionBranch.None || strategy.ImpulseAmount <= 0)
                return null;

            return $"Скидка {strategy.ImpulseAmount} ОА на «{strategy.ImpulseBranch.ToDisplayName()}»";
        }

        private static void SetLine(TMP_Text text, string value)
        {
            // Unassigned labels such as impulseText are skipped, so they can be left empty in the
            // Inspector.
            if (text == null)
                return;

            bool hasValue = !string.IsNullOrEmpty(value);
            // A hidden label keeps its old text, which stays invisible until a new value is
            // written.
            text.gameObject.SetActive(hasValue);
            if (hasValue)
                text.text = value;
        }
    }
}
