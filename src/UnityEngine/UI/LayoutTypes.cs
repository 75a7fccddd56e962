/*
 * Values the layout pass reads from each UIState and group. KeepSide tells a layout group how to
 * place a child across its stacking direction, UseContentSize which sizes a node takes from its
 * content instead of its own rect, and ChildExpandMode how a row or column hands out its length.
 */
using System;

namespace UnityEngine.UI
{
	public enum KeepSide
	{
		// 跟随父节点的childAlignment
		None = 0,
		// 撑满父节点去掉padding后的大小
		FullSize,
		// 只设置大小, 位置由外部控制(如ListSlideAnim)
		FreePos,
	}

	[Flags]
	public enum UseContentSize
	{
		kNone = 0,
		// 宽度取内容大小: group的计算值, 否则graphic的最佳大小
		kMinWidth = 1,
		kMinHeight = 2,
		// 取父节点的大小减去父节点group的padding, 而不是内容大小
		kParentPadding = 4,
	}

	public enum ChildExpandMode
	{
		// 按flexible比例拉伸子节点
		Fill = 0,
		// 每个子节点至少一份flexible
		Native,
		// 子节点中心等距, 首尾在两端
		AvgCenter,
		// 子节点中心等距, 两端也留出一份
		AvgCenterEdge,
		// 子节点间隔相等, 首尾贴边
		AvgSpace,
		// 子节点间隔相等, 两端也留出间隔
		AvgSpaceEdge,
	}
}
