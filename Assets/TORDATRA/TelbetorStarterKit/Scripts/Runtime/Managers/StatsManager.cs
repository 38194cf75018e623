/*
 * Holds the session score, best score and currency, and raises a static event with the new value
 * whenever score or currency changes. Score lives only in memory and is reset in OnAwake. Best
 * score reads and writes PlayerPrefs directly on every access. Currency is loaded from PlayerPrefs
 * once in OnAwake and written back only by SaveCurrency.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class StatsManager : SingletonMB<StatsManager>
    {
        // ---------------------------------------------------------------------
        // Events
        // ---------------------------------------------------------------------

        public static event Action<int> onScoreChanged;
        public static event Action<int> onCurrencyChanged;

        // ---------------------------------------------------------------------
        // Properties
        // ---------------------------------------------------------------------

        public int currentScore { get; private set; }

        public int bestScore
        {
            get
            {
                return PlayerPrefs.GetInt("bestScore", 0);
            }
            private set
            {
                PlayerPrefs.SetInt("bestScore", value);
            }
        }

        public int currency { get; private set; }

        // ---------------------------------------------------------------------
        // Member Variables
        // ---------------------------------------------------------------------

        public bool preventDisplayUpdate;
        /// <summary>
        /// Used only as the default in OnAwake, when no "currency" key has been saved yet.
        /// </summary>
        [SerializeField] private int _startCurrencyAmount;

        // ---------------------------------------------------------------------
        // Methods
        // ---------------------------------------------------------------------

        protected override void OnAwake()
        {
            currentScore = 0;
            currency = PlayerPrefs.GetInt("currency", _startCurrencyAmount);
        }

        public void SaveCurrency()
        {
            PlayerPrefs.SetInt("currency", currency);
            PlayerPrefs.Save();
        }

        public void ResetCurrentScore()
        {
            currentScore = 0;
            InvokeScoreEvent(0);
        }

        public void AddScore(int score = 1)
        {
            currentScore += score;
            InvokeScoreEvent(currentScore);
        }
        
        public void SetScore(int score)
        {
            currentScore = score;
            InvokeScoreEvent(currentScore);
        }

        public void AddCurrency(int amount = 1, bool shouldPreventUpdateDisplay = false)
        {
            // The flag is overwritten on every call, so a later call with the default false clears
            // it; it is set before the event fires, so handlers can read it to tell this change
            // apart from ordinary ones.
            preventDisplayUpdate = shouldPreventUpdateDisplay;
            currency += amount;
            InvokeCurrencyEvent(currency);
        }

        /// <summary>
        /// Only a strictly higher score counts: with best 10, a current score of 12 stores 12 and
        /// returns true, while 10 returns false.
        /// </summary>
        public bool UpdateBestScore()
        {
            if (currentScore > bestScore)
            {
                bestScore = currentScore;
                return true;
            }
            
            return false;
        }

        private void InvokeScoreEvent(int newScore)
        {
            if (onScoreChanged != null)
            {
                onScoreChanged.Invoke(newScore);
            }
        }

        private void InvokeCurrencyEvent(int newCurrency)
        {
            if (onCurrencyChanged != null)
            {
                onCurrencyChanged.Invoke(newCurrency);
            }
        }
        
        // ---------------------------------------------------------------------
        // Unity Methods
        // ---------------------------------------------------------------------

        private void OnApplicationPause(bool pause)
        {
            // Unity sends this with true on pause and false on resume, and currency is saved in
            // both cases.
            SaveCurrency();
        }
    }
}
