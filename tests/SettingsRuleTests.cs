/*
 * Checks the settings service's rules through their visible effects. These are PlayerPrefs keys
 * read at construction and written on change, volumes clamped and pushed to the mixer's SfxVolume
 * and MusicVolume parameters, the LanguageChanged event, and Screen size and fullscreen mode.
 * Every test in the first class builds fresh SettingsService instances over one mixer, so values
 * arrive only through saved prefs or the setters called. The second class drives the settings UI
 * through Run commands.
 */
using LORMEVIA.Core;
using LORMEVIA.Core.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Tests
{
    public class SettingsRuleTests : EngineTest
    {
        /// <summary>
        /// Shared by the tests in this class, so each test reads back the mixer parameters its own
        /// setters just wrote.
        /// </summary>
        private readonly AudioMixer _mixer = new AudioMixer();

        [Fact]
        public void FormerMasterVolume_CarriesOverAsSfxVolume_UntilAnSfxVolumeIsSaved()
        {
            // Only the older masterVolume key is saved, so the sfx volume falls back to it; once
            // settings.sfxVolume exists, a new service prefers that key.
            PlayerPrefs.SetFloat("settings.masterVolume", 0.3f);
            Assert.Equal(0.3f, new SettingsService(_mixer).SfxVolume);

            PlayerPrefs.SetFloat("settings.sfxVolume", 0.7f);
            Assert.Equal(0.7f, new SettingsService(_mixer).SfxVolume);
        }

        /// <summary>
        /// Out-of-range input is clamped, so -1 becomes 0 and 2 becomes 1. The expected dB values
        /// match 20·log10 of the clamped volume (0.5 gives about -6.02, 1 gives 0), with 0 expected
        /// at -80 dB.
        /// </summary>
        [Theory]
        [InlineData(-1f, 0f, -80f)]
        [InlineData(0.5f, 0.5f, -6.0206f)]
        [InlineData(1f, 1f, 0f)]
        [InlineData(2f, 1f, 0f)]
        public void Volumes_ClampToZeroOne_AndMapToDecibels(float value, float volume, float db)
        {
            var settings = new SettingsService(_mixer);

            settings.SetSfxVolume(value);
            settings.SetMusicVolume(value);

            Assert.Equal((volume, volume), (settings.SfxVolume, settings.MusicVolume));
            _mixer.GetFloat("SfxVolume", out float sfx);
            _mixer.GetFloat("MusicVolume", out float music);
            // Compared to three decimal places, since the dB value is a float.
            Assert.Equal(db, sfx, 3);
            Assert.Equal(db, music, 3);
        }

        [Fact]
        public void SetLanguage_IgnoresAnEmptyOrUnchangedCode()
        {
            var settings = new SettingsService(_mixer);
            int changes = 0;
            settings.LanguageChanged += () => changes++;

            // The empty code is ignored and the second "ru" equals the current code, so only the
            // middle call fires LanguageChanged and writes settings.language.
            settings.SetLanguage(string.Empty);
            settings.SetLanguage("ru");
            settings.SetLanguage("ru");

            Assert.Equal(("ru", 1), (settings.LanguageCode, changes));
            Assert.Equal("ru", PlayerPrefs.GetString("settings.language"));
        }

        /// <summary>
        /// A request above 1920x1080 is cut down to 1920x1080. That size itself gets borderless
        /// FullScreenWindow, while a smaller size gets ExclusiveFullScreen.
        /// </summary>
        [Theory]
        [InlineData(2560, 1440, 1920, 1080, FullScreenMode.FullScreenWindow)]
        [InlineData(1920, 1080, 1920, 1080, FullScreenMode.FullScreenWindow)]
        [InlineData(1280, 720, 1280, 720, FullScreenMode.ExclusiveFullScreen)]
        public void SetResolution_ClampsToTheDisplay_AndUsesBorderlessAtNativeSize(int width, int height, int screenWidth, int screenHeight, FullScreenMode mode)
        {
            // Starts from a small windowed mode so the assertions cannot pass on leftover screen
            // state.
            Screen.SetResolution(800, 600, FullScreenMode.Windowed);

            new SettingsService(_mixer).SetResolution(width, height);

            Assert.Equal((screenWidth, screenHeight, mode), (Screen.width, Screen.height, Screen.fullScreenMode));
        }

        [Fact]
        public void SavedResolution_IsAppliedAtStart()
        {
            PlayerPrefs.SetInt("settings.resolutionWidth", 1280);
            PlayerPrefs.SetInt("settings.resolutionHeight", 720);

            // Constructing the service is enough: it reads the saved width and height and applies
            // them.
            new SettingsService(_mixer);

            Assert.Equal((1280, 720), (Screen.width, Screen.height));
        }

        [Fact]
        public void Localization_IgnoresAnUnknownCode_AndAppliesTheSavedLanguageOnceReady()
        {
            // The saved ru is selected as soon as LocalizationService is built; choosing de
            // afterwards leaves the selected locale at ru.
            PlayerPrefs.SetString("settings.language", "ru");
            var settings = new SettingsService(_mixer);
            var localization = new LocalizationService(settings);
            Assert.Equal("ru", localization.CurrentLocale.Identifier.Code);

            settings.SetLanguage("de");

            Assert.Equal("ru", LocalizationSettings.SelectedLocale.Identifier.Code);
        }
    }

    public class ResolutionViewRuleTests : HostTest
    {
        [Fact]
        public void AnOptionWithoutASize_ChangesNothing()
        {
            // Takes the first dropdown found, inactive ones included, and appends an option whose
            // text carries no size.
            TMP_Dropdown dropdown = Object.FindObjectsByType<TMP_Dropdown>(FindObjectsInactive.Include, FindObjectsSortMode.None)[0];
            dropdown.options.Add(new TMP_Dropdown.OptionData("Native"));
            Run("click Button_Settings");

            // Picking index 3 must neither resize the 1920x1080 screen nor mark a resolution as
            // saved.
            Run("choose Dropdown_Resolution 3");

            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
            Assert.False(G.SettingsService.HasSavedResolution);
        }
    }
}
