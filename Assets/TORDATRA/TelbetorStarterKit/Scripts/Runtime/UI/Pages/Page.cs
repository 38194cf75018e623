/*
 * Base for a page inside a PageView. Initialize stores the view and the page number before calling
 * OnInitialize, so subclasses can use both there; Focus and Hide only forward to empty virtual
 * hooks. id falls back to the GameObject name when no id is set, and modeId stays -1 unless set in
 * the inspector.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Used in conjunction with a page view to share the Ui.
	/// </summary>
	public class Page : MonoBehaviour
	{
		#region Inspector properties
		[SerializeField, Tooltip("Index of the Mode to set when this page is focused (set to negative if none).")] 
		private string _id;
		[SerializeField, Tooltip("Index of the Mode to set when this page is focused (set to negative if none).")]
		private int _modeId = -1;
		#endregion

		public int modeId
		{
			get { return _modeId; }
		}

		protected PageView pageView { get; private set; }
		protected int pageNumber { get; private set; }

		public string id
		{
			get
			{
				if (string.IsNullOrEmpty(_id))
				{
					return name;
				}
				
				return _id;
			}
		}

		#region Public methods
		public void Initialize(PageView pageView, int pageNumber)
		{
			this.pageView = pageView;
			this.pageNumber = pageNumber;
			OnInitialize();
		}

		public void Focus()
		{
			OnFocused();
		}

		public void Hide()
		{
			OnHide();
		}
		#endregion

		#region Protected methods
		protected virtual void OnInitialize() {}
		protected virtual void OnFocused() {}
		protected virtual void OnHide() {}
		#endregion
	}
}
