/*
 * Daily gift popup that refreshes its gift data on initialization and queues itself for the next
 * frame when a reward is waiting. On show it fills each day's item. Pressing the main button
 * raises onReward with the claimed item, but only when no reward is still pending afterwards.
 */
using System;
using System.Collections;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class SGDailyGiftPopup : DailyGiftPopup
{
    public static event Action<SGDailyGiftItem> onReward;

    [SerializeField]
    private DailyGift _dailyGiftData;

    protected override void OnInitialize()
    {
        _dailyGiftData.CheckUpdate();
        SetDailyGiftData(_dailyGiftData);
        LocalNotificationManager.SetDataDailyReward(_dailyGiftData);

        if (_dailyGift.HasReward())
        {
            // The views are set up in this frame: the gift is shown at the next one
            MainProcess.instance.StartCoroutine(QueueNextFrame());
        }
    }

    private IEnumerator QueueNextFrame()
    {
        yield return null;
        PopupView.QueuePopup(this);
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Steps are zero-based and days one-based, so step 0 is day 1.
        int currentDayReward = _dailyGift.GetCurrentRewardStep() + 1;
        TimeSpan timeSpanUntilReward = _dailyGift.GetTimeSpanUntilNextReward();
        for (int i = 0; i < _items.Length; i++)
        {
            // Items and rewards share indices; each item gets its own day, the current day and the
            // wait until the next reward.
            _items[i].SetParameters(i + 1, _dailyGift.dailyGiftRewards[i], currentDayReward, timeSpanUntilReward);
        }
    }

    public override void OnMainButtonPressed()
    {
        if (!_dailyGift.HasReward())
        {
            return;
        }

        // Read before the base handler runs, so the item is the one for the step current at the
        // press.
        SGDailyGiftItem item = (SGDailyGiftItem)_items[_dailyGift.GetCurrentRewardStep()];
        base.OnMainButtonPressed();

        if (!_dailyGift.HasReward())
        {
            onReward?.Invoke(item);
        }
    }
}
