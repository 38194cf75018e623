/*
 * Copies the gacha badge's base display decision into the ShouldBeat animator flag, when an active
 * Animator is assigned, and returns that decision unchanged.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class SGGachaBadge : GachaBadge {

	[SerializeField] private Animator _claimAnimator;

	//Update the Claim Status
	protected override bool ShouldDisplay()
	{
		bool shouldGacha = base.ShouldDisplay();

		// Animation for unclaimed rewards
		if (_claimAnimator != null && _claimAnimator.isActiveAndEnabled)
		{
			_claimAnimator.SetBool("ShouldBeat", shouldGacha);
		}

		return shouldGacha;
	}
}
