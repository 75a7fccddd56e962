/*
 * Animates a toggle's on/off visuals with a rate from 0 (off) to 1 (on): it moves move_bar across
 * its parent, scales size_bar horizontally and sets alpha_bar's alpha. OnEnable subscribes to the
 * toggle's effect event and snaps the rate to the current state. OnPlayEffect sets the target and
 * the speed, and Update steps the rate each frame until it reaches 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/* 加到带有 Toggle 组件的物件上 */
	[RequireComponent(typeof(Toggle))]
	public class ToggleSlider : UIBehaviour
	{
		private Toggle _tgl;

		private bool _is_playing;
		private bool _is_on;
		private float _cur_rate;
		private float _speed;
		
		public RectTransform move_bar;      // 移动滑条(仅用于位移)
		public RectTransform size_bar;      // 大小滑条(仅用于缩放)
		public CanvasRenderer alpha_bar;    // 透明条
		
		protected override void OnEnable()
		{
			base.OnEnable();
			
			_tgl = GetComponent<Toggle>();
			_tgl.OnPlayEffectEvent += OnPlayEffect;
			_is_playing = false;
			_is_on = _tgl.isOn;
			_cur_rate = _is_on ? 1 : 0;
			_speed = 0;
			
			UpdateUI();
		}

		protected override void OnDisable()
		{
			if (_tgl != null)
			{
				_tgl.OnPlayEffectEvent -= OnPlayEffect;
				_tgl = null;
			}

			_is_playing = false;
			
			base.OnDisable();
		}
		
		// 播放
		private void OnPlayEffect(bool is_on, float duration)
		{
			_is_playing = true;
			_is_on = is_on;
			
			if (duration > 0)
			{
				// Speed is in rate units per second, so the full 0 to 1 sweep takes duration
				// seconds; for example, duration 0.25 gives speed 4.
				_speed = 1.0f / duration;
			}
			else	// 立即到位
			{
				// _is_playing stays true, so the next Update finds the rate already at its end,
				// clamps it, stops and redraws.
				_cur_rate = is_on ? 1 : 0;
				_speed = 0;
			}
		}
		
		private void Update()
		{
			if (_is_playing == false)
				return;

			if (_is_on)
			{
				_cur_rate += Time.deltaTime * _speed;
				if (_cur_rate >= 1.0f)
				{
					_cur_rate = 1.0f;
					_is_playing = false;
				}
			}
			else
			{
				_cur_rate -= Time.deltaTime * _speed;
				if (_cur_rate <= 0)
				{
					_cur_rate = 0;
					_is_playing = false;
				}
			}
			
			UpdateUI();
		}
		
		private void UpdateUI()
		{
			float cur_rate = _cur_rate;
			
			if (move_bar != null)
			{
				var rt = move_bar;
				
				// 得到滑块条宽高
				float bar_w = rt.rect.width;
				
				// 以箭头滑块条为参考, 得到父节点宽高
				var parent = rt.parent as RectTransform;
				float parent_w = parent.rect.width;
				
				// 偏移 = 移动距离 * 比例
				float dist_max = Mathf.Max(0, parent_w - bar_w);
				float offset = Mathf.Lerp(0, dist_max, cur_rate);
				rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, offset, bar_w);
			}
			
			if (size_bar != null)
			{
				size_bar.localScale = new Vector3(cur_rate, 1.0f, 1.0f);
			}
			
			if (alpha_bar != null)
			{
				alpha_bar.SetAlpha(cur_rate);
			}
		}
	}
}
