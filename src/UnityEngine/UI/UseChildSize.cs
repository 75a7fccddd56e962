/*
 * Sizes itself to its first child's best size, reports no flexibility, and then resizes that child
 * to the same value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[AddComponentMenu("Layout/Use Child Size")]
	public class UseChildSize : LayoutGroup {

		UIState _child_state;

		public override void CalculateLayout (int axis, out float best_size, out float flexible_size) {
			// The child is picked on axis 0 and reused for axis 1, so axis 0 must be calculated
			// first.
			if (axis == 0) {
				var children = state.GetChildrenLayout();
				
				if (children != null && children.Count > 0) {
					_child_state = children[0];
				} else {
					_child_state = null;
				}
			}

			if (_child_state != null) {
				best_size = _child_state.GetBestSize(axis);
			} else {
				best_size = 0f;
			}

			flexible_size = 0f;
			
			_best_size[axis] = best_size;
		}

		Vector2 _best_size;

		/// <summary>
		/// Applies the size that CalculateLayout cached for this axis.
		/// </summary>
		public override void SetChildrenLayout (int axis) {
			if (_child_state != null) {
				float size = _best_size[axis];
				var dim = axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical;
				_child_state.rectTransform.SetSizeWithCurrentAnchors(dim, size);
			}
		}
	}
}
