using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace NorviMex.Tools.Localization
{
    /// <summary>
    /// The languages and their sentences, read from the table Resources/Localization/Languages.csv:
    /// a header "key,english,french,…" then one row a sentence. A sentence's code is its row (0 for the first).
    /// Flags are Resources/Localization/Flags/&lt;language&gt; and voice clips Resources/Localization/Voices/&lt;key&gt;_&lt;language&gt;.
    /// </summary>
    public static class LanguageManager
    {
        public delegate void OnLanguageChanged();

        /// <summary>Raised each time CurrentLanguage is set.</summary>
        public static event OnLanguageChanged LanguageChanged;

        private const string TABLE_PATH = "Localization/Languages";
        private const string FLAGS_FOLDER = "Localization/Flags/";
        private const string VOICES_FOLDER = "Localization/Voices/";

        private static string[] _languages;
        private static List<string> _keys;
        private static List<string[]> _sentences;
        private static string _currentLanguage;

        /// <summary>The language's name ("english", "french"): the system's language on first use, else the table's first one.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null)
                {
                    string system = Application.systemLanguage.ToString().ToLowerInvariant();
                    _currentLanguage = Array.IndexOf(Languages, system) >= 0 ? system : Languages[0];
                }
                return _currentLanguage;
            }
            set
            {
                string language = value.ToLowerInvariant();
                if (Array.IndexOf(Languages, language) < 0)
                {
                    Debug.LogWarning("Unknown language " + value + ", the language stays " + CurrentLanguage);
                    return;
                }
                _currentLanguage = language;
                LanguageChanged?.Invoke();
            }
        }

        /// <summary>The code of the sentence named key, -1 when the table has none.</summary>
        public static int GetCode(string key)
        {
            Load();
            return _keys.IndexOf(key);
        }

        /// <summary>The sentence of that code in the current language, "" for an unknown code.</summary>
        public static string GetSentence(int code)
        {
            Load();
            if (code < 0 || code >= _sentences.Count) return "";
            return _sentences[code][Array.IndexOf(_languages, CurrentLanguage)];
        }

        public static string[] GetLanguagesName()
        {
            return (string[])Languages.Clone();
        }

        /// <summary>The flag of that language, null when it has none.</summary>
        public static Sprite GetFlag(string language)
        {
            return Resources.Load<Sprite>(FLAGS_FOLDER + language);
        }

        /// <summary>The voice clip of that code in the current language, null when it has none.</summary>
        internal static AudioClip GetVoice(int code)
        {
            Load();
            if (code < 0 || code >= _keys.Count) return null;
            return Resources.Load<AudioClip>(VOICES_FOLDER + _keys[code] + "_" + CurrentLanguage);
        }

        private static string[] Languages
        {
            get
            {
                Load();
                return _languages;
            }
        }

        private static void Load()
        {
            if (_keys != null) return;
            string[] lines = Resources.Load<TextAsset>(TABLE_PATH).text.Split('\n');
            string[] header = SplitRow(lines[0]);
            _languages = header[1..];
            _keys = new List<string>();
            _sentences = new List<string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0) continue;
                string[] row = SplitRow(lines[i]);
                Array.Resize(ref row, header.Length);
                _keys.Add(row[0]);
                _sentences.Add(row[1..]);
            }
        }

        // Comma-separated cells; a cell in quotes may hold commas, and "" for a quote.
        private static string[] SplitRow(string line)
        {
            string[] cells = Regex.Split(line.TrimEnd('\r'), ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].Length > 1 && cells[i][0] == '"') cells[i] = cells[i][1..^1].Replace("\"\"", "\"");
            }
            return cells;
        }

    }
}
