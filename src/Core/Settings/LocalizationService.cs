/*
 * Waits for Unity Localization to finish initializing, then applies any saved language from
 * SettingsService and applies it again whenever settings change. Until then it reports no current
 * locale and an empty locale list, so callers check IsReady or listen for Ready. LocaleChanged
 * passes on the localization system's own locale switches.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace LORMEVIA.Core.Settings
{
    public class LocalizationService
    {
        private readonly SettingsService _settings;

        public bool IsReady { get; private set; }

        public event Action Ready;

        public event Action<Locale> LocaleChanged;

        public Locale CurrentLocale => IsReady ? LocalizationSettings.SelectedLocale : null;

        public IReadOnlyList<Locale> AvailableLocales => IsReady
            ? LocalizationSettings.AvailableLocales.Locales
            : Array.Empty<Locale>();

        public LocalizationService(SettingsService settings)
        {
            _settings = settings;

            AsyncOperationHandle<LocalizationSettings> op = LocalizationSettings.InitializationOperation;
            // If initialization is already done, OnInitialized runs inside the constructor and
            // Ready fires before anyone can subscribe, so subscribers should also check IsReady.
            if (op.IsDone)
                OnInitialized();
            else
                op.Completed += _ => OnInitialized();
        }

        private void OnInitialized()
        {
            IsReady = true;

            if (_settings.HasSavedLanguage)
                ApplyLanguage(_settings.LanguageCode);

            LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
            // Changed fires on every settings change, including volume, and ApplyLanguage skips a
            // locale that is already selected.
            _settings.Changed += OnLanguageChanged;

            Ready?.Invoke();
        }

        private void OnLanguageChanged()
        {
            if (_settings.HasSavedLanguage)
                ApplyLanguage(_settings.LanguageCode);
        }

        private void ApplyLanguage(string code)
        {
            // An unknown code yields a null locale, which is ignored and leaves the current
            // selection in place.
            Locale locale = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier(code));

            if (locale != null && locale != LocalizationSettings.SelectedLocale)
                LocalizationSettings.SelectedLocale = locale;
        }

        private void OnSelectedLocaleChanged(Locale locale) => LocaleChanged?.Invoke(locale);
    }
}
