/*
 * Plays runs by touch: TouchWhen steps frame by frame until the spinning gun has turned and its
 * aim meets a condition on the mode's spawned targets, then touches the screen and lets half a
 * second pass. ShootAtEnemy, Miss and the ally test differ only in that condition, and the tests
 * read stage, streak, score and game-over state from the game's singletons after the shots.
 */
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class PlayTests
{
	static SpinnyGunMode Mode => MainProcess.instance.GetMode<SpinnyGunMode>();
	/// <summary>
	/// Gun here names the player's transform, so the component type needs global:: to be reached.
	/// </summary>
	static int Ammo => Gun.GetComponent<global::Gun>().ammo;

	// Waits until the spinning gun points at an enemy target (or, to miss, away from every target), then touches the screen.
	internal static void ShootAtEnemy() => TouchWhen(t => t != null && !t.isAlly && Angle(t) < 4f, true);
	/// <summary>
	/// A miss fires when there is no target or every target is more than 30 degrees off; a null
	/// entry never holds a miss back.
	/// </summary>
	static void Miss() => TouchWhen(t => t == null || Angle(t) > 30f, false);

	static Transform Gun => GameObject.FindGameObjectWithTag("Player").transform;
	/// <summary>
	/// Vector2.Angle takes the Vector3 arguments through the implicit conversion, which drops z,
	/// and gives an unsigned angle from 0 to 180 degrees.
	/// </summary>
	static float Angle(Target t) => Vector2.Angle(Gun.up, t.transform.position - Gun.position);

	/// <summary>
	/// With any true, one target meeting the condition is enough; with any false, every target must
	/// meet it. The turn check keeps a touch from landing while the gun is still, and no match
	/// within 900 frames fails the test.
	/// </summary>
	static void TouchWhen(System.Func<Target, bool> aim, bool any)
	{
		Vector3 before = Gun.up;
		for (int frame = 0; frame < 900; frame++, before = Gun.up)
		{
			Host.Frame();
			if (Gun.up != before && (any ? Mode.spawnedTargets.Any(aim) : Mode.spawnedTargets.All(aim)))
			{
				Host.Touch(Vector2.zero);
				Host.Run(0.5f);
				return;
			}
		}
		Assert.Fail("the gun never took aim");
	}

	internal static void Play()
	{
		Assert.True(Scene.Click("Play"));
		Host.Run(2f);
	}

	[Fact]
	public void A_run_lays_out_stages_scores_hits_and_saves_the_best()
	{
		Game.Start();
		Play();
		Assert.False(Scene.Click("FooterHome"));
		Assert.Equal(1, Mode.currentStage);
		Assert.NotEmpty(Mode.spawnedTargets);

		ShootAtEnemy();
		Assert.Equal(1, Mode.streakCount);
		Assert.True(StatsManager.instance.currentScore > 0);

		while (Mode.currentStage == 1) ShootAtEnemy();
		Assert.Equal(2, Mode.currentStage);

		Miss();
		Assert.Equal(0, Mode.streakCount);
		while (Mode.isPlaying) Miss();
		int score = StatsManager.instance.currentScore;
		Assert.True(Object.FindObjectOfType<SpinnyGun.SGGameOverView>().isOpen);
		Assert.Equal(1, GameOverManager.GetNumberOfGameOvers());
		Assert.True(Scene.Click("FooterHome"));
		Host.Run(0.1f);
		Assert.False(Scene.Click("homeBtn")); // the game-over view closes with the run
		Assert.Empty(Host.Errors);

		Game.Start(keepSave: true);
		Assert.Contains($"Best: {score}", Scene.Texts());
		Assert.Contains("Stage 3", Scene.Texts());
	}

	[Fact]
	public void From_stage_four_a_game_over_offers_a_save_me_that_goes_on_through_the_boss()
	{
		Game.Start();
		Play();
		while (Mode.isPlaying) Miss();
		Assert.True(Scene.Click("replayBtn"));
		Host.Run(2f);
		while (Mode.currentStage < 4) ShootAtEnemy();
		Host.Run(2f);
		while (!GameOverManager.instance.isDisplayingSaveMe && Mode.isPlaying) Miss();
		// The loop above also stops if the run ends, in which case this assert fails instead of
		// the loop running on.
		Assert.True(GameOverManager.instance.isDisplayingSaveMe);
		Assert.True(Scene.Click("SaveButton"));
		Host.Run(1f);
		Assert.True(Mode.isPlaying);
		Assert.Equal(4, Mode.currentStage);

		while (Mode.currentStage < 5) ShootAtEnemy();
		// Stage 5 holds a boss; one hit must leave at least one heart in a colour other than the
		// boss view's life colour.
		Assert.Contains(Mode.spawnedTargets, t => t.isBoss);
		ShootAtEnemy();
		var bossView = Game.Find<SGBossView>();
		Assert.Contains(Host.Get<System.Collections.Generic.List<UnityEngine.UI.Image>>(bossView, "_lives"), heart => !heart.color.Equals(bossView.lifeColor)); // the hit darkens a heart
		while (Mode.currentStage < 6) ShootAtEnemy();
		Host.Run(7f);
		Assert.Equal(20, ProgressionManager.instance.GetXP()); // the common boss's XP, paid by the boss view
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void The_back_key_pauses_the_run_until_ok_is_pressed()
	{
		Game.Start();
		while (Scene.Click("_mainButton")) Host.Run(1f); // the daily gift and its coins
		Play();
		int ammo = Ammo;
		// Escape shows the pause popup and stops time, so a touch while paused fires nothing;
		// after the main button resumes, one touch spends exactly one round.
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.True(PopupView.GetPopup<SGPausePopup>().isActiveAndEnabled);
		Assert.Equal(0f, Time.timeScale);
		Host.Touch(Vector2.zero);
		Host.Run(0.5f);
		Assert.Equal(ammo, Ammo);

		Assert.True(Scene.Click("_mainButton"));
		Assert.Equal(1f, Time.timeScale);
		Host.Touch(Vector2.zero);
		Host.Run(0.5f);
		Assert.Equal(ammo - 1, Ammo);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Hitting_an_ally_ends_the_run()
	{
		Game.Start();
		Play();
		while (Mode.currentStage < 3) ShootAtEnemy();
		TouchWhen(t => t != null && t.isAlly && Angle(t) < 4f, true);
		Host.Run(1f);
		Assert.False(Mode.isPlaying);
		Assert.Equal(3, Mode.bestStage);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void A_coin_the_player_touches_pays_and_its_pooled_particles_go_back_to_the_pool()
	{
		Game.Start();
		var particles = new GameObject("CoinParticles", typeof(ParticleSystem), typeof(PoolableParticles));
		particles.SetActive(false);
		Host.Set(particles.GetComponent<PoolableParticles>(), "_poolName", "CollectibleParticles");
		var main = particles.GetComponent<ParticleSystem>().main;
		main.duration = 1f;
		var coin = new GameObject("Coin", typeof(CircleCollider2D), typeof(SpriteRenderer));
		coin.SetActive(false);
		coin.GetComponent<CircleCollider2D>().isTrigger = true;
		coin.transform.position = new Vector3(20f, 0f, 0f);
		var collectible = coin.AddComponent<TORDATRA.TelbetorStarterKit.Gameplay.CollectibleCurrency2D>();
		Host.Set(collectible, "_amount", 5);
		Host.Set(collectible, "_particlesPrefab", particles.GetComponent<ParticleSystem>());
		Host.Set(collectible, "_spriteRenderer", coin.GetComponent<SpriteRenderer>());
		coin.SetActive(true);
		// Without gravity, the ball moves up at 6 units per second from 3 units below the coin, so
		// it reaches the coin after about 0.5 seconds, inside the 0.6 second run.
		var ball = new GameObject("Ball", typeof(Rigidbody2D), typeof(CircleCollider2D)) { tag = "Player" };
		ball.transform.position = new Vector3(20f, -3f, 0f);
		ball.GetComponent<Rigidbody2D>().gravityScale = 0f;
		ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 6f);
		int currency = StatsManager.instance.currency;

		Host.Run(0.6f);
		Assert.Equal(currency + 5, StatsManager.instance.currency);
		// The prefab stays inactive, so the only object found is the played copy.
		var played = Object.FindObjectsOfType<PoolableParticles>().Single();
		Assert.Equal(coin.transform.position, played.transform.position);
		// Once the 1 second duration has passed, the played copy is inactive again, back in its
		// pool.
		Host.Run(1f);
		Assert.False(played.gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
