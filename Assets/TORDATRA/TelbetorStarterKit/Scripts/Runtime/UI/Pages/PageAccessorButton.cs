using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// Broadcast page that a given button corresponds to.
/// </summary>
public class PageAccessorButton : ButtonController
{
	#region Inspector
	[SerializeField] private string _pageId;
	#endregion


	private PageView _pageView;

	#region Protected methods
	protected override void Awake()
	{
		base.Awake();
		// _pageId is passed as-is to the PageView on this object or an ancestor.
		_pageView = GetComponentInParent<PageView>();
		_button.onClick.AddListener(() => _pageView.Focus(_pageId));
	}
	#endregion
}
