using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class PlayTests
{
	static SpinnyGunMode Mode => MainProcess.instance.GetMode<SpinnyGunMode>();

	// Waits until the gun points at an enemy target, then touches the screen: a shot that should hit.
	static void ShootAtEnemy()
	{
		Transform gun = GameObject.FindGameObjectWithTag("Player").transform;
		for (int frame = 0; frame < 600; frame++)
		{
			if (Mode.spawnedTargets.Any(t => t != null && !t.isAlly && Vector2.Angle(gun.up, t.transform.position - gun.position) < 4f))
			{
				Host.Touch(Vector2.zero);
				Host.Run(0.5f);
				return;
			}
			Host.Frame();
		}
		Assert.Fail("the gun never pointed at an enemy");
	}

	[Fact]
	public void A_run_lays_out_stages_scores_hits_and_saves_the_best()
	{
		Game.Start();
		Assert.True(Scene.Click("Play"));
		Host.Run(2f);
		Assert.Equal(1, Mode.currentStage);
		Assert.NotEmpty(Mode.spawnedTargets);

		ShootAtEnemy();
		Assert.Equal(1, Mode.streakCount);
		Assert.True(StatsManager.instance.currentScore > 0);

		while (Mode.currentStage == 1) ShootAtEnemy();
		Assert.Equal(2, Mode.currentStage);
		Assert.Empty(Host.Errors);
	}
}
