/*
 * Drives the settings screen: two volume sliders shown as percentages, and buttons that each
 * request one locale code. On enable it loads slider values from SettingsService without
 * triggering callbacks, wires the listeners and disables the button for the active language. On
 * disable it unhooks everything and flushes PlayerPrefs. Language clicks go to SettingsService,
 * whose Changed event makes LocalizationService switch locale, and the resulting LocaleChanged
 * refreshes the buttons here.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace LORMEVIA.Core.Settings
{
    public class SettingsScreenView : MonoBehaviour
    {
        [Serializable]
        private class LanguageButton
        {
            public Button button;
            public string localeCode;
        }

        /// <summary>
        /// FormerlySerializedAs loads data serialized under the masterVolume field names into these
        /// fields.
        /// </summary>
        [FormerlySerializedAs("masterVolumeSlider")]
        [SerializeField] private Slider sfxVolumeSlider;
        [FormerlySerializedAs("masterVolumeValueText")]
        [SerializeField] private TMP_Text sfxVolumeValueText;
        [SerializeField] private Slider musicVolumeSlider;
        [SerializeField] private TMP_Text musicVolumeValueText;

        [SerializeField] private List<LanguageButton> languageButtons = new List<LanguageButton>();

        private void OnEnable()
        {
            SyncVolumeFromService();

            sfxVolumeSlider.onValueChanged.AddListener(OnSfxVolumeChanged);
            musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);

            foreach (LanguageButton entry in languageButtons)
            {
                // The code is read once here, so each listener keeps the value its entry had when
                // the screen was enabled.
                string code = entry.localeCode;
                entry.button.onClick.AddListener(() => G.SettingsService.SetLanguage(code));
            }

            G.LocalizationService.LocaleChanged += OnLocaleChanged;
            G.LocalizationService.Ready += RefreshLanguageButtons;
            // Called directly as well as on Ready, so the buttons are correct whether or not
            // localization has already finished initializing.
            RefreshLanguageButtons();
        }

        private void OnDisable()
        {
            sfxVolumeSlider.onValueChanged.RemoveListener(OnSfxVolumeChanged);
            musicVolumeSlider.onValueChanged.RemoveListener(OnMusicVolumeChanged);
            foreach (LanguageButton entry in languageButtons)
                entry.button.onClick.RemoveAllListeners();

            G.LocalizationService.LocaleChanged -= OnLocaleChanged;
            G.LocalizationService.Ready -= RefreshLanguageButtons;

            G.SettingsService.Save();
        }

        private void SyncVolumeFromService()
        {
            SettingsService settings = G.SettingsService;
            SetupSlider(sfxVolumeSlider, settings.SfxVolume);
            SetupSlider(musicVolumeSlider, settings.MusicVolume);
            UpdatePercentText(sfxVolumeValueText, settings.SfxVolume);
            UpdatePercentText(musicVolumeValueText, settings.MusicVolume);
        }

        private void RefreshLanguageButtons()
        {
            LocalizationService localization = G.LocalizationService;
            // Before localization is ready every button is disabled; after that, only the button
            // whose code matches the active locale is disabled.
            string currentCode = localization.IsReady ? localization.CurrentLocale.Identifier.Code : null;

            foreach (LanguageButton entry in languageButtons)
                entry.button.interactable = localization.IsReady && entry.localeCode != currentCode;
        }

        private static void SetupSlider(Slider slider, float value)
        {
            slider.minValue = 0f;
            slider.maxValue = 1f;
            slider.wholeNumbers = false;
            // SetValueWithoutNotify keeps the volume callbacks from running, so syncing does not
            // write the same value back to SettingsService.
            slider.SetValueWithoutNotify(value);
        }

        private void OnLocaleChanged(Locale _) => RefreshLanguageButtons();

        private void OnSfxVolumeChanged(float value)
        {
            G.SettingsService.SetSfxVolume(value);
            UpdatePercentText(sfxVolumeValueText, value);
        }

        private void OnMusicVolumeChanged(float value)
        {
            G.SettingsService.SetMusicVolume(value);
            UpdatePercentText(musicVolumeValueText, value);
        }

        private static void UpdatePercentText(TMP_Text text, float value)
        {
            // For example, 0.456 becomes "46%"; a missing label is skipped.
            if (text != null)
                text.text = $"{Mathf.RoundToInt(value * 100f)}%";
        }
    }
}
