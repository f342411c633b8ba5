/*
 * Keeps a resolution dropdown in step with SettingsService, reading each option's width and height
 * from its label text. The parsed list is rebuilt on every enable so it matches the dropdown
 * options by index. The saved or current resolution is then selected without firing the change
 * event, and a user's choice is passed to SetResolution.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace LORMEVIA.Core.Settings
{
    public class ResolutionSettingsView : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown resolutionDropdown;

        /// <summary>
        /// Matches a bracketed pair such as "(1920x1080)", allowing Latin x, Cyrillic х or × as the
        /// separator with optional spaces; groups 1 and 2 give width and height.
        /// </summary>
        private static readonly Regex ResolutionPattern = new Regex(@"\((\d+)\s*[xх×]\s*(\d+)\)");

        private readonly List<Vector2Int> _resolutions = new List<Vector2Int>();

        private void OnEnable()
        {
            BuildResolutionList();
            SyncFromService();
            resolutionDropdown.onValueChanged.AddListener(OnResolutionChanged);
        }

        private void OnDisable()
            => resolutionDropdown.onValueChanged.RemoveListener(OnResolutionChanged);

        private void BuildResolutionList()
        {
            _resolutions.Clear();
            foreach (TMP_Dropdown.OptionData option in resolutionDropdown.options)
            {
                Match match = ResolutionPattern.Match(option.text);
                // Labels that do not parse still add Vector2Int.zero, so list indices stay aligned
                // with dropdown indices and zero marks an unusable option.
                _resolutions.Add(match.Success
                    ? new Vector2Int(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value))
                    : Vector2Int.zero);
            }
        }

        private void SyncFromService()
        {
            SettingsService settings = G.SettingsService;
            // Without a saved resolution the current screen size is used, and if no option
            // matches, the dropdown keeps its current value.
            int width = settings.HasSavedResolution ? settings.ResolutionWidth : Screen.width;
            int height = settings.HasSavedResolution ? settings.ResolutionHeight : Screen.height;

            int index = _resolutions.IndexOf(new Vector2Int(width, height));
            if (index >= 0)
                resolutionDropdown.SetValueWithoutNotify(index);
        }

        private void OnResolutionChanged(int index)
        {
            if (index < 0 || index >= _resolutions.Count)
                return;

            Vector2Int resolution = _resolutions[index];
            if (resolution == Vector2Int.zero)
            {
                Debug.LogWarning($"[ResolutionSettingsView] В названии варианта \"{resolutionDropdown.options[index].text}\" не найдено (ШxВ).");
                return;
            }

            G.SettingsService.SetResolution(resolution.x, resolution.y);
        }
    }
}
