/*
 * Button that passes the stats manager's current score to the virality manager's Share when
 * clicked.
 */
namespace TORDATRA.TelbetorStarterKit
{
    using UnityEngine;

    public class ShareButton : ButtonController
    {
        #region Protected methods
        protected override void Awake()
        {
            base.Awake();
            _button.onClick.AddListener(() =>
            {
                SingletonMB<ViralityManager>.instance.Share(SingletonMB<StatsManager>.instance.currentScore);
            });
        }
        #endregion
    }
}
