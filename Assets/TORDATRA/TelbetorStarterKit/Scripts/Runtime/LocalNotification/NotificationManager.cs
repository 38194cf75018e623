/*
 * Schedules and cancels Android local notifications by calling static methods of a Java class
 * through AndroidJavaClass. Send draws a random ID that is not in the caller's list and fills a
 * NotificationParams. SendCustom rejects delays that are not positive, converts the delay to
 * milliseconds and hands it to SendNotification. SendNotification packs the fixed argument array
 * for the Java call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings for one notification; Sound, Vibrate and Light default to true.
/// </summary>
public class NotificationParams
{
	public int Id;
	public TimeSpan Delay;
	public string Title;
	public string Message;
	public string Ticker;
	public Color32 SmallIconColor;
	public bool Sound = true;
	public bool Vibrate = true;
	public bool Light = true;
	public string LargeIcon;
}

public static class NotificationManager
{

    private const string FULL_CLASS_NAME = "com.valdemex.mobile.NotificationController";
    private const bool SOUND = true;
    private const bool VIBRATE = true;
    private const bool LIGHT = true;
    private const string ICON_NAME = "app_icon";

    /// <summary>
    /// Passed as the vibration timing in milliseconds when vibrate is set; otherwise an empty array
    /// is sent.
    /// </summary>
    private static readonly long[] VIBRATION_PATTERN = { 300, 300, 300, 300 };

	private static bool _intitialized = false;

	private static string bundleIdentifier
	{
		get { return Application.identifier; }
	}

	public static void Init()
	{
		if (_intitialized)
			return;
 
		_intitialized = true;
	}

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so IDs fall in 0 to int.MaxValue - 1. After
    /// 1000 forbidden draws the last one is used anyway. Returns the ID, or -1 when the delay is
    /// not positive.
    /// </summary>
    public static int Send(TimeSpan delay, string title, string message, Color32 smallIconColor, bool useAppIcon,
        List<int> forbiddenIDs)
    {
        // Be sure to have a unique ID for new notification
        var notifID = UnityEngine.Random.Range(0, int.MaxValue);
        int idCount = 1000;
        if(forbiddenIDs != null)
        {
            while (forbiddenIDs.Contains(notifID) && idCount > 0)
            {
                notifID = UnityEngine.Random.Range(0, int.MaxValue);
                idCount--;
            }
        }

        string icon = string.Empty;
        if (useAppIcon)
            icon = ICON_NAME;

        return SendCustom(new NotificationParams
        {
            Id = notifID,
            Delay = delay,
            Title = title,
            Message = message,
            Ticker = message,
            Sound = SOUND,
            Vibrate = VIBRATE,
            Light = LIGHT,
            SmallIconColor = smallIconColor,
            LargeIcon = icon
        });
    }

    private static int SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null,
        string channel = "default", params Action[] actions)
    {
        // A Java class handle is created for each call and released with Dispose right after use.
        AndroidJavaClass notifClass = new AndroidJavaClass(FULL_CLASS_NAME);
        if (notifClass != null)
        {
            // Arguments are matched to the Java method by position. The colour is packed as
            // 0xRRGGBB with alpha dropped, so (10,120,200) gives 655360 + 30720 + 200 = 686280.
            notifClass.CallStatic(
                "ScheduleNotification",
                new object[]
                {
                    id, // identifier
                    channel, // channel id
                    title, // title
                    message, // description / message
                    delayMs,
                    0L, // repeat interval, 0 means no repetition
                    "anp_icon",
                    (bgColor.r << 16) | (bgColor.g << 8) | bgColor.b, // RGB color
                    true, // show stopwatch instead of chronometer
                    string.Empty, // image url
                    message, // ticker
                    sound, // sound
                    vibrate ? VIBRATION_PATTERN : new long[0], // vibration milliseconds
                    lights, // set light
                    soundName ?? string.Empty, // sound name
                    bigIcon, // big icon name
                    string.Empty // class name
                });
            notifClass.Dispose();
        }
        return id;
    }


	public static int SendCustom(NotificationParams notificationParams)
	{
	    // Any positive delay passes, so 30 seconds (0.5 minutes) is scheduled; zero or negative
	    // returns -1 and nothing is scheduled.
	    if (notificationParams.Delay.TotalMinutes <= 0.0)
	    {
	        return -1;
	    }
        // Milliseconds are truncated to a long; no custom sound is given and the "default" channel
        // is used.
        SendNotification(notificationParams.Id, (long)notificationParams.Delay.TotalMilliseconds, notificationParams.Title, notificationParams.Message,
            notificationParams.SmallIconColor, notificationParams.Sound, notificationParams.Vibrate, notificationParams.Light, notificationParams.LargeIcon, null, "default");
		return notificationParams.Id;
	}

	/// <summary>
	/// Cancels everything scheduled through the Java class, not only IDs returned by Send.
	/// </summary>
	public static void CancelAllNotifications()
    {
        AndroidJavaClass notifClass = new AndroidJavaClass(FULL_CLASS_NAME);
        if (notifClass != null)
        {
            notifClass.CallStatic("CancelLocalNotifications");
            notifClass.Dispose();
        }
	}


    private static string GetSmallIconName()
	{
        return "anp_icon";
	}
}
