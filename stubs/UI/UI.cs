// Stand-in for Unity's UnityEngine.UI components (no engine here: plain state, no drawing, no layout pass; a click is Button.OnPointerClick)
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
		MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
		LowerLeft = 6, LowerCenter = 7, LowerRight = 8,
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual Material material { get => m_Material; set => m_Material = value; }
		public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
		public Canvas canvas => GetComponentInParent<Canvas>();
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite;
		public Type type = Type.Simple;
		public bool preserveAspect;

		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;

		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle = FontStyle.Normal;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public TextAnchor alignment = TextAnchor.UpperLeft;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public Graphic targetGraphic;

		public bool interactable { get => m_Interactable; set => m_Interactable = value; }

		/// <summary>Interactable itself and not blocked by a CanvasGroup above it.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable) return false;
					if (group.ignoreParentGroups) return true;
				}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[SerializeField] UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		/// <summary>A tap on the button: onClick runs when the button is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public bool inertia = true;
		public Vector2 velocity;

		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

		RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}

		public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
		public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

		public void StopMovement() { velocity = Vector2.zero; }

		public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnEndDrag(PointerEventData eventData) { }

		/// <summary>Moves the content with the pointer along the allowed axes.</summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null) return;
			Vector2 delta = eventData.delta;
			if (!horizontal) delta.x = 0f;
			if (!vertical) delta.y = 0f;
			content.anchoredPosition += delta;
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		// Content bounds in the viewport's space (Unity's formula, no layout pass here).
		void ContentBounds(out Vector2 min, out Vector2 max)
		{
			Rect r = content.rect;
			min = viewRect.InverseTransformPoint(content.TransformPoint(r.min));
			max = viewRect.InverseTransformPoint(content.TransformPoint(r.max));
		}

		float GetNormalizedPosition(int axis)
		{
			if (content == null) return 0f;
			ContentBounds(out Vector2 cMin, out Vector2 cMax);
			Rect view = viewRect.rect;
			float viewMin = view.min[axis], viewSize = view.size[axis], contentSize = cMax[axis] - cMin[axis];
			if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize)) return viewMin > cMin[axis] ? 1f : 0f;
			return (viewMin - cMin[axis]) / (contentSize - viewSize);
		}

		void SetNormalizedPosition(float value, int axis)
		{
			if (content == null) return;
			ContentBounds(out Vector2 cMin, out Vector2 cMax);
			Rect view = viewRect.rect;
			float hidden = cMax[axis] - cMin[axis] - view.size[axis];
			float offset = view.min[axis] - value * hidden - cMin[axis];
			if (Mathf.Abs(offset) <= 0.01f) return;
			Vector3 shift = Vector3.zero;
			shift[axis] = offset;
			content.position += viewRect.TransformDirection(shift);
			m_OnValueChanged.Invoke(normalizedPosition);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1f;
		public float minHeight = -1f;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
		public float flexibleWidth = -1f;
		public float flexibleHeight = -1f;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public TextAnchor childAlignment = TextAnchor.UpperLeft;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true;
		public bool childForceExpandHeight = true;
		public bool childControlWidth = true;
		public bool childControlHeight = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

		public FitMode horizontalFit = FitMode.Unconstrained;
		public FitMode verticalFit = FitMode.Unconstrained;
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }

		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public float matchWidthOrHeight;
	}
}

namespace TMPro
{
	public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
	{
		[UnityEngine.SerializeField] protected string m_text = string.Empty;

		public virtual string text { get => m_text; set => m_text = value ?? string.Empty; }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
