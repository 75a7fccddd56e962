/*
 * Base of the widgets the pointer works (Button, Toggle). It keeps whether it is interactable and
 * what the pointer is doing to it (inside, pressed, selected), and shows the resulting state on
 * its target graphic, the Graphic on the same object unless one is set: a tint from colors, or a
 * sprite from spriteState in place of the image's own, as transition says. On pointer up it
 * broadcasts "Up" (the click sound listens for it), and FireClick broadcasts "Click" to the panel.
 * In a panel's resource pass it hands the saver and the loader on to its spriteState.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// How a ToggleGroup remembers its choice while it is disabled.
	/// </summary>
	public enum SelectionSaveMode
	{
		None,
		ByIndex,
		ByName,
	}

	[Serializable]
	public struct ColorBlock
	{
		[SerializeField]
		private Color m_NormalColor;
		[SerializeField]
		private Color m_HighlightedColor;
		[SerializeField]
		private Color m_PressedColor;
		[SerializeField]
		private Color m_DisabledColor;
		[SerializeField]
		private float m_FadeDuration;

		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
		public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }

		/// <summary>
		/// Seconds a tint takes to reach its new color, in unscaled time.
		/// </summary>
		public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				var c = new ColorBlock();
				c.m_NormalColor = Color.white;
				c.m_HighlightedColor = new Color(0.95f, 0.95f, 0.95f, 1f);
				c.m_PressedColor = new Color(0.8f, 0.8f, 0.8f, 1f);
				c.m_DisabledColor = new Color(0.8f, 0.8f, 0.8f, 0.5f);
				c.m_FadeDuration = 0.1f;
				return c;
			}
		}
	}

	[AddComponentMenu("UI/Selectable", 70)]
	public class Selectable : UIBehaviour,
		IPointerDownHandler, IPointerUpHandler,
		IPointerEnterHandler, IPointerExitHandler,
		ISelectHandler, IDeselectHandler, IResourceOwner
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
		}

		protected enum SelectionState
		{
			Normal,
			Highlighted,
			Pressed,
			Disabled,
		}

		[SerializeField]
		private Transition m_Transition = Transition.ColorTint;
		[SerializeField]
		private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField]
		private SpriteState m_SpriteState;
		[SerializeField]
		private bool m_Interactable = true;
		[SerializeField]
		private Graphic m_TargetGraphic;

		private bool isPointerInside;
		private bool isPointerDown;
		private bool hasSelection;

		// Counts the tints, so a fade stops when a newer tint comes.
		private int m_TintId;

		// While a state sprite is shown: it, and the image's own sprite to put back.
		private Sprite m_ShownSprite;
		private Sprite m_NormalSprite;

		protected Selectable()
		{
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		// Works on the stored field, not a copy, so the state sprites really go and come back.
		public void ClearResource(IResourceSaver saver)
		{
			m_SpriteState.ClearResource(saver);
		}

		public void LoadResource(IResourceLoader loader)
		{
			m_SpriteState.SetComponent(this);
			m_SpriteState.LoadResource(loader);
		}

		/// <summary>
		/// A widget that is not interactable shows the disabled state and takes no click.
		/// </summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				DoStateTransition(currentSelectionState, false);
			}
		}

		/// <summary>
		/// Also false under a CanvasGroup that is not interactable.
		/// </summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable)
					return false;
			}
			return true;
		}

		private Graphic targetGraphic
		{
			get
			{
				if (m_TargetGraphic == null)
					m_TargetGraphic = GetComponent<Graphic>();
				return m_TargetGraphic;
			}
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
					return SelectionState.Disabled;
				// A press shows only while the pointer is still over the widget.
				if (isPointerDown && isPointerInside)
					return SelectionState.Pressed;
				if (hasSelection || isPointerInside)
					return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			DoStateTransition(currentSelectionState, true);
			base.OnDisable();
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			Color tint;
			Sprite sprite;
			switch (state)
			{
			case SelectionState.Highlighted:
				tint = m_Colors.highlightedColor;
				sprite = m_SpriteState.highlightedSprite;
				break;
			case SelectionState.Pressed:
				tint = m_Colors.pressedColor;
				sprite = m_SpriteState.pressedSprite;
				break;
			case SelectionState.Disabled:
				tint = m_Colors.disabledColor;
				sprite = m_SpriteState.disabledSprite;
				break;
			default:
				tint = m_Colors.normalColor;
				sprite = null;
				break;
			}

			switch (m_Transition)
			{
			case Transition.ColorTint:
				StartColorTween(tint, instant);
				break;
			case Transition.SpriteSwap:
				DoSpriteSwap(sprite);
				break;
			}
		}

		void StartColorTween(Color tint, bool instant)
		{
			if (targetGraphic == null)
				return;

			// A new tint replaces a fade still running.
			m_TintId++;
			CanvasRenderer cr = targetGraphic.canvasRenderer;
			if (instant || m_Colors.fadeDuration <= 0 || !gameObject.activeInHierarchy)
			{
				cr.SetColor(tint);
				return;
			}
			StartCoroutine(TweenTint(m_TintId, cr, cr.GetColor(), tint, m_Colors.fadeDuration));
		}

		IEnumerator TweenTint(int tint_id, CanvasRenderer cr, Color from, Color to, float duration)
		{
			float elapsed = 0;
			while (elapsed < duration)
			{
				yield return null;
				if (tint_id != m_TintId)
					yield break;
				elapsed += Time.unscaledDeltaTime;
				cr.SetColor(Color.Lerp(from, to, elapsed / duration));
			}
		}

		/// <summary>
		/// A null sprite (normal state, or none set for the state) shows the image's own sprite.
		/// A sprite the image got from elsewhere while a state sprite showed becomes its own.
		/// </summary>
		void DoSpriteSwap(Sprite sprite)
		{
			Image image = targetGraphic as Image;
			if (image == null)
				return;

			bool showing = m_ShownSprite != null && image.sprite == m_ShownSprite;
			if (sprite == null)
			{
				if (showing)
					image.sprite = m_NormalSprite;
				m_ShownSprite = null;
				return;
			}
			if (!showing)
				m_NormalSprite = image.sprite;
			image.sprite = sprite;
			m_ShownSprite = sprite;
		}

		void EvaluateAndTransition()
		{
			if (IsActive())
				DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = true;
			EvaluateAndTransition();
		}

		/// <summary>
		/// "Up" goes out whether or not the widget is interactable; a listener checks that itself.
		/// </summary>
		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
			EvaluateAndTransition();

			var e = GetUIEventData();
			e.pointerEventData = eventData;
			FireBroadcastEvent("Up", e);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransition();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransition();
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
			EvaluateAndTransition();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
			EvaluateAndTransition();
		}

		/// <summary>
		/// eventData is null for a click made by code or by submit.
		/// </summary>
		protected void FireClick(PointerEventData eventData)
		{
			var e = GetUIEventData();
			e.pointerEventData = eventData;
			FireBroadcastEvent("Click", e);
		}

		/// <summary>
		/// Clicks from code; a plain Selectable has nothing to do but tell its panel.
		/// </summary>
		public virtual void MakeClick()
		{
			if (IsActive() && IsInteractable())
				FireClick(null);
		}
	}
}
