/*
 * xUnit tests for the game's services, run through the same harness: ads and the rewarded-video
 * callback, interstitial timing and remove-ads, GDPR consent, localization, local notifications,
 * leaderboard, sharing and social links, the settings popup, page navigation with the back key,
 * delegates left on destroyed views, the Android custom API bridge, and save-me. Results are read
 * from the calls and counters the harness records, such as AndroidJavaObject.calls, the Heyzap
 * shown counts, Social.reportedScores and Host.OpenedUrls. The static properties read the
 * singletons again on each use, so they follow each Game.Start.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Heyzap;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class ServicesTests
{
	static AdsManager Ads => AdsManager.instance;
	static SpinnyGunMode Mode => MainProcess.instance.GetMode<SpinnyGunMode>();
	static PageView Pages => ViewManager.instance.GetView<PageView>();
	static PopupView Popups => ViewManager.instance.GetView<PopupView>();
	/// <summary>
	/// Reads the private index of the open page. The home page is 2, the guns page is 0.
	/// </summary>
	static int Page => Host.Get<int>(Pages, "_lastPageIndex");

	// Touches until the run ends (shots that miss run the gun dry).
	static void PlayToGameOver()
	{
		Assert.True(Scene.Click("Play"));
		Host.Run(2f);
		// At most 300 touches 0.3 seconds apart, so about 90 simulated seconds, before asserting
		// that the run ended.
		for (int i = 0; i < 300 && Mode.isPlaying; i++) { Host.Touch(Vector2.zero); Host.Run(0.3f); }
		Assert.False(Mode.isPlaying);
	}

	[Fact]
	public void Ads_show_rewarded_videos_and_the_banner()
	{
		Game.Start();
		Ads.FetchRewardedVideo();
		bool? rewarded = null;
		Assert.True(Ads.ShowRewardedVideo(success => rewarded = success));
		Assert.Equal(1, HZIncentivizedAd.shownCount);
		// The callback runs during ShowRewardedVideo itself, so rewarded is already set when the
		// assert reads it.
		Assert.True(rewarded);
		Assert.True(Ads.ShowRewardedVideo(success => rewarded = !success)); // the answer came back: the next one is not refused
		Assert.False(rewarded);

		// Keeps the current private static listener so it can be called from the wrapper below and
		// put back afterwards.
		var listener = (AdDisplayListener)typeof(HZIncentivizedAd).GetField("_listener", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		HZIncentivizedAd.SetDisplayListener((state, tag) => { if (state == "show") listener("failed", tag); }); // the network fails to show it
		rewarded = null;
		// The show is still accepted (true), but the callback reports failure.
		Assert.True(Ads.ShowRewardedVideo(success => rewarded = success));
		Assert.False(rewarded);
		// After the failed show the audio volume is back at 1.
		Assert.Equal(1f, AudioListener.volume);
		HZIncentivizedAd.SetDisplayListener(listener);
		Ads.FetchRewardedVideo();
		Assert.True(Ads.ShowRewardedVideo()); // nor after a failure

		PlayToGameOver();
		// One banner is shown during the run that was played.
		Assert.Equal(1, HZBannerAd.shownCount);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void A_boss_kill_shows_an_interstitial_when_the_timer_of_play_time_allows_and_remove_ads_stops_every_ad_but_rewarded_videos()
	{
		Game.Start();
		var rifle = SkinManager.instance.GetSkin<SkinData>("Rifle");
		SkinManager.instance.UnlockSkin(rifle, true);
		SkinManager.instance.SetSelectedSkin(rifle); // ammo for the bosses
		PlayTests.Play();
		while (Mode.currentStage < 6) PlayTests.ShootAtEnemy();
		Host.Run(7f);
		Assert.Equal(1, HZInterstitialAd.shownCount);
		float timer = Ads.interstitialTimer;
		Mode.Pause();
		// Forty paused seconds leave the interstitial timer unchanged, so it only counts play
		// time.
		Host.Run(40f);
		Assert.Equal(timer, Ads.interstitialTimer);
		Mode.Continue();
		while (Mode.currentStage < 11) PlayTests.ShootAtEnemy();
		Host.Run(7f);
		Assert.Equal(1, HZInterstitialAd.shownCount); // the timer had not run out

		// After remove-ads, the timer runs out within 60 seconds, yet the stage 16 boss shows no
		// interstitial.
		Ads.DisableAds(true);
		Host.Run(60f);
		Assert.True(Ads.interstitialTimer <= 0f);
		while (Mode.currentStage < 16) PlayTests.ShootAtEnemy();
		Host.Run(7f);
		Assert.Equal(1, HZInterstitialAd.shownCount);
		// The restart keeps remove-ads, so no banner is shown, while rewarded videos still play.
		Game.Start(keepSave: true);
		Ads.ShowBanner();
		Assert.True(Ads.IsAdsDisabled());
		Assert.Equal(0, HZBannerAd.shownCount);
		Ads.FetchRewardedVideo();
		Assert.True(Ads.ShowRewardedVideo());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Gdpr_consent_from_the_promo_plugin_starts_the_ads()
	{
		Game.Start();
		Assert.True(HeyzapAds.isStarted);
		Assert.True(HeyzapAds.gdprConsent);
		Assert.False(TelbetorSdkManager.isGdprCountry);
		// The promo plugin's "isGdpr" message with "false" withdraws consent.
		Host.SendMessage("TelbetorPromo", "isGdpr", "false");
		Assert.False(HeyzapAds.gdprConsent);

		// A first launch in a GDPR country asks the country, then the player's consent
		PlayerPrefs.DeleteKey("gdpr_country");
		PlayerPrefs.DeleteKey("gdpr_consent");
		TelbetorPromo.countryGdpr = true;
		// Clearing both keys and calling the private Start again replays the first-launch flow:
		// the country is asked first, then the consent popup is shown.
		typeof(TelbetorSdkManager).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(TelbetorSdkManager.instance, null);
		Assert.True(TelbetorSdkManager.isGdprCountry);
		Assert.True(TelbetorSdkManager.instance.isShowingGdprPopup);
		// A "true" answer closes the popup and grants consent.
		Host.SendMessage("TelbetorPromo", "isGdpr", "true");
		Assert.False(TelbetorSdkManager.instance.isShowingGdprPopup);
		Assert.True(HeyzapAds.gdprConsent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void The_system_language_picks_the_texts_and_an_unknown_one_falls_back_to_english()
	{
		try
		{
			Host.SystemLanguage = SystemLanguage.French;
			Game.Start();
			Assert.Contains("Touche pour jouer", Scene.Texts());
			Assert.True(Scene.Click("Settings"));
			Assert.Contains("Paramètres", Scene.Texts());
			Assert.Contains("Activé", Scene.Texts());

			// German has no texts, so the language falls back to "en".
			Host.SystemLanguage = SystemLanguage.German;
			Game.Start();
			Assert.Equal("en", LocalizationManager.instance.language);
			Assert.True(Scene.Click("Settings"));
			Assert.Contains("Settings", Scene.Texts());
			Assert.Contains("Tap to play", Scene.Texts());
			// The None key gives null rather than a text.
			Assert.Null(LocalizationManager.instance.GetLocalizedString(LocalizationKey.None));
		}
		finally { Host.SystemLanguage = SystemLanguage.English; }
	}

	[Fact]
	public void Pausing_the_game_schedules_the_daily_missions_and_gift_notifications_and_resuming_cancels_them()
	{
		Game.Start();
		Host.Pause(true);
		Assert.Equal(new[] { "New daily missions available!" }, Scheduled()); // the gift is waiting: nothing to announce
		Host.Pause(false);
		// Resuming cancels the scheduled notifications through the Java notification controller.
		Assert.Equal("com.valdemex.mobile.NotificationController.CancelLocalNotifications()", AndroidJavaObject.calls.Last());

		Host.PressKey(KeyCode.Escape); // claims the daily gift
		Host.Run(0.1f);
		// Clearing the recorded calls makes Scheduled see only what this second pause schedules.
		AndroidJavaObject.calls.Clear();
		Host.Pause(true);
		Assert.Equal(new[] { "New daily missions available!", "Your daily gift is ready!" }, Scheduled());
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Takes the third comma-separated argument of each recorded schedule call as its message. A
	/// message that contains a comma would be split.
	/// </summary>
	static string[] Scheduled() => AndroidJavaObject.calls.Where(c => c.Contains("NotificationController.ScheduleNotification"))
		.Select(c => c.Split(',')[2]).ToArray();

	[Fact]
	public void The_player_signs_in_at_start_and_the_score_reaches_the_leaderboard_at_game_over()
	{
		Game.Start();
		Assert.True(GameServicesManager.instance.isConnected);
		PlayToGameOver();
		// A single report of the final score under the game's leaderboard id.
		Assert.Equal(new long[] { StatsManager.instance.currentScore }, Social.reportedScores["CgkIspinnygun_score"]);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Share_sends_the_score_and_social_buttons_open_the_pages_and_unlock_the_gun()
	{
		Game.Start();
		// The screenshot is taken first, so the share has an image file to attach.
		ViralityManager.instance.CaptureScreenshot();
		Assert.True(Scene.Click("Share"));
		Assert.Equal(1, PlayerPrefs.GetInt("VIRALITY_Share"));
		Assert.Contains(AndroidJavaObject.calls, c => c.Contains("I scored 0 points in Spinny Gun!"));
		Assert.Contains("android.content.Intent.setAction(android.intent.action.SEND)", AndroidJavaObject.calls);
		Assert.Contains("androidx.core.content.FileProvider.getUriForFile(com.unity3d.player.UnityPlayer.currentActivity,com.telbetor.spinnygun.fileprovider,java.io.File)", AndroidJavaObject.calls);
		Assert.DoesNotContain(AndroidJavaObject.calls, c => c.Contains("file://")); // a content:// URI: a file:// one throws on current Android
		// Deletes the screenshot so that later tests do not find it.
		File.Delete(Path.Combine(Application.persistentDataPath, "spinnygun.png"));

		Assert.True(Scene.Click("Settings"));
		Assert.True(Scene.Click("Facebook"));
		// The settings' social button opens exactly one page.
		Assert.Equal(new[] { "https://www.facebook.com/telbetor" }, Host.OpenedUrls);

		var social = Game.Find<SGSocialItemView>();
		social.data.pool = string.Empty; // a social gun in no gacha pool
		Assert.True(Scene.Click("SGSocialItemView/_button"));
		Assert.Contains("https://www.instagram.com/telbetor", Host.OpenedUrls);
		Assert.False(social.data.isUnlocked);
		// The social gun unlocks only after about two seconds, then becomes the selected skin of
		// its category.
		Host.Run(2.1f);
		Assert.True(social.data.isUnlocked);
		Assert.False(Host.Get<GameObject>(social, "_lock").activeSelf); // the inventory refreshes its card
		Assert.Equal(social.data, SkinManager.instance.GetSelectedSkin(social.data.category));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void The_settings_popup_toggles_sound_music_sfx_and_vibration_lays_out_without_remove_ads_and_links_the_privacy_policy()
	{
		Game.Start();
		Assert.True(Scene.Click("Settings"));
		Assert.Contains("Settings", Scene.Texts());
		var layout = Game.Find<CaldeLin.SettingsLayout>();
		Transform last = Host.Get<Transform>(layout, "_lastButtonToCenter");
		// While the remove-ads button is shown, the last button sits in the grid. After DisableAds
		// it moves to the last line.
		Assert.Equal(Host.Get<Transform>(layout, "_gridLayout"), last.parent);

		// The sound toggle mutes both music and sound effects. The sfx toggle then turns sound
		// effects back on alone.
		Assert.True(Scene.Click("SoundToggle"));
		Assert.True(SoundManager.instance.isMusicMuted && SoundManager.instance.isSfxMuted);
		Assert.True(Scene.Click("SfxToggle"));
		Assert.False(SoundManager.instance.isSfxMuted);
		Assert.True(Scene.Click("VibrationToggle"));
		Assert.False(Vibration.isEnabled);
		Assert.Equal(new[] { "On", "Off" }, new[] { "SfxToggle", "VibrationToggle" }
			.Select(n => Host.Get<Text>(GameObject.Find(n).GetComponent<ToggleButton>(), "_text").text));
		Assert.True(Scene.Click("PrivacyPolicy"));
		Assert.Equal(new[] { "https://www.telbetor.com/privacy" }, Host.OpenedUrls);

		Ads.DisableAds(true);
		Assert.Equal(Host.Get<Transform>(layout, "_lastLine"), last.parent);
		Assert.True(Scene.Click("_mainButton"));
		Host.Frame();
		// The main button closes the popup, and one frame later no SettingsPopup is left.
		Assert.Null(Game.Find<SettingsPopup>());

		// The restart keeps music muted, sound effects on and vibration off.
		Game.Start(keepSave: true);
		Assert.True(SoundManager.instance.isMusicMuted);
		Assert.False(SoundManager.instance.isSfxMuted || Vibration.isEnabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Pages_follow_the_footer_swipes_and_buttons_the_back_key_returns_home_then_asks_to_quit_and_popups_queue()
	{
		Game.Start();
		Assert.True(Pages.isOpen);
		Assert.Equal(2, Page);
		Assert.True(Popups.isOpen); // the daily gift: the back key claims it, then closes the coins popup that follows
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.1f);
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.1f);
		Assert.False(Popups.isOpen);
		// The footer button opens the guns page (index 0) and fires the button's Enter trigger.
		Assert.True(Scene.Click("FooterGuns"));
		Assert.Equal(0, Page);
		Assert.Contains("Enter", GameObject.Find("FooterGuns").GetComponent<Animator>().firedTriggers);

		// A negative swipe moves one page right, to index 1, and a positive one moves back.
		Scene.Swipe(-1f);
		Assert.Equal(1, Page);
		Scene.Swipe(1f);
		Assert.Equal(0, Page);

		// The back key on another page returns home. On the home page it opens the quit prompt.
		Host.PressKey(KeyCode.Escape);
		Host.Frame();
		Assert.Equal(2, Page);
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.1f);
		Assert.Contains("Do you really want to quit?", Scene.Texts());
		// With a popup queued, the back key closes the quit prompt and the queued settings popup
		// opens in its place.
		PopupView.QueuePopup(PopupView.GetPopup<SettingsPopup>());
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.1f);
		Assert.DoesNotContain("Do you really want to quit?", Scene.Texts());
		Assert.Contains("Settings", Scene.Texts());

		Popups.ClosePopup();
		Assert.True(Scene.Click("ToGuns"));
		Assert.Equal(0, Page);
		Assert.True(Scene.Click("Play"));
		Host.Run(1f);
		Assert.False(Pages.isOpen);
		// Starting a run hides the pages, and the footer button's last trigger is Quit.
		Assert.Equal("Quit", GameObject.Find("FooterGuns").GetComponent<Animator>().firedTriggers.Last());
		Assert.Empty(Host.Errors);
	}

	// Unloading the views (as a scene change does) leaves no event of the game, nor of a manager that lives on, calling a destroyed view.
	[Fact]
	public void Unloading_the_views_unhooks_them_from_the_events_that_outlive_them()
	{
		Game.Start();
		UnityEngine.Object.Destroy(GameObject.Find("Views"));
		// Destroy takes effect at the end of the frame, so a frame runs before the fields are
		// scanned.
		Host.Frame();
		// Collects static fields of every type in the game assembly, together with their base
		// types, so fields of closed generic bases are read. Open generic types are skipped
		// because their static fields cannot be read.
		var statics = typeof(SpinnyGunMode).Assembly.GetTypes().SelectMany(t => new[] { t, t.BaseType }).Where(t => t != null && !t.ContainsGenericParameters).Distinct()
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.GetValue(null)));
		// Instance fields of every live MonoBehaviour, for events held by managers that survive
		// the views.
		var members = Host.Objects.SelectMany(g => g.GetComponents<MonoBehaviour>())
			.SelectMany(c => c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.GetValue(c)));
		// Splits each delegate into its handlers and keeps those whose target is a Unity object
		// that compares equal to null, which is how Unity reports a destroyed object. The names
		// appear in the failure message.
		var held = statics.Concat(members).OfType<Delegate>().SelectMany(d => d.GetInvocationList())
			.Where(d => d.Target is UnityEngine.Object o && o == null).Select(d => d.Method.DeclaringType.Name + "." + d.Method.Name);
		Assert.Empty(held);
	}

	[Fact]
	public void The_android_custom_api_calls_the_java_classes_and_answers_their_callbacks()
	{
		Game.Start();
		// The bridge's static methods live on a type named Module in the same assembly, so they
		// are found and invoked by reflection.
		Type module = typeof(AndroidCustomAPI).Assembly.GetType("Module");
		foreach (string call in new[] { "InitAndroidCustomAPI", "AdShowBanner", "AdShowInterstitial", "ShowText", "HideText", "ShowNote" })
			module.GetMethod(call).Invoke(null, null);
		// Constructor calls are filtered out, and the rest must appear in this order.
		Assert.Equal(new[] { "com.mucvlv.oyvx.business.AdBusiness.showBAd()", "com.mucvlv.oyvx.business.AdBusiness.showIAd()",
			"com.mucvlv.oyvx.GameGlobal.showText()", "com.mucvlv.oyvx.GameGlobal.removeText()", "com.mucvlv.oyvx.GameGlobal.showNoPay()" },
			AndroidJavaObject.calls.Where(c => !c.StartsWith("new ")));
		// Checking whether a reward video is loaded calls the Java side with the given placement,
		// and here it reports false.
		Assert.False((bool)module.GetMethod("isRewardLoaded").Invoke(null, new object[] { "reward" }));
		Assert.Contains("com.mucvlv.oyvx.business.AdBusiness.isVideoReady(reward)", AndroidJavaObject.calls);

		var log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured to read the bridge's log, and the finally block restores the
		// original writer.
		Console.SetOut(log);
		try
		{
			foreach (string answer in new[] { "reward", "Pay_success", "raffle", "skin" })
				Host.SendMessage("AndroidCustomAPI", "OnRewardCall", answer);
		}
		finally { Console.SetOut(console); }
		// Only the log lines ending in " start" are compared, in the order the answers were sent.
		Assert.Equal(new[] { "Init success start", "Pay_success start", "raffle start", "skin start" },
			log.ToString().Split('\n').Where(l => l.EndsWith(" start")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Save_me_needs_the_gameplay_conditions_a_video_and_no_skip()
	{
		Game.Start();
		GameOverManager saveMe = GameOverManager.instance;
		Ads.FetchRewardedVideo();
		// With a video fetched, ShouldSaveMe follows the gameplay condition passed in.
		Assert.True(saveMe.ShouldSaveMe(() => true));
		Assert.False(saveMe.ShouldSaveMe(() => false));
		// After a forced stop, save-me is refused until UpdateGameOverCount runs again.
		saveMe.ForceStopSaveMe();
		Assert.False(saveMe.ShouldSaveMe(() => true));
		saveMe.UpdateGameOverCount();
		Assert.True(saveMe.ShouldSaveMe(() => true));
		// With no video fill, save-me is refused even when the condition holds.
		HeyzapAds.noFill = true;
		Assert.False(saveMe.ShouldSaveMe(() => true));
	}
}
