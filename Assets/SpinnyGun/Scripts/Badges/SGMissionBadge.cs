/*
 * Returns the mission badge's base display decision unchanged, after copying it into the
 * ShouldBeat animator flag when an active Animator is assigned.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class SGMissionBadge : MissionBadge {

	[SerializeField] private Animator _claimAnimator;

	//Update the Claim status
	protected override bool ShouldDisplay()
	{
		bool shouldMission = base.ShouldDisplay();

		// Animation for unclaimed rewards
		if (_claimAnimator != null && _claimAnimator.isActiveAndEnabled)
			_claimAnimator.SetBool("ShouldBeat", shouldMission);

		return shouldMission;
	}
}
