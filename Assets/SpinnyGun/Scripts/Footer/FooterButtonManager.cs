/*
 * Drives the footer buttons' animators and keeps them in step with the page view. Awake registers
 * each child animator that has a FooterButtonScript, at that script's index. A button click or a
 * focus change on the page scroll snap calls OnButtonClicked, which sends Quit to the old
 * selection and Enter to the new one, then forwards the position to the PageView. Triggers set
 * from Awake or from play start are stored in index and trigger, and LateUpdate fires them only
 * once that animator is active and enabled. Game over fades the footer in, and play start fades it
 * out and arms shouldSetMode so the next click calls MainProcess.SetMode(0).
 */
using UnityEngine;
using SpinnyGun;
using System.Collections;
using System.Collections.Generic;
using TORDATRA.TelbetorStarterKit;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class FooterButtonManager : MonoBehaviour
{
	private int currentSelection;
	private ScrollSnap _pageViewScroll;

	[SerializeField]
	private CanvasGroup _canvasGroup;

	[SerializeField]
	string _triggerEnter = "Enter";
	[SerializeField]
	string _triggerQuit = "Quit";

	private bool shouldSetMode = false;

	/// <summary>
	/// index and trigger hold a pending trigger for LateUpdate; -1 means nothing is pending.
	/// </summary>
	private int index = -1;
	private string trigger = string.Empty;
	PageView _pageView;

	/// <summary>
	/// Indexed by FooterButtonScript.index; any index with no registered button stays null.
	/// </summary>
	List<Animator> childrensListAnimator = new List<Animator>();

	private void Awake()
	{
		SGGameOverView.onGameOverDisplayed += OnGameOverDisplayed;
		SpinnyGunMode.onPlayInitialization += SpinnyGunMode_OnPlay;
		childrensListAnimator.Clear();
		Animator[] allchildren = GetComponentsInChildren<Animator>();
		foreach (Animator anim in allchildren)
		{
			if (anim != null)
			{
				var script = anim.GetComponent<FooterButtonScript>();
				if (script != null)
                {
					// Pads with nulls up to the button's index, so registering indices 0 and 2
					// gives [a0, null, a2].
					while(childrensListAnimator.Count <= script.index)
					{
						childrensListAnimator.Add(null);
					}

					childrensListAnimator[script.index] = anim;
					// The lambda reads script.index when the click happens, not when it is
					// registered.
					anim.GetComponent<Button>().onClick.AddListener(() => OnButtonClicked(script.index));
				}
			}
		}

		currentSelection = 2; // menu button
		// Queues Enter on the menu button, to be fired by LateUpdate once its animator is active.
		trigger = _triggerEnter;
		index = currentSelection;
	}

	private void OnDestroy()
	{
		SGGameOverView.onGameOverDisplayed -= OnGameOverDisplayed;
		SpinnyGunMode.onPlayInitialization -= SpinnyGunMode_OnPlay;
	}

	private IEnumerator LerpCanvas(float target, float duration)
	{
		// Input is cut as soon as a fade-out starts, and comes back only after a fade-in has fully
		// reached alpha 1.
		if (target <= 0)
        {
			_canvasGroup.interactable = false;
        }

		float current = _canvasGroup.alpha;
		float t = 0;
		while (t < duration)
        {
			_canvasGroup.alpha = Mathf.Lerp(current, target, t / duration);
			t += Time.deltaTime;
			yield return null;
		}

		_canvasGroup.alpha = target;

		if (target >= 1)
        {
			_canvasGroup.interactable = true;
        }


		yield return null;
	}

	private void OnGameOverDisplayed()
    {
		if (_canvasGroup != null)
        {
			StartCoroutine(LerpCanvas(1, 0.1f));
        }
    }

	private void SpinnyGunMode_OnPlay()
    {
		if (_canvasGroup != null)
        {
			_canvasGroup.interactable = false;
			StartCoroutine(LerpCanvas(0, 0.1f));
        }
		
		trigger = _triggerQuit;
		index = currentSelection;
		// Setting -1 makes the next click count as a change, whatever position it is on.
		currentSelection = -1;
		shouldSetMode = true;
	}

    private void LateUpdate()
	{
		if (_pageView == null)
		{
			// The lookup repeats every frame until a PageView exists, logging an error each frame
			// it is missing.
			_pageView = FindObjectOfType<PageView>();
			if (_pageView == null)
			{
				Debug.LogError("No _pageView");
			}
			else
			{
				if (_pageViewScroll == null && _pageView != null)
				{
					_pageViewScroll = _pageView.GetScrollSnap();
				}

				if (_pageViewScroll != null)
				{
					_pageViewScroll.onElementFocused += OnButtonClicked;
				}
				else
				{
					Debug.LogError("No _pageViewScroll " + _pageViewScroll + " " + _pageView);
				}
			}
		}


		// Both triggers are reset before the new one is set, so only one transition is pending on
		// the animator.
		if (index >= 0 && index < childrensListAnimator.Count && childrensListAnimator[index].isActiveAndEnabled)
		{
			childrensListAnimator[index].ResetTrigger(_triggerEnter);
			childrensListAnimator[index].ResetTrigger(_triggerQuit);
			childrensListAnimator[index].SetTrigger(trigger);
			index = -1;
		}
	}

	public void OnButtonClicked(int positionInList)
    {
		// A click on the already selected position skips the animations but still runs the mode
		// switch and page forwarding below.
		if (currentSelection != positionInList)
        {
			if (currentSelection >= 0 && currentSelection < childrensListAnimator.Count)
            {
				childrensListAnimator[currentSelection].ResetTrigger(_triggerEnter);
				childrensListAnimator[currentSelection].ResetTrigger(_triggerQuit);
				childrensListAnimator[currentSelection].SetTrigger(_triggerQuit);
			}

			if (positionInList >= 0 && positionInList < childrensListAnimator.Count)
			{
				childrensListAnimator[positionInList].ResetTrigger(_triggerEnter);
				childrensListAnimator[positionInList].ResetTrigger(_triggerQuit);
				childrensListAnimator[positionInList].SetTrigger(_triggerEnter);
			}
			else
            {
				Debug.LogError("Position impossible : " + positionInList);
			}
			currentSelection = positionInList;
			// Drops any pending LateUpdate trigger so it cannot override the state that was just
			// set.
			index = -1;
		}

		if (shouldSetMode)
        {
			MainProcess.instance.SetMode(0);
		}
		shouldSetMode = false;

		if (_pageView != null)
        {
			_pageView.OnButtonFooterClicked(positionInList);
		}
		else
        {
			Debug.LogError("No _pageView " + _pageView);
		}
	}
}
