/*
 * Gives table cells equal sizes per column. The group's children are rows and their children are
 * cells. On the axis across the stacking direction, each cell's best size is replaced by the
 * largest best size in its column, and then each row recalculates itself. Sizes are gathered in a
 * static grid shared by all instances, 32 by 32 at first and grown to fit a larger table.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[AddComponentMenu ("Layout/Table Layout Group", 151)]
	[RequireComponent (typeof (HorizontalOrVerticalLayoutGroup))]
	public class TableLayoutGroup : LayoutCalculate
	{
		private static float[,] s_tabPos = new float[32, 32];

		public override void CalculateChildrenLayout (int axis) {
			var group = state.GetGroup() as HorizontalOrVerticalLayoutGroup;
			// Cells are measured on the axis across the row stacking: axis 1 for a horizontal
			// group, axis 0 otherwise.
			int group_axis = group.IsHorz ? 1 : 0;

			if (axis != group_axis) {
				return;
			}

			var children = state.GetChildrenLayout();
			int childrenCount = children.Count;

			// 表格超出时扩大
			int cols = s_tabPos.GetLength(1);
			for (int y=0; y<childrenCount; ++y) {
				cols = Mathf.Max(cols, children[y].GetChildrenLayout().Count);
			}
			if (childrenCount > s_tabPos.GetLength(0) || cols > s_tabPos.GetLength(1)) {
				s_tabPos = new float[Mathf.Max(childrenCount, s_tabPos.GetLength(0)), cols];
			}

			// 地址重置
			for (int y=0; y<s_tabPos.GetLength(0); ++y) {
				for (int x=0; x<s_tabPos.GetLength(1); ++x) {
					// Slots without a cell keep float.MinValue, so they never win a column
					// maximum.
					s_tabPos[y, x] = float.MinValue;
				}
			}

			// 最大元素数量
			int count = 0;

			for (int y=0; y<childrenCount; ++y) {
				var row = children[y];
				var rowChildren = row.GetChildrenLayout();
				int rowChildrenCount = rowChildren.Count;

				if(count < rowChildrenCount) {
					count = rowChildrenCount;
				}

				for (int x=0; x<rowChildrenCount; ++x) {
					var cell = rowChildren[x];

					s_tabPos[y, x] = cell.GetBestSize(group_axis);
				}
			}

			// 设置宽度
			for(int x = 0; x < count; x++) {
				float maxSize = s_tabPos[0, x];

				for (int y = 1; y < childrenCount; y++) {
					float w = s_tabPos[y, x];

					if(w > maxSize) {
						maxSize = w;
					}
				}

				// Row 0 doubles as the result row that holds each column's maximum.
				s_tabPos[0, x] = maxSize;
			}

			for (int y=0; y<childrenCount; ++y) {
				var row = children[y];
				var rowChildren = row.GetChildrenLayout();
				int rowChildrenCount = rowChildren.Count;

				for (int x=0; x<rowChildrenCount; ++x) {
					var cell = rowChildren[x];

					cell.SetBestSize(group_axis, s_tabPos[0, x]);
				}

				// Each row recalculates only after all its cells have their column sizes.
				row.CalculateSelfLayout(axis);
			}
		}
	}
}
