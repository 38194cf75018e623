/*
 * Enables or disables the listed Behaviours by game-over count, checked at Awake and on each
 * SGGameOverView game over. At or above the threshold they get the inverse of
 * shouldBeActivatedBeforeNumberGameOver; below it, the flag itself. For example, threshold 3 with
 * the flag true keeps them enabled for counts 0–2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using SpinnyGun;

public class FTUEShouldBeActivatedOrNot : MonoBehaviour {

	/// <summary>
	/// The default -1 puts every non-negative count at or above the threshold.
	/// </summary>
	[SerializeField] private int numberGameOverBeforeChange = -1;

	[SerializeField] private bool shouldBeActivatedBeforeNumberGameOver = false;

	[SerializeField] private List<Behaviour> toActivate;

	[SerializeField] private bool shouldResetScale = true;

	private void Awake()
	{
		// Number of Game Overs
		int numberOfGameOvers = GameOverManager.GetNumberOfGameOvers();

		UpdateState(numberOfGameOvers);

		SGGameOverView.onGameOver += UpdateState;
	}

	private void OnDestroy()
	{
		SGGameOverView.onGameOver -= UpdateState;
	}

	private void UpdateState(int numberOfGameOvers)
	{
		if (numberOfGameOvers >= numberGameOverBeforeChange)
		{
			foreach (var obj in toActivate)
			{
				obj.enabled = !shouldBeActivatedBeforeNumberGameOver;

				// When set, scale resets to one on every update, in both branches.
				if (shouldResetScale)
				{
					obj.transform.localScale = Vector3.one;
				}
			}
		}
		else
		{
			foreach (var obj in toActivate)
			{
				obj.enabled = shouldBeActivatedBeforeNumberGameOver;

				if (shouldResetScale)
				{
					obj.transform.localScale = Vector3.one;
				}
			}
		}
	}
}
