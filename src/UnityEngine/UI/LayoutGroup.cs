/*
 * Base of the components that lay out the children of their UIState. The layout pass asks a group
 * for its best and flexible size per axis (CalculateLayout) and then lets it place its children
 * (SetChildrenLayout), axis 0 before axis 1. A child is placed from the group's left or top edge;
 * whatever room the children leave is shared out by childAlignment after the padding.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	[RequireComponent (typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		public RectOffset padding { get { return m_Padding; } }

		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { SetProperty(ref m_ChildAlignment, value); } }

		protected LayoutGroup()
		{}

		protected RectTransform rectTransform
		{
			get { return state.rectTransform; }
		}

		// 计算自己在axis上的大小, 子节点的大小已经计算好
		public abstract void CalculateLayout(int axis, out float best_size, out float flexible_size);

		// 根据计算好的大小, 设置子节点在axis上的位置和大小
		public abstract void SetChildrenLayout(int axis);

		protected override void OnInitState()
		{
			state.SetGroup(this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetLayoutDirty();
		}

		protected override void OnDisable()
		{
			SetLayoutDirty();
			base.OnDisable();
		}

		// 外部改变了大小需要重新布局, 布局过程中自己设置的大小不算
		protected override void OnRectTransformDimensionsChange()
		{
			SetLayoutDirtyOnSizeChange();
		}

		protected void SetProperty<T>(ref T currentValue, T newValue) where T : struct
		{
			if (SetPropertyUtility.SetStruct(ref currentValue, newValue))
			{
				SetLayoutDirty();
			}
		}

		// 从父节点的左边或上边开始放置
		protected void SetChildAlongAxis(int index, RectTransform rect, int axis, float pos, float size)
		{
			rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
		}

		// 位置由别处控制, 只改大小
		protected void SetChildAlongAxis_SizeOnly(int index, RectTransform rect, int axis, float size)
		{
			rect.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size);
		}

		// 子节点占用required_space(不含padding)时, 按childAlignment算出的起始位置
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float inner = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical);
			float start = (axis == 0 ? padding.left : padding.top);
			return start + (inner - requiredSpaceWithoutPadding) * GetAlignmentOnAxis(axis);
		}

		// FullSize的子节点撑满, 总是从padding开始; 其他跟随childAlignment
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding, KeepSide keep_side)
		{
			if (keep_side == KeepSide.FullSize)
			{
				return (axis == 0 ? padding.left : padding.top);
			}
			return GetStartOffset(axis, requiredSpaceWithoutPadding);
		}

		// 0: 左/上, 0.5: 居中, 1: 右/下
		float GetAlignmentOnAxis(int axis)
		{
			int a = (int)childAlignment;
			if (axis == 0)
			{
				return (a % 3) * 0.5f;
			}
			return (a / 3) * 0.5f;
		}
	}
}
