// Stand-in for the Unity Localization package (not the package): string tables read from Localization/<code>.json next to the binaries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public LocaleIdentifier(string code) => Code = code;

        public string Code { get; }
    }

    public sealed class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; internal set; }

        /// <summary>Table name, then entry, then text.</summary>
        internal Dictionary<string, Dictionary<string, string>> Tables;
    }

    [Serializable]
    public class LocalizedString
    {
        public string TableReference;
        public string TableEntryReference;

        /// <summary>A missing entry gives a text that names the table and the entry.</summary>
        public string GetLocalizedString()
        {
            Locale locale = LocalizationSettings.SelectedLocale;
            if (locale != null && locale.Tables.TryGetValue(TableReference ?? string.Empty, out var table) &&
                table.TryGetValue(TableEntryReference ?? string.Empty, out string text))
            {
                return text;
            }
            return $"No translation found for '{TableEntryReference}' in {TableReference}";
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public sealed class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        public Locale GetLocale(LocaleIdentifier identifier) => Locales.FirstOrDefault(l => l.Identifier.Code == identifier.Code);
    }

    /// <summary>
    /// The locales are the string table files; the first selection is the system UI language where a
    /// table exists for it, else the first code in alphabetical order. Loading is synchronous, so the
    /// initialization is done at once.
    /// </summary>
    public sealed class LocalizationSettings : ScriptableObject
    {
        private static LocalesProvider _available;
        private static Locale _selected;

        public static event Action<Locale> SelectedLocaleChanged;

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get
            {
                Load();
                return new AsyncOperationHandle<LocalizationSettings>(true);
            }
        }

        public static LocalesProvider AvailableLocales
        {
            get
            {
                Load();
                return _available;
            }
        }

        public static Locale SelectedLocale
        {
            get
            {
                Load();
                return _selected;
            }
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        /// <summary>Forgets the tables and the selection, as a new start of the player would.</summary>
        internal static void Reset()
        {
            _available = null;
            _selected = null;
        }

        private static void Load()
        {
            if (_available != null)
                return;

            _available = new LocalesProvider();
            string folder = Path.Combine(AppContext.BaseDirectory, "Localization");
            foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>())
            {
                var locale = CreateInstance<Locale>();
                locale.Identifier = new LocaleIdentifier(Path.GetFileNameWithoutExtension(file));
                locale.name = locale.Identifier.Code;
                locale.Tables = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
                _available.Locales.Add(locale);
            }

            _selected = _available.GetLocale(new LocaleIdentifier(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName))
                        ?? _available.Locales.FirstOrDefault();
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        public AsyncOperationHandle(bool isDone)
        {
            IsDone = isDone;
            Completed = null;
        }

        public bool IsDone { get; }

        public event Action<AsyncOperationHandle<TObject>> Completed;
    }
}
