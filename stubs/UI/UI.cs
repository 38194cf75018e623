// Stand-in for Unity's UnityEngine.UI components (no engine here: plain state, no drawing, no layout pass; a click is Button.onClick.Invoke)
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get => m_Color; set => m_Color = value; }

		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite;

		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;

		public Font font;
		public FontStyle fontStyle = FontStyle.Normal;
		public bool resizeTextForBestFit;
		public int resizeTextMaxSize = 40;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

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

	public class Button : Selectable
	{
		[SerializeField] UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		/// <summary>
		/// This flag is read nowhere in this stub, so content stops as soon as the drag ends,
		/// unlike Unity, which keeps it moving with a decaying velocity while inertia is on.
		/// </summary>
		public bool inertia = true;

		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}

		public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
		public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

		bool m_Dragging;

		public virtual void OnBeginDrag(PointerEventData eventData) => m_Dragging = true;
		public virtual void OnEndDrag(PointerEventData eventData) => m_Dragging = false;

		/// <summary>Brings the content back inside its bounds whenever no drag holds it (at once: no easing).</summary>
		protected virtual void LateUpdate()
		{
			if (m_Dragging) return;
			if (horizontal) SetNormalizedPosition(Mathf.Clamp01(GetNormalizedPosition(0)), 0);
			if (vertical) SetNormalizedPosition(Mathf.Clamp01(GetNormalizedPosition(1)), 1);
		}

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
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public float preferredWidth = -1f;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	/// <summary>
	/// Nothing reads these values in this stub, so the canvas is never scaled, unlike Unity, which
	/// derives the canvas scale factor from the screen size.
	/// </summary>
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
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
