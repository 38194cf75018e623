/*
 * Works out the player's GDPR situation at startup and broadcasts consent through onGdprConsent,
 * which AdsManager waits on before starting the ad SDK. When either PlayerPrefs key is missing, it
 * asks TelbetorPromo whether the country is under GDPR and stores that. Then it either forwards
 * the opt-in directly or raises onShowGdprPopup so the UI can ask. Later runs forward the opt-in
 * straight away. Answers from the popup arrive through TelbetorMessageHandler.onIsGdpr. Calls to
 * the square and GDPR-window methods are dropped in builds without UNITY_IOS.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

namespace TORDATRA.TelbetorStarterKit
{
    public class TelbetorSdkManager : SingletonMB<TelbetorSdkManager>
    {
        public static event Action<bool> onGdprConsent;
        public static event Action onShowGdprPopup;

        /// <summary>
        /// Only the presence of the consent key matters. It is set to 1 on the first answer
        /// whatever the choice, so it records that a decision was made.
        /// </summary>
        const string GDPR_COUNTRY_KEY = "gdpr_country", GDPR_CONSENT_KEY = "gdpr_consent";

        [SerializeField]
        bool _fetchSquareOnAwake;

        public static bool isGdprCountry
        {
            get
            {
                // Defaults to 1, so a player counts as in a GDPR country until a value is stored.
                return PlayerPrefs.GetInt(GDPR_COUNTRY_KEY, 1) == 1;
            }
        }
        public bool isShowingGdprPopup { get; private set; }

        protected override void OnAwake()
        {
            TelbetorMessageHandler.Create();
            TelbetorMessageHandler.onIsGdpr += GdprOptin;

            isShowingGdprPopup = false;
        }

        void Start()
        {
            bool adsDisabled = AdsManager.instance.IsAdsDisabled();

			// On a fresh install neither key exists. A GDPR country without consent raises the
			// popup, and this repeats on each launch until an answer sets the consent key.
			if (!PlayerPrefs.HasKey(GDPR_COUNTRY_KEY) || !PlayerPrefs.HasKey(GDPR_CONSENT_KEY))
            {
                TelbetorPromo.RequestTelbetorPromo();

				bool telbetorCountryGdpr = TelbetorPromo.IsTelbetorCountryGdpr();

				PlayerPrefs.SetInt(GDPR_COUNTRY_KEY, telbetorCountryGdpr ? 1 : 0);
				PlayerPrefs.Save();

				if (!telbetorCountryGdpr)
				{
					// Outside GDPR countries no popup is shown, and the opt-in from TelbetorPromo
					// is forwarded at once.
					GdprOptin(TelbetorPromo.IsTelbetorGdprOptin());
				}
				else if (!PlayerPrefs.HasKey(GDPR_CONSENT_KEY))
				{
                    isShowingGdprPopup = true;
                    if (onShowGdprPopup != null)
                        onShowGdprPopup();
				}
            }
            else
            {
                // On returning runs the promo request is skipped when ads are disabled, but
                // consent is still forwarded.
                if(!adsDisabled)
                    TelbetorPromo.RequestTelbetorPromo();
                
                GdprOptin(TelbetorPromo.IsTelbetorGdprOptin());
            }

            if(_fetchSquareOnAwake && !adsDisabled)
                TelbetorPromo.FetchTelbetorSquare();
        }

        /// <summary>
        /// Runs from Start or from the native message, and each call raises onGdprConsent.
        /// </summary>
        void GdprOptin(bool optin)
        {
            if (!PlayerPrefs.HasKey(GDPR_CONSENT_KEY)) {

                PlayerPrefs.SetInt(GDPR_CONSENT_KEY, 1);
                PlayerPrefs.Save();
            }

            isShowingGdprPopup = false;
            if(onGdprConsent != null)
                onGdprConsent(optin);
        }


        #region iOS Square
        [System.Diagnostics.Conditional("UNITY_IOS")]
        public void FetchSquare() {
            TelbetorPromo.FetchTelbetorSquare();
        }

        [System.Diagnostics.Conditional("UNITY_IOS")]
        public void ShowSquare(Vector2 position) {

            // if ad disabled do not show square 
            if(AdsManager.instance.IsAdsDisabled())
                return;

            float posX = position.x;
            // Unity screen positions count y from the bottom; the value is flipped, so y 100 on a
            // 1920-high screen becomes 1820.
            float posY = Screen.height - position.y;

            TelbetorPromo.ShowTelbetorSquare(posX, posY);
        }

        [System.Diagnostics.Conditional("UNITY_IOS")]
        public void HideSquare(bool fetch = true) {

            TelbetorPromo.RemoveTelbetorSquare();
            if(fetch)
                TelbetorPromo.FetchTelbetorSquare();
        }

        [System.Diagnostics.Conditional("UNITY_IOS")]
        public void ShowGdprPopup() {

            TelbetorPromo.OpenTelbetorGdprWindow();
            isShowingGdprPopup = true;

            if (onShowGdprPopup != null)
            {
                onShowGdprPopup();
            }
        }
        #endregion
    }
}
