/*
 * Fades a CanvasGroup's alpha toward 0 or 1 and switches the GameObject on and off around the
 * fade. PlayEffect sets the target and either snaps to it or enables this component. Update then
 * steps alpha by deltaTime times speed, clamps at the target, and on arrival disables itself,
 * hiding the object if alpha is 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	[RequireComponent (typeof(CanvasGroup))]
	public class CanvasGroupAlpha : MonoBehaviour
	{
		CanvasGroup _group;
		float _cur_alpha;
		float _want_alpha;
		float _speed;

		public CanvasGroupAlpha()
		{
		}

		void Awake()
		{
			CheckGroup();
		}

		void CheckGroup()
		{
			if (_group == null)
			{
				_group = gameObject.GetComponent<CanvasGroup>();
				_cur_alpha = _group.alpha;
			}
		}

		void Update()
		{
			if (_cur_alpha != _want_alpha)
			{
				// With the default speed 8, a full 0-to-1 fade takes 1/8 s.
				float delta = Time.deltaTime * _speed;
				if (_want_alpha > _cur_alpha)
				{
					_cur_alpha += delta;
					if (_cur_alpha > _want_alpha)
					{
						_cur_alpha = _want_alpha;
					}
				}
				else
				{
					_cur_alpha -= delta;
					if (_cur_alpha < _want_alpha)
					{
						_cur_alpha = _want_alpha;
					}
				}
				_group.alpha = _cur_alpha;
			}
			else
			{
				enabled = false;
				_group.alpha = _cur_alpha;
				if (_cur_alpha == 0)
				{
					gameObject.SetActive(false);
				}
			}
		}

		public void PlayEffect(bool active, bool play_anim, float speed = 8)
		{
			CheckGroup();

			bool update = false;
			_speed = speed;
			if (active)
			{
				_want_alpha = 1;
				gameObject.SetActive(true);
				if (play_anim)
				{
					gameObject.SetActive(true);
					update = true;
				}
				else
				{
					gameObject.SetActive(true);
				}
			}
			else
			{
				_want_alpha = 0;
				// Fading out needs the object active in the hierarchy for Update to run; otherwise
				// it is hidden at once.
				if (play_anim && gameObject.activeInHierarchy)
				{
					update = true;
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
			if (!update)
			{
				_group.alpha = _cur_alpha = _want_alpha;
			}
			enabled = update;
		}
	}
}
