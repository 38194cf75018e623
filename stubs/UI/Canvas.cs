// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (no engine here: plain state, nothing is drawn)
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2,
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool overrideSorting;

		/// <summary>The top-most canvas above this one (this one if none).</summary>
		public Canvas rootCanvas
		{
			get
			{
				Canvas[] canvases = GetComponentsInParent<Canvas>(true);
				return canvases.Length > 0 ? canvases[canvases.Length - 1] : this;
			}
		}

		public bool isRootCanvas => rootCanvas == this;

		/// <summary>No layout pass here: layouts keep the sizes they were given.</summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		float _alpha = 1f;
		Color _color = Color.white;

		public void SetAlpha(float alpha) { _alpha = alpha; }
		public float GetAlpha() => _alpha;
		public void SetColor(Color color) { _color = color; }
		public Color GetColor() => _color;
	}
}
