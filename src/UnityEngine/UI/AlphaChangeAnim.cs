/*
 * Pulses the CanvasGroup alpha along a sine of Time.time: with HalfCircleSec 3, the angle runs 0
 * to 180 degrees every 3 s, so alpha goes 0, up to 1 at 1.5 s, and back to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class AlphaChangeAnim : UIBehaviour
	{
		private CanvasGroup _canvas_group;
		private int _half_circle_sec = 3;
		public AlphaChangeAnim ()
		{
		}

		public int HalfCircleSec {
			get {
				return _half_circle_sec;
			}
			set {
				_half_circle_sec = value;
			}
		}

		protected override void Start ()
		{
			base.Start ();

			_canvas_group = base.gameObject.GetComponent<CanvasGroup> ();
		}

		protected virtual void Update ()
		{
			float progress = Mathf.Sin (Time.time % _half_circle_sec * (180f / _half_circle_sec) * Mathf.Deg2Rad);
			_canvas_group.alpha = progress;
		}
	}
}
