/*
 * Decides where one settings button sits, either in the grid layout or in a separate last-line
 * container, based on the platform, whether the no-ads purchase exists, and an inspector flag for
 * an odd total button count. Refresh runs each time the object is enabled and again whenever the
 * ads manager raises its ads-disabled event. Awake subscribes to that event and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
    public class SettingsLayout : MonoBehaviour
    {
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("_creditsButton")] Transform _lastButtonToCenter = null;
        [SerializeField] Transform _gridLayout = null;
        [SerializeField] Transform _lastLine = null;
        [SerializeField] bool _isTotalButtonCountOdd = false;

        bool _isIphone = false;


        private void Awake()
        {
            _isIphone = Application.platform == RuntimePlatform.IPhonePlayer;
            AdsManager.instance.onAdsDisabled += Refresh;
        }

        private void OnDestroy()
        {
            AdsManager.instance.onAdsDisabled -= Refresh;
        }

        private void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            bool _mustChange = false;
            // The purchase check is flipped between platforms: on iPhone the button moves while
            // no-ads is not owned, elsewhere only once it is owned. In both cases it moves only
            // when the odd-count flag is set.
            if(_isIphone)
            {
                _mustChange = !AdsManager.instance.hasBoughtNoAds && _isTotalButtonCountOdd;
            }
            else
            {
                _mustChange = AdsManager.instance.hasBoughtNoAds && _isTotalButtonCountOdd;
            }

            if (_mustChange)
            {
                _lastButtonToCenter.SetParent(_lastLine);
            }
            else
            {
                _lastButtonToCenter.SetParent(_gridLayout);
                // On the way back into the grid, the button takes the sibling index that the
                // last-line container currently has.
                _lastButtonToCenter.SetSiblingIndex(_lastLine.GetSiblingIndex());
            }
        }
    }
}
