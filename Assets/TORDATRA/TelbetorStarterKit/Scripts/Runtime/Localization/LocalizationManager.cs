using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public sealed class LocalizationManager : SingletonMB<LocalizationManager>
    {
        [SerializeField]
        private TextAsset _csv;

        [SerializeField]
        private bool _canChangeLanguage;

        [SerializeField]
        private string _defaultLanguageCode = "en";

        [SerializeField]
        private Language[] _supportedLanguages;

        public event Action<string> onLanguageChanged;

        /// <summary>
        /// Current language of the game. Use ChangeLanguage to set new language.
        /// </summary>
        public string language
        {
            get;
            private set;
        }

        private Dictionary<int, string> _localizedStrings = new Dictionary<int, string>();

        /// <summary>
        /// Parse CSV files and set the default language
        /// </summary>
        protected override void OnAwake()
        {
            language = GetDefaultLanguage();

            ChangeLanguage(language);

            // When language switching is disabled, the CSV asset is released after this first
            // parse.
            if (!_canChangeLanguage)
            {
                Resources.UnloadAsset(_csv);
            }
        }

        private void ChangeLanguage(string language)
        {
            this.language = language;
            CsvParser.ParseLocalizationCSV(_csv.text, language, ref _localizedStrings, true, 300);

            if (onLanguageChanged != null)
            {
                onLanguageChanged(language);
            }
        }

        /// <summary>
        /// First checks the supported languages against the system language, and the first match
        /// wins. With no list at all, "en" is returned rather than _defaultLanguageCode.
        /// </summary>
        private string GetDefaultLanguage()
        {
            if (_supportedLanguages == null)
            {
                return "en";
            }

            var systemLanguage = Application.systemLanguage;

            foreach (var language in _supportedLanguages)
            {
                if (language.systemLanguage == systemLanguage)
                {
                    return language.languageCode;
                }
            }

            return _defaultLanguageCode;
        }

        /// <summary>
        /// Get the localized string for given Id
        /// </summary>
        /// <param name="id">Id of the localized string</param>
        /// <returns>Returns the localized string</returns>
        public string GetLocalizedString(LocalizationKey id)
        {
            return GetLocalizedString((int)id);
        }

        /// <summary>
        /// Get the localized string for given Id
        /// </summary>
        /// <param name="id">Id of the localized string</param>
        /// <returns>Returns the localized string</returns>
        public string GetLocalizedString(int id)
        {
            if (_localizedStrings.ContainsKey(id))
            {
                return _localizedStrings[id];
            }
            else
            {
                return null;
            }
        }
    }
}
