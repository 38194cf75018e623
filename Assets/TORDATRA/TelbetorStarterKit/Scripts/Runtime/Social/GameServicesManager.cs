using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace TORDATRA.TelbetorStarterKit
{
    public class GameServicesManager : SingletonMB<GameServicesManager>
    {
        [SerializeField] private Leaderboard[] _leaderboards;

        [Tooltip("Name of the leaderboard to report on sign-in.")]
        [SerializeField] private string _autoReportLeaderboardName;

        [SerializeField] private BaseGpgsAdapter _gpgsAdapter;

        [SerializeField] private bool _signInOnAwake;

        private Dictionary<string, string> _leaderboardIds;

        public bool isConnected { get; private set; }
        public bool isConnecting { get; private set; }

        protected override void OnAwake()
        {
            Debug.Log("qq  OnAwake");
            isConnected = false;
            isConnecting = false;

            _leaderboardIds = new Dictionary<string, string>();

            if (Application.platform == RuntimePlatform.Android)
            {
                foreach (Leaderboard leaderboard in _leaderboards)
                {
                    _leaderboardIds.Add(leaderboard.name, leaderboard.gpgsId);
                }
            }
            else
            {
                foreach (Leaderboard leaderboard in _leaderboards)
                {
                    _leaderboardIds.Add(leaderboard.name, String.Format("{0}.{1}", Application.identifier, leaderboard.gameCenterId));
                }
            }

            if (_signInOnAwake)
                SignInToGameAccount();
        }

        private void SignInToGameAccount()
        {
#if UNITY_ANDROID
            _gpgsAdapter.InitGpgs();
#endif

            if (Social.localUser.authenticated && isConnected)
            {
                OnSocialConnected();
                isConnecting = false;
            }
            else
            {
                isConnecting = true;
                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        OnSocialConnected();
                    }
                    else
                    {
                        if (Social.localUser.authenticated)
                        {
                            OnSocialConnected();
                        }
                    }

                    isConnecting = false;
                });
            }
        }

        private void OnSocialConnected()
        {
            isConnecting = false;
            isConnected = true;

            int bestScore = SingletonMB<StatsManager>.instance.bestScore;
            if (bestScore > 0 && !String.IsNullOrEmpty(_autoReportLeaderboardName))
            {
                ReportScore(_autoReportLeaderboardName, bestScore);
            }
        }

        public void ReportScore(string leaderboard, long score)
        {
            if (isConnected)
            {
                if (_leaderboardIds.ContainsKey(leaderboard))
                {
                    Social.ReportScore(score, _leaderboardIds[leaderboard], OnScoreReported);
                }
                else
                {
                    Debug.LogError("No key " + leaderboard + " in " + _leaderboardIds.Count);
                    foreach (string key in _leaderboardIds.Keys)
                    {
                        Debug.LogError("Key existant : " + key);
                    }
                }
            }
        }

        private void OnScoreReported(bool result)
        {
            if (!result)
            {
                Debug.LogError("Could not report score.");
            }
        }
    }
}
