/*
 * Loads translated strings from a CSV text asset under Resources and serves them by key for the
 * current language. The constructor reads the file for the globally selected language. ReadStrings
 * learns from the header which languages the file holds and fills the key table from the chosen
 * column. ApplyLanguage stores the choice globally and calls every subscriber so displayed text
 * can refresh. SetNewLanguage and CheckLanguageFirstRun reread the remembered file for another
 * column.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace welvalin
{
    public class EG_LanguageController
    {
        #region FIELDS
        private const string LanguagesFileName = "Languages";

        /// <summary>
        /// Key to text for the current language only; a successful ReadStrings replaces all of it.
        /// </summary>
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        private readonly List<Action> subscribers = new List<Action>();
        /// <summary>
        /// Rebuilt from the CSV header by every ReadStrings call, including one that fails because
        /// the requested column is missing.
        /// </summary>
        private LanguageType[] languagesSupported = new LanguageType[0];
        private LanguageType currentLanguage;
        private TextAsset languagesFile;
        #endregion

        #region PROPERTIES
        public int GetLanguageId
        {
            // IndexOf gives -1 for a language not in the list, which Math.Max raises to 0.
            get { return Math.Max(0, Array.IndexOf(languagesSupported, currentLanguage)); }
        }
        #endregion

        #region CONSTRUCTOR
        public EG_LanguageController()
        {
            currentLanguage = CoreConstants.globalLanguageSelected;

            TextAsset file = Resources.Load(CoreConstants.TranslationPath + LanguagesFileName) as TextAsset;
            if (file == null)
            {
                Debug.LogError("Language file not found: " + CoreConstants.TranslationPath + LanguagesFileName);
                return;
            }
            // If the file has no column for this language, the failure is logged and
            // currentLanguage stays as read from the global setting.
            LoadLanguageFileCSV(file, currentLanguage, null);
        }
        #endregion

        #region LANGUAGES
        public void LoadLanguageFileCSV(TextAsset translationsFile, LanguageType language, Action<bool> callback)
        {
            // A null asset is not parsed and counts as a failed load.
            bool loaded = translationsFile != null && ReadStrings(translationsFile.text, language);
            if (loaded)
            {
                // Kept only after a successful read, so later language switches can reparse the
                // same text.
                languagesFile = translationsFile;
                ApplyLanguage(language);
            }
            else
            {
                Debug.LogError("Language " + language + " could not be loaded");
            }

            if (callback != null)
            {
                callback(loaded);
            }
        }

        public void SetNewLanguage(LanguageType language)
        {
            // Returns early only when that language's table is already filled; after
            // ClearAllStrings or a failed load, the same language is read again.
            if (language == currentLanguage && strings.Count > 0)
            {
                return;
            }
            // ReadStrings clears the table only after finding the column, so an unsupported
            // language leaves the current strings and language in place.
            if (languagesFile == null || !ReadStrings(languagesFile.text, language))
            {
                Debug.LogWarning("Language " + language + " is not supported");
                return;
            }
            ApplyLanguage(language);
        }

        public void CheckLanguageFirstRun()
        {
            LanguageType language = GetSystemLanguage();
            // The supported list comes from the last header read; if nothing was ever read it is
            // empty and English is chosen.
            if (Array.IndexOf(languagesSupported, language) < 0)
            {
                language = LanguageType.ENGLISH;
            }
            // If the file has no English column either, SetNewLanguage logs a warning and keeps
            // the current language.
            SetNewLanguage(language);
        }

        public LanguageType GetLanguage()
        {
            return currentLanguage;
        }

        public LanguageType[] GetLanguagesSupported()
        {
            return languagesSupported;
        }

        public string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string value;
            // A missing key returns the key itself, so untranslated text is visible as its key
            // rather than blank.
            return strings.TryGetValue(key, out value) ? value : key;
        }

        public void ClearAllStrings()
        {
            strings.Clear();
        }

        public void Destroy()
        {
            strings.Clear();
            subscribers.Clear();
            languagesFile = null;
        }

        private void ApplyLanguage(LanguageType language)
        {
            currentLanguage = language;
            // Writing the global setting makes the next controller constructed start in this
            // language.
            CoreConstants.globalLanguageSelected = language;

            // Subscribers are called from a copy, so one that subscribes or unsubscribes during
            // the callback does not change the list being walked.
            Action[] toNotify = subscribers.ToArray();
            for (int i = 0; i < toNotify.Length; i++)
            {
                toNotify[i]();
            }
        }

        private static LanguageType GetSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Spanish: return LanguageType.SPANISH;
                case SystemLanguage.French: return LanguageType.FRENCH;
                case SystemLanguage.Catalan: return LanguageType.CATALAN;
                case SystemLanguage.Italian: return LanguageType.ITALIAN;
                case SystemLanguage.German: return LanguageType.DEUTSCH;
                case SystemLanguage.Japanese: return LanguageType.JAPANESE;
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                // Every Chinese variant maps to the single CHINESE column.
                case SystemLanguage.ChineseTraditional: return LanguageType.CHINESE;
                case SystemLanguage.Russian: return LanguageType.RUSSIAN;
                case SystemLanguage.Portuguese: return LanguageType.PORTUGUESEBRAZIL;
                case SystemLanguage.Basque: return LanguageType.BASQUE;
                case SystemLanguage.Turkish: return LanguageType.TURKISH;
                // Any system language not listed here falls back to English.
                default: return LanguageType.ENGLISH;
            }
        }
        #endregion

        #region SUBSCRIBERS
        public void Subscribe(Action function)
        {
            if (function != null)
            {
                // Duplicates are kept, so a function added twice is called twice per language
                // change.
                subscribers.Add(function);
            }
        }

        public void Unsubscribe(Action function)
        {
            // List.Remove takes out only the first matching delegate, so a twice-added function
            // needs two calls.
            subscribers.Remove(function);
        }
        #endregion

        #region CSV
        // Header row "KEY,ENGLISH,SPANISH,..." (LanguageType names); then one row per key with its text in each language.
        private bool ReadStrings(string csvText, LanguageType language)
        {
            List<List<string>> rows = ParseCsv(csvText);
            if (rows.Count == 0)
            {
                return false;
            }

            List<string> header = rows[0];
            List<LanguageType> supported = new List<LanguageType>();
            int column = -1;
            // Column 0 holds the keys and is skipped.
            for (int c = 1; c < header.Count; c++)
            {
                LanguageType columnLanguage;
                string name = header[c].Trim();
                // The letter check rejects numeric headers such as "3", which Enum.TryParse would
                // otherwise accept as enum values; NONE and MAX are not accepted as columns.
                if (name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, out columnLanguage)
                    && columnLanguage != LanguageType.NONE && columnLanguage != LanguageType.MAX)
                {
                    supported.Add(columnLanguage);
                    if (columnLanguage == language)
                    {
                        // If a language heads two columns, the later one is used.
                        column = c;
                    }
                }
            }
            languagesSupported = supported.ToArray();
            if (column < 0)
            {
                return false;
            }

            strings.Clear();
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                // A blank line parses as a row with one empty field and is skipped here.
                if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
                {
                    continue;
                }
                // Short rows yield empty text, and empty cells fall back to column 1: with header
                // "KEY,ENGLISH,SPANISH" and row "HELLO,Hello,", Spanish gives "Hello".
                string value = column < row.Count ? row[column] : string.Empty;
                if (value.Length == 0 && row.Count > 1)
                {
                    value = row[1];
                }
                // Keys are trimmed but values are not; a repeated key keeps the later row's text.
                strings[row[0].Trim()] = value;
            }
            return true;
        }

        /// <summary>
        /// Splits text into rows of fields: commas separate fields outside quotes, a doubled quote
        /// inside quotes becomes one quote character, line breaks inside quotes stay in the field,
        /// and \r\n, \r or \n end a row.
        /// </summary>
        private static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool inQuotes = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inQuotes)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else if (c == '"')
                {
                    // A quote in the middle of a field keeps appending to that field: a"b,c" reads
                    // as the single field ab,c.
                    inQuotes = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Length = 0;
                }
                else if (c == '\n' || c == '\r')
                {
                    // \r\n is consumed as one break so it does not produce an extra empty row.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\uFEFF')
                {
                    field.Append(c);
                }
            }

            // Adds a last row that has no line break after it; text ending in a line break adds no
            // empty row.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
        #endregion
    }
}
