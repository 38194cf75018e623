using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A language supported by the game: the system language it answers and its column in the localization CSV.
    /// </summary>
    [Serializable]
    public class Language
    {
        public SystemLanguage systemLanguage;
        /// <summary>
        /// Must equal a CSV header cell after trimming; case counts.
        /// </summary>
        public string languageCode;
    }
}
