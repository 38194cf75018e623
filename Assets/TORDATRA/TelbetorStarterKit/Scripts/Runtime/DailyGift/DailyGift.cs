using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A daily reward cycle kept in PlayerPrefs. The step indexes _dailyGiftRewards and returns to
    /// 0 when a day is missed.
    /// </summary>
    [System.Serializable]
    public sealed class DailyGift
    {
        //---------------------------------------------------------------------
        // Constants
        //---------------------------------------------------------------------

        private const string FIRST_SESSION_KEY = "isFirstSession";
        private const string LAST_SESSION_KEY = "lastSessionDate";
        private const string REWARD_STEP_KEY = "dailyRewardStep";
        private const string HAS_REWARD_KEY = "hasReward";

        //---------------------------------------------------------------------
        // Inspector Variables
        //---------------------------------------------------------------------

        [SerializeField] private DailyGiftReward[] _dailyGiftRewards;

        //---------------------------------------------------------------------
        // Member Variables
        //---------------------------------------------------------------------

        private System.DateTime _originDateTime = new System.DateTime(2000, 1, 1, 9, 0, 0, System.DateTimeKind.Local); // Custom date, the beginning of a time for us...

        //---------------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------------

        public DailyGiftReward[] dailyGiftRewards { get { return _dailyGiftRewards; } }

        /// <summary>
        /// Used as the array index in GiveReward, so it must stay below _dailyGiftRewards.Length.
        /// </summary>
        public int currentStep { get; private set; }

        //---------------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------------

        /// <summary>
        /// This function is called to set (or not) if the player has the reward for today.
        /// </summary>
        public void HasReward(bool value)
        {
            if (value == true)
            {
                // Stored as 1 or 0, without calling PlayerPrefs.Save.
                PlayerPrefs.SetInt(HAS_REWARD_KEY, 1);
            }
            else
            {
                PlayerPrefs.SetInt(HAS_REWARD_KEY, 0);
            }

        }

        /// <summary>
        /// This function is called to get if the player has the reward for today.
        /// </summary>
        public bool HasReward()
        {
            // A missing key reads as no reward.
            if (!PlayerPrefs.HasKey(HAS_REWARD_KEY))
            {
                return false;
            }

            int hasReward = PlayerPrefs.GetInt(HAS_REWARD_KEY);

            if (hasReward == 1)
            {
                return true;
            }

            return false;
        }

        // -----------

        /// <summary>
        /// This function is called to check if that's the first time the player starts the game.
        /// </summary>
        public bool IsFirstSession()
        {
            bool isFirstSession = true;

            if (PlayerPrefs.HasKey(FIRST_SESSION_KEY) == true
                && PlayerPrefs.GetInt(FIRST_SESSION_KEY) == 1)
            {
                isFirstSession = false;
            }

            return isFirstSession;
        }

        /// <summary>
        /// This function is called at the beginning of the session.
        /// After calling this function, you can start to verify if the player has some daily rewards.
        /// </summary>
        public void CheckUpdate()
        {
            if (!PlayerPrefs.HasKey(FIRST_SESSION_KEY))
            {
                // Written on the first CheckUpdate only; IsFirstSession returns true until then.
                PlayerPrefs.SetInt(FIRST_SESSION_KEY, 1);
            }

            
            // Day counts mean 0 for the same day, 1 for the next day, and more than 1 for missed
            // days.
            int daysSinceLastSession = GetDaysSinceLastSession();

            // A reward still pending from earlier is kept; only a missed day resets its step. A
            // missing key reads as 0 here.
            if(PlayerPrefs.GetInt(HAS_REWARD_KEY) == 1)
            {
                // Reset reward if needed
                this.currentStep = GetCurrentRewardStep();

                if (daysSinceLastSession > 1)
                {
                    ResetRewards();
                    this.currentStep = 0;
                }
                
                return;
            }
            else if (daysSinceLastSession < 1)
            {
                // Same day: no new reward.
                return;
            }

            this.currentStep = GetCurrentRewardStep();

            if (daysSinceLastSession > 1)
            {
                ResetRewards();
                this.currentStep = 0;
            }

            // A new day makes a reward claimable.
            HasReward(true);
        }

        /// <summary>
        /// Call this method to enable the daily gift after being certain that it is a new day.
        /// Note that you still need to call UpdateLastSessionDate() to actualize the last session's date!
        /// </summary>
        public void EnableDailyGift()
        {
            // This does not check that a day has passed; the caller must.
            int daysSinceLastSession = GetDaysSinceLastSession();
            this.currentStep = GetCurrentRewardStep();

            if (daysSinceLastSession > 1)
            {
                ResetRewards();
                this.currentStep = 0;
            }
            
            HasReward(true);
        }

        /// <summary>
        /// This function will first compare the last dates with today.
        /// If it is a new session, activate the daily gift.
        /// If it's not even a day of difference, verify if the user don't have any days of miss.
        /// /!\ Can't be called when the game is paused! Only in "Resume".
        /// </summary>
        public void RegularUpdateDailyGift()
        {
            int daysSinceLastSession = GetDaysSinceLastSession();

            // If it's not the same day
            if (daysSinceLastSession > 1)
            {
                // You miss one/some day(s)
                ResetRewards();
                this.currentStep = 0;
            }
            
            // Exactly one day keeps the step. More than one has already reset it, and
            // EnableDailyGift repeats that reset.
            if (daysSinceLastSession >= 1)
            {
                // New day, activate the daily gift
                EnableDailyGift();
            }
            
            // No changes
        }

        /// <summary>
        /// This function is called to give the reward.
        /// Don't forget to call UpdateLastSessionDate()!
        /// </summary>
        public void GiveReward()
        {
            if (!HasReward())
            {
                Debug.LogError("The player shouldn't get any reward right now.");
                return;
            }

            // The reward receives its own step index.
            _dailyGiftRewards[currentStep].GiveReward(currentStep);

            // Advances the step, stamps today, then clears the flag, so the reward cannot be
            // claimed twice on the same day.
            IncrementRewardStep();
            UpdateLastSessionDate();
            HasReward(false);
        }

        /// <summary>
        /// This function is called to get the daily mission ID depending on a custom date configured.
        /// </summary>
        private int GetDailyMissionID()
        {
            System.DateTime currentTime = System.DateTime.Now;

            // Whole days since the origin at 9:00 local time, truncated, so days roll over at
            // 9:00. For example, one minute short of a full day still counts as 0.
            return Mathf.Abs((int)(_originDateTime - currentTime).TotalDays);
        }

        /// <summary>
        /// This function is called to update the last date.
        /// </summary>
        private void UpdateLastSessionDate()
        {
            // Stores the day number, not a date.
            PlayerPrefs.SetInt(LAST_SESSION_KEY, GetDailyMissionID());
        }

        /// <summary>
        /// This function is called to get days since last session as int.
        /// Days between the last session (stored as int) and the current day (as int).
        /// </summary>
        public int GetDaysSinceLastSession()
        {
            int dailyMissionID = GetDailyMissionID();
            // With no stored day the default is yesterday, so the first session counts as a new
            // day (difference 1).
            int lastSessionID = PlayerPrefs.GetInt(LAST_SESSION_KEY, dailyMissionID - 1);
            int daysDifference = dailyMissionID - lastSessionID; // Number of days between the last session and today

            return daysDifference;
        }

        /// <summary>
        /// This function is called to get the time difference between the beginning
        /// of the next day and the current Date
        /// </summary>
        private System.TimeSpan GetTimeBeforeNextDay()
        {
            System.DateTime currentTime = System.DateTime.Now;

            int daysSinceOriginDate = Mathf.Abs((int)(_originDateTime - currentTime).TotalDays);

            // The next 9:00 local boundary. At 10:00 local time this is 23 hours away.
            System.DateTime dateOfNextDay = _originDateTime.AddDays(daysSinceOriginDate + 1);
            return dateOfNextDay.Subtract(currentTime);
        }

        /// <summary>
        /// This function is called to get the time remaining as timespan before the player can have the next daily gift.
        /// </summary>
        public System.TimeSpan GetTimeSpanUntilNextReward()
        {
            if (!HasReward())
            {
                return GetTimeBeforeNextDay();
            }

            // Zero while a reward is waiting to be claimed.
            return System.TimeSpan.Zero;
        }

        // ---- Rewards

        /// <summary>
        /// This function is called to get the step of the reward (made from the toggles).
        /// </summary>
        public int GetCurrentRewardStep()
        {
            if (!PlayerPrefs.HasKey(REWARD_STEP_KEY))
            {
                // A missing key is created with step 0.
                PlayerPrefs.SetInt(REWARD_STEP_KEY, 0);
                return 0;
            }

            return PlayerPrefs.GetInt(REWARD_STEP_KEY);
        }

        /// <summary>
        /// This function is called to increment the step of the reward (made from the toggles).
        /// </summary>
        private void IncrementRewardStep()
        {
            if (!PlayerPrefs.HasKey(REWARD_STEP_KEY))
            {
                PlayerPrefs.SetInt(REWARD_STEP_KEY, 0);
            }

            int currentStep = PlayerPrefs.GetInt(REWARD_STEP_KEY);

            currentStep++;

            // Wraps after the last reward; with 7 rewards, step 6 goes to 0.
            if (currentStep >= _dailyGiftRewards.Length)
            {
                currentStep = 0;
            }

            PlayerPrefs.SetInt(REWARD_STEP_KEY, currentStep);
        }

        /// <summary>
        /// This function is called to reset the rewards, it will set the toggle to 0.
        /// </summary>
        private void ResetRewards()
        {
            PlayerPrefs.SetInt(REWARD_STEP_KEY, 0);
        }
    }
}
