using System.Collections;
using UnityEngine;

public class EmoteBoss : MonoBehaviour
{
	/// <summary>
	/// One of them is shown at random each time the boss emotes
	/// </summary>
	[SerializeField] private GameObject[] _emotes = null;
	[SerializeField] private float _duration = 1f;

	public void TriggerEmoteBossList()
	{
		// Clears any emote still showing and stops its timer, so only one is visible and the new
		// one gets the full duration.
		Deactivate();
		// The upper bound of the int overload is exclusive. An empty array throws here.
		_emotes[Random.Range(0, _emotes.Length)].SetActive(true);
		StartCoroutine(DeactivateAfterDuration());
	}

	public void Deactivate()
	{
		StopAllCoroutines();
		foreach (GameObject emote in _emotes)
		{
			emote.SetActive(false);
		}
	}

	private IEnumerator DeactivateAfterDuration()
	{
		yield return new WaitForSeconds(_duration);
		Deactivate();
	}
}
