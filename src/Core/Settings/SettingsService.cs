/*
 * Holds audio volume, language and screen resolution settings, loading them from PlayerPrefs in
 * the constructor and writing each change back. Volumes are kept as linear values from 0 to 1 and
 * applied to an AudioMixer as decibels, and a saved resolution is applied at startup and again on
 * each change. Every setter raises Changed; SetLanguage also raises LanguageChanged and saves at
 * once, while volume and resolution changes wait for Save.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace LORMEVIA.Core.Settings
{
    public class SettingsService
    {
        private const string SfxVolumeKey = "settings.sfxVolume";
        private const string LegacyMasterVolumeKey = "settings.masterVolume";
        private const string MusicVolumeKey = "settings.musicVolume";
        private const string LanguageKey = "settings.language";

        private const string SfxMixerParam = "SfxVolume";
        private const string MusicMixerParam = "MusicVolume";

        private const string ResolutionWidthKey = "settings.resolutionWidth";
        private const string ResolutionHeightKey = "settings.resolutionHeight";

        private const float DefaultSfxVolume = 1f;
        private const float DefaultMusicVolume = 1f;

        private const float MinDb = -80f;

        private const FullScreenMode NonNativeFullScreenMode = FullScreenMode.ExclusiveFullScreen;

        /// <summary>
        /// When set, a resolution chosen by the user is passed to this callback instead of
        /// Screen.SetResolution; the startup path ignores it.
        /// </summary>
        public static Action<int, int> EditorResolutionOverride;

        private readonly AudioMixer _mixer;

        public float SfxVolume { get; private set; }
        public float MusicVolume { get; private set; }
        public string LanguageCode { get; private set; }
        /// <summary>
        /// An empty code means no language was chosen, so LocalizationService leaves the locale
        /// unchanged.
        /// </summary>
        public bool HasSavedLanguage => !string.IsNullOrEmpty(LanguageCode);

        public int ResolutionWidth { get; private set; }
        public int ResolutionHeight { get; private set; }
        /// <summary>
        /// Zero, the default when nothing is stored, in either dimension means no saved resolution.
        /// </summary>
        public bool HasSavedResolution => ResolutionWidth > 0 && ResolutionHeight > 0;

        public event Action Changed;

        public event Action LanguageChanged;

        public SettingsService(AudioMixer mixer)
        {
            _mixer = mixer;

            // Falls back to the value stored under the master volume key, then to full volume, so
            // a value saved only under that key carries over.
            SfxVolume = PlayerPrefs.HasKey(SfxVolumeKey)
                ? PlayerPrefs.GetFloat(SfxVolumeKey)
                : PlayerPrefs.GetFloat(LegacyMasterVolumeKey, DefaultSfxVolume);

            MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKey, DefaultMusicVolume);
            LanguageCode = PlayerPrefs.GetString(LanguageKey, string.Empty);
            ResolutionWidth = PlayerPrefs.GetInt(ResolutionWidthKey, 0);
            ResolutionHeight = PlayerPrefs.GetInt(ResolutionHeightKey, 0);

            ApplyAudio();

            if (HasSavedResolution)
                ApplyResolution(fromUser: false);
        }

        public void ApplyAudio()
        {
            ApplyVolume(SfxMixerParam, SfxVolume);
            ApplyVolume(MusicMixerParam, MusicVolume);
        }

        public void SetSfxVolume(float value)
        {
            SfxVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat(SfxVolumeKey, SfxVolume);

            ApplyVolume(SfxMixerParam, SfxVolume);

            Changed?.Invoke();
        }

        public void SetMusicVolume(float value)
        {
            MusicVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat(MusicVolumeKey, MusicVolume);

            ApplyVolume(MusicMixerParam, MusicVolume);

            Changed?.Invoke();
        }

        public void SetLanguage(string code)
        {
            // Empty or unchanged codes return early, so clicking the active language again saves
            // nothing and raises no events.
            if (string.IsNullOrEmpty(code) || code == LanguageCode)
                return;

            LanguageCode = code;
            PlayerPrefs.SetString(LanguageKey, code);
            Save();

            Changed?.Invoke();
            LanguageChanged?.Invoke();
        }

        /// <summary>Применяет выбранное из списка разрешение и запоминает его для следующего запуска.</summary>
        public void SetResolution(int width, int height)
        {
            // Non-positive sizes are ignored, so HasSavedResolution stays true only for a real
            // size.
            if (width <= 0 || height <= 0)
                return;

            ResolutionWidth = width;
            ResolutionHeight = height;
            PlayerPrefs.SetInt(ResolutionWidthKey, width);
            PlayerPrefs.SetInt(ResolutionHeightKey, height);

            ApplyResolution(fromUser: true);
            Changed?.Invoke();
        }

        public void Save() => PlayerPrefs.Save();

        private void ApplyVolume(string parameter, float linear)
        {
            if (_mixer == null)
                return;

            // Converts linear gain to decibels as 20·log10(value): 1 gives 0 dB, 0.5 about -6 dB
            // and 0.1 gives -20 dB; values at or below 0.0001 map to -80 dB instead of the
            // logarithm's negative infinity at 0.
            float db = linear <= 0.0001f ? MinDb : Mathf.Log10(linear) * 20f;
            _mixer.SetFloat(parameter, db);
        }

        private void ApplyResolution(bool fromUser)
        {
            if (fromUser && EditorResolutionOverride != null)
            {
                EditorResolutionOverride(ResolutionWidth, ResolutionHeight);
                return;
            }

            DisplayInfo display = Screen.mainWindowDisplayInfo;
            int width = ResolutionWidth;
            int height = ResolutionHeight;

            // Чтобы буфер не был больше экрана, ограничиваем его размером дисплея.
            if (width > display.width || height > display.height)
            {
                width = display.width;
                height = display.height;
            }

            // On a 1920x1080 display, a saved 2560x1440 is clamped to 1920x1080 and runs as
            // FullScreenWindow, while 1280x720 runs in exclusive full screen.
            bool isNative = width == display.width && height == display.height;
            FullScreenMode mode = isNative ? FullScreenMode.FullScreenWindow : NonNativeFullScreenMode;

            Screen.SetResolution(width, height, mode);
            Debug.Log($"[Settings] Разрешение: {width}x{height}, режим {mode}");
        }
    }
}
