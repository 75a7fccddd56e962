/*
 * Lays children out in a single row or column. CalculateLayout measures per axis the summed or
 * largest child best sizes and caches that total, and SetChildrenLayout later places each child
 * using the cached value. Subclasses choose only the stacking direction through IsHorz. Placing
 * axis 0 runs PrepLayout first and placing axis 1 runs PostLayout last, so a pass is expected to
 * handle axis 0 then axis 1, each calculated before it is set. Fill and Native let children grow
 * by flexible share, while the Avg modes spread children evenly across the inner size.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing = 0;

		public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }

		[SerializeField] protected ChildExpandMode m_ChildExpandMode;

		public ChildExpandMode childExpandMode { get { return m_ChildExpandMode; } set { SetProperty(ref m_ChildExpandMode, value); } }

		protected HorizontalOrVerticalLayoutGroup()
		{}

		public abstract bool IsHorz { get; }

		protected virtual void PrepLayout () {

		}

		protected virtual void PostLayout () {

		}

		public override void CalculateLayout (int axis, out float best_size, out float flexible_size) {
			OnPrepCalculateLayout(axis);
			CalcAlongAxis(axis, !IsHorz, out best_size, out flexible_size);
			
			// Cached per axis and read by SetChildrenAlongAxis as this group's content size;
			// setting an axis before calculating it uses the previous pass's value.
			_total_best_size[axis] = best_size;
		}

		private Vector2 _total_best_size;

		public override void SetChildrenLayout (int axis) {
			SetChildrenAlongAxis(axis, !IsHorz);
		}

		protected virtual void OnPrepCalculateLayout (int axis) {

		}

		protected void CalcAlongAxis(int axis, bool isVertical, out float best_size, out float flexible_size)
		{
			var children = state.GetChildrenLayout();
			float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);
			// Flexible sizes count only in Fill and Native; every other mode reports zero
			// flexibility.
			bool useFlexible = (childExpandMode == ChildExpandMode.Fill || childExpandMode == ChildExpandMode.Native);

			float totalMin = combinedPadding;
			float totalPreferred = combinedPadding;
			float totalFlexible = 0f;

			// True on the cross axis (axis 1 of a horizontal group, axis 0 of a vertical one),
			// where the group is as large as its largest child; otherwise child sizes are summed
			// along the stacking axis.
			bool alongOtherAxis = (isVertical ^ (axis == 1));
			for (int i = 0; i < children.Count; i++)
			{
				UIState child = children[i];
				// self_size stays 0, so totalMin ends up as padding plus spacing only.
				float self_size = 0f;
				float min = child.GetBestSize(axis);
				float flexible = useFlexible ? child.GetFlexibleSize(axis) : 0f;

				if (alongOtherAxis) {
					totalMin = Mathf.Max(self_size + combinedPadding, totalMin);
					totalPreferred = Mathf.Max(min + combinedPadding, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				} else {
					if (childExpandMode == ChildExpandMode.Native) {
						// Native gives every child a share of at least 1, so all children grow
						// when there is spare room.
						flexible = Mathf.Max(flexible, 1);
					}

					totalMin += self_size + spacing;
					totalPreferred += min + spacing;
					totalFlexible += flexible;
				}
			}

			// Removes the spacing added after the last child. Example: padding 10, spacing 5 and
			// best sizes 30 and 40 give 10+30+5+40+5-5 = 85.
			if (!alongOtherAxis && children.Count > 0) {
				totalMin -= spacing;
				totalPreferred -= spacing;
			}

			totalPreferred = Mathf.Max(totalMin, totalPreferred);

			best_size = totalPreferred;
			flexible_size = totalFlexible;
		}

		protected void SetChildrenAlongAxis (int axis, bool isVertical) {
			var children = state.GetChildrenLayout();
			if (axis == 0) {
				PrepLayout();
			}

			if (children.Count == 0) {
				if (axis == 1) {
					PostLayout();
				}
				return;
			}
			
			bool useFlexible = (childExpandMode == ChildExpandMode.Fill || childExpandMode == ChildExpandMode.Native);

			float size = rectTransform.rect.size[axis];
			// Space left for children once padding on both sides is removed.
			float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);

			bool alongOtherAxis = (isVertical ^ (axis == 1));
			if (alongOtherAxis) {
				for (int i = 0; i < children.Count; i++)
				{
					UIState child = children[i];
					
					float min = child.GetBestSize(axis);
					float flexible = useFlexible ? child.GetFlexibleSize(axis) : 0;
					
					KeepSide keep_side = child.keepSide;
					float required_space;

					// On the cross axis, FullSize or any flexible share stretches the child to the
					// inner size; otherwise it keeps its best size. FreePos sets only the size and
					// leaves the position alone.
					if (keep_side == KeepSide.FullSize) {
						required_space = innerSize;
					} else if (flexible > 0) {
						required_space = innerSize;
					} else {
						required_space = min;
					}
					
					if (keep_side == KeepSide.FreePos) {
						SetChildAlongAxis_SizeOnly (i, child.rectTransform, axis, required_space);
					} else {
						float startOffset = GetStartOffset(axis, required_space, keep_side);
						SetChildAlongAxis(i, child.rectTransform, axis, startOffset, required_space);
					}
				}
			}
			else {
				float pos = (axis == 0 ? padding.left : padding.top);
				float this_size = _total_best_size[axis];

				// Fixed at 1, so ExpandChildren always uses each child's full best size.
				float min_max_lerp = 1f;

				// The Avg modes hand the inner size to ExpandChildren and return early, still
				// running PostLayout on axis 1.
				if (!useFlexible) {
					ExpandChildren(axis, innerSize, pos, min_max_lerp);
					if (axis == 1) {
						PostLayout();
					}
					return;
				}

				float total_flexible = state.GetFlexibleSize(axis);
				// With nothing flexible and room to spare, the whole run is aligned as one block
				// of its content size minus padding.
				if (total_flexible == 0 && this_size < size) {
					pos = GetStartOffset ( axis, this_size - (axis == 0 ? padding.horizontal : padding.vertical) );
				}

				float scaleFactor = 0;
				// Spare space is shared out per flexible unit. Example: size 200, this_size 85 and
				// total flexible 2 give 57.5 per unit, so a child with best size 30 and share 1
				// gets 87.5. When there is no spare space, children keep their best size.
				if (size > this_size) {
					if (total_flexible > 0) {
						scaleFactor = (size - this_size) / total_flexible;
					}
				}

				for (int i = 0; i < children.Count; i++)
				{
					UIState child = children[i];
					
					float min = child.GetBestSize(axis);
					float flexible = useFlexible ? child.GetFlexibleSize(axis) : 0;

					if(childExpandMode == ChildExpandMode.Native) {
						flexible = Mathf.Max(flexible, 1);
					}
					
					// child size
					float child_size = min;
					child_size += flexible * scaleFactor;

					SetChildAlongAxis(i, child.rectTransform, axis, pos, child_size);
					pos = pos + child_size + spacing;
				}
			}

			if (axis == 1) {
				PostLayout();
			}
		}

		/// <summary>
		/// Scratch buffer shared by all instances and grown on demand; it holds sizes only for the
		/// length of one ExpandChildren call.
		/// </summary>
		private static float[] sizeChildren = new float[256];

		private void ExpandChildren (int axis, float size, float pos, float minMaxLerp)
		{
			var children = state.GetChildrenLayout();
			int childCount = children.Count;

			if (sizeChildren.Length < childCount) {
				sizeChildren = new float[childCount];
			}

			float totalSize = 0;

			for (int i=0; i<childCount; i++) {
				UIState child = children[i];

				float min = 0;
				float preferred = child.GetBestSize(axis);
				float new_size = Mathf.Lerp(min, preferred, minMaxLerp);

				sizeChildren[i] = new_size;
				totalSize += new_size;
			}
			
			// A lone child is centred in the size, whatever the mode.
			if (childCount == 1) {
				SetChildAlongAxis(0, children[0].rectTransform, axis, pos + (size - sizeChildren[0]) / 2f, sizeChildren[0]);
				return;
			}

			// AvgCenter puts child centers at equal steps. Example: size 300 and three children
			// give a step of 150 and centers at 0, 150 and 300 from pos. AvgCenterEdge uses
			// childCount + 1 divisions, which gives a step of 75 and centers at 75, 150 and 225.
			if(childExpandMode == ChildExpandMode.AvgCenter || childExpandMode == ChildExpandMode.AvgCenterEdge) {
				int edgeMode = childExpandMode == ChildExpandMode.AvgCenterEdge ? 1 : 0;

				int division = childCount - 1;
				if(edgeMode == 1) {
					division = childCount + 1;
				}

				float partialSize = size / division;

				if (edgeMode == 1) {
					pos += partialSize;
				}

				for (int i=0; i<childCount; i++) {
					UIState child = children[i];

					float thisSize = sizeChildren[i];
					float thisPos = pos - thisSize / 2f;

					SetChildAlongAxis(i, child.rectTransform, axis, thisPos, thisSize);

					pos += partialSize;
				}
				return;
			}

			// AvgSpace keeps equal gaps between children. Example: size 300 with child sizes
			// summing to 120 over three children gives gaps of 90. AvgSpaceEdge also adds a gap at
			// both ends, 45 each. The gaps turn negative when the children are larger than the
			// size.
			if (childExpandMode == ChildExpandMode.AvgSpace || childExpandMode == ChildExpandMode.AvgSpaceEdge) {
				int edgeMode = childExpandMode == ChildExpandMode.AvgSpaceEdge ? 1 : 0;

				int division = childCount - 1;
				if(edgeMode == 1) {
					division = childCount + 1;
				}

				float diff = (size - totalSize) / division;

				if(edgeMode == 1) {
					pos += diff;
				}

				for (int i=0; i<childCount; i++) {
					UIState child = children[i];

					float thisSize = sizeChildren[i];
					float thisPos = pos;

					SetChildAlongAxis(i, child.rectTransform, axis, thisPos, thisSize);

					pos += thisSize + diff;
				}
				return;
			}
		}
	}
}
