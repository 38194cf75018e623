/*
 * Base for timed messages under a NoticeView. Show sets the text, plays the animator's hidden
 * state, sets Show to true, and starts a coroutine that calls Hide after _duration seconds. Hide
 * asks the view whether the notice ended; the notice animates out and reports itself inactive only
 * when that returns false and an animator is set. ForceHide does both without asking. Subclasses
 * hook in through OnAwake, OnShow and OnHide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Notice : MonoBehaviour
{
	#region Inspector properties
	[SerializeField] protected Text _text;
	[SerializeField] protected float _duration;
	[SerializeField] protected Animator _animator;
	#endregion

	protected NoticeView _noticeView;
	
	#region MonoBehaviour methods
	private void Awake()
	{
		// The view is found before OnAwake runs, so subclasses can use it there.
		_noticeView = GetComponentInParent<NoticeView>();
		OnAwake();
	}
    #endregion

    #region Public methods
    public void Show(string text)
    {
	    _text.text = text;
	    if (_animator != null)
	    {
		    _animator.Play("MissionNoticesHidden");
		    _animator.SetBool("Show", true);
	    }
	    StartCoroutine(DelayUntilHide());
	    OnShow();
    }
    #endregion
    
    #region Private methods
    private IEnumerator DelayUntilHide() {
	    yield return new WaitForSeconds(_duration);
	    Hide();
    }

    private void Hide()
    {
	    if (!_noticeView.NotifyNoticeEnded())
	    {
		    if (_animator != null)
		    {
			    _animator.SetBool("Show", false);
			    _noticeView.SetNoticeInactive(this);
		    }
	    }
	    OnHide();
    }
    #endregion
    
    #region Public methods
    
    public void ForceHide()
    {
	    if (_animator != null)
	    {
		    _animator.SetBool("Show", false);
	    }
	    OnHide();
	    _noticeView.SetNoticeInactive(this);
    }
    
    #endregion
    
    #region Protected methods
    
    protected virtual void OnAwake() {}
    protected virtual void OnShow() {}
    protected virtual void OnHide() {} 

    #endregion
}
