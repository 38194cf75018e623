// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (no engine here: plain state, nothing is drawn)
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;

		/// <summary>The top-most canvas above this one (this one if none).</summary>
		public Canvas rootCanvas
		{
			get
			{
				Canvas[] canvases = GetComponentsInParent<Canvas>(true);
				return canvases.Length > 0 ? canvases[canvases.Length - 1] : this;
			}
		}

		/// <summary>No layout pass here: layouts keep the sizes they were given.</summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
	}
}
