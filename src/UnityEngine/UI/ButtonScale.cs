/*
 * Plays a short scale animation on a button when it is pressed and released. The target eases
 * toward a style-defined scale while the button is held and eases back on release. ButtonScaleUtil
 * maps each style to its factors and duration. OnEnable reads these, stores the target's current
 * scale as the rest scale, and sets the button's DelayInvokeTime to the animation time when the
 * static EnableDelay is on. The pointer handlers set flags and restart the timer, and Update
 * interpolates with a circular ease-in-out.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
	public class ButtonScaleInfo
	{
		public float m_horizontalScale = 0.9f;
		public float m_verticalScale = 0.9f;
		public float m_scaleTime = 0.1f;
		public ButtonScaleInfo(float hscale, float vscale, float time) {
			m_horizontalScale = hscale;
			m_verticalScale = vscale;
			m_scaleTime = time;
		}
	}
	public static class ButtonScaleUtil {
		/// <summary>
		/// Keyed by the style's hash code. Looking up a style that the static constructor did not
		/// add throws, because the dictionary indexer is used.
		/// </summary>
		public static Dictionary<int, ButtonScaleInfo> styleDic;
		static ButtonScaleUtil() {
			styleDic = new Dictionary<int, ButtonScaleInfo>();
			//小按钮样式0
			styleDic.Add(ButtonScaleStyle.small0.GetHashCode(), new ButtonScaleInfo(0.9f, 0.9f, 0.1f));
			//小按钮样式1
			styleDic.Add(ButtonScaleStyle.small1.GetHashCode(), new ButtonScaleInfo(0.8f, 0.8f, 0.1f));
			//大按钮样式0
			styleDic.Add(ButtonScaleStyle.big0.GetHashCode(), new ButtonScaleInfo(1.1f, 1.1f, 0.1f));
			//大按钮样式1
			styleDic.Add(ButtonScaleStyle.big1.GetHashCode(), new ButtonScaleInfo(1.2f, 1.2f,0.1f));
		}
		public static ButtonScaleInfo GetScaleInfo(ButtonScaleStyle style) {
			return styleDic[style.GetHashCode()];
		}
	}

	[AddComponentMenu("UI/Effects/button scale")]
	[RequireComponent(typeof(Button))]
	public class ButtonScale : UIBehaviour
	,IPointerEnterHandler
	,IPointerExitHandler
	,IPointerDownHandler
	,IPointerUpHandler
	,ISelectHandler
	,IDeselectHandler
	{
		[SerializeField]
		private GameObject m_scaleGameobject;
		/// <summary>
		/// Static, so it applies to every ButtonScale. It is read only in OnEnable, so a change
		/// takes effect at the next enable.
		/// </summary>
		public static bool EnableDelay = true;
		public GameObject ScaleGameobject { get { return m_scaleGameobject; } set { m_scaleGameobject = value; } }

		[SerializeField]
		private ButtonScaleStyle m_scaleStyle = ButtonScaleStyle.small1;

		private Button m_button;
		//由 m_scaleStyle 决定, 见 ButtonScaleUtil
		private float m_horizontalScale = 0.9f;
		//由 m_scaleStyle 决定, 见 ButtonScaleUtil
		private float m_verticalScale = 0.9f;
		//由 m_scaleStyle 决定, 见 ButtonScaleUtil
		private float m_scaleTime = 0.1f;
		/// <summary>
		/// Captured in OnEnable from the target's localScale. Both the pressed scale and the
		/// release target are derived from it.
		/// </summary>
		private Vector3 m_defaultScale = new Vector3(1, 1, 1);
		// 鼠标是否按下
		private bool isPointerDown;
		// 是否被选中
		private bool hasSelection;
		// 鼠标是否进入按钮
		private bool isPointerInside;
		private bool m_useRealtime;
		// 动画是否在播放
		private bool m_playeffect;
		// 动画开始的时间
		private float m_starttime;

		protected override void OnEnable() {
			base.OnEnable();
			// Without an explicit target, the button's own object is scaled.
			if (m_scaleGameobject == null) {
				m_scaleGameobject = gameObject;
			}
			m_button = gameObject.GetComponent<Button>();
			ButtonScaleInfo info = ButtonScaleUtil.GetScaleInfo(m_scaleStyle);
			m_horizontalScale = info.m_horizontalScale;
			m_verticalScale = info.m_verticalScale;
			m_scaleTime = info.m_scaleTime;
			if (EnableDelay) {
				m_button.DelayInvokeTime = m_scaleTime;
			}else {
				m_button.DelayInvokeTime = 0;
			}
			// Read on every enable, so the target must be at its rest scale when enabled;
			// OnDisable puts it back to this scale for that reason.
			m_defaultScale = m_scaleGameobject.transform.localScale;
		}

		protected override void OnDisable()
		{
			// 停用时候，恢复按钮大小，不然会不在原始位置
			m_scaleGameobject.transform.localScale = m_defaultScale;
		}
		/// <summary>
		/// Circular ease-in-out with start b, change c and duration d. As Update uses it, with b=0,
		/// c=1 and d=1: t=0.25 gives about 0.067, and t=0.5 reaches the second branch, where t
		/// becomes -1 and the result is 0.5.
		/// </summary>
		public float easeInOut(float t, float b, float c, float d)
		{
			if ((t = t / (d * 0.5f)) < 1)
			{
				return -c * 0.5f * (Mathf.Sqrt(1 - t * t) - 1) + b;
			}
		else
		{
			return c * 0.5f * (Mathf.Sqrt(1 - (t -= 2) * t) + 1) + b;
		}}
		void Update()
		{
			if (m_playeffect)
			{
				// 动画已进行的时间
				float tt = (m_useRealtime ? Time.realtimeSinceStartup : Time.time) - m_starttime;
				// 动画状态 0, 1
				float run = Mathf.Clamp01((tt) / m_scaleTime);
				run = easeInOut(run, 0, 1, 1);
				// 动画进行中
				if (isPointerDown)
				{
					// While the button is held, the scale moves from rest toward rest multiplied
					// by the factors; z is left unchanged.
					m_scaleGameobject.transform.localScale = Vector3.Lerp(m_defaultScale, new Vector3(m_defaultScale.x*m_horizontalScale, m_defaultScale.y*m_verticalScale, m_defaultScale.z), run);
				}
				else
				{
					// The release animation always starts from the full scaled size, whatever
					// scale the press animation had reached.
					m_scaleGameobject.transform.localScale = Vector3.Lerp(new Vector3(m_defaultScale.x*m_horizontalScale, m_defaultScale.y*m_verticalScale, m_defaultScale.z), m_defaultScale, run);
				}
				// 动画完成
				if (run >= 1 )
				{
					// 停止动画
					m_playeffect = false;
					// Only the release path snaps exactly to rest. A finished press animation
					// holds the scaled size.
					if (!isPointerDown) {
						m_scaleGameobject.transform.localScale = m_defaultScale;
					}
				}
			}
		}
		
		// 执行动画 重置开始时间
		void playScaleEffect()
		{
			// A non-interactable button does not animate, though the pointer flags are still
			// updated.
			if (m_scaleGameobject != null && m_button.interactable)
			{
				m_starttime = m_useRealtime ? Time.realtimeSinceStartup : Time.time;
				m_playeffect = true;
			}
		}
		
		#region Graphic Handle

		/// <summary>
		/// Buttons other than the left one are ignored for both press and release.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = true;
			
			if (hasSelection || isPointerInside)
			{
				// 键盘控制时，检查是否已经选中
				// 或则 鼠标控制下，是否已经进入按钮范围内
				playScaleEffect();
			}
		}

		public virtual void  OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
			// A release always replays the animation, even if the press did not start one, because
			// it does not check hasSelection or isPointerInside.
			playScaleEffect();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
		}
		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
		}
		#endregion
	}
}
