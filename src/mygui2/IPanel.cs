/*
 * What UIChain asks of a panel: its place in the chain (depth, thickness), how it takes the mouse
 * and what it hides below it.
 */
using System;

namespace mygui2
{
	public interface IPanel
	{
		PanelInfo info { get; }
		//越大越靠前
		int depth { get; }
		//占用的层数，planeDistance按 thickness * 100 累加
		int thickness { get; }
		//不受下层HideUI影响
		bool ignore_hide_ui { get; }
		bool mouseEnabled { get; }
		ShowMode showMode { get; }
		HideFlag hideFlag { get; }
		//HideFlag起作用的程度，0~1
		float hideAlpha { get; }
		//自身的不透明度，0~1
		float selfAlpha { get; }

		//点击了下层界面
		void OnClickBelow(string btn_id);
		//返回键，处理了返回true
		bool OnPressBack();
	}

	public enum ShowMode
	{
		Normal,
		Effect,
		//模态：挡住下层的点击
		Modal,
		ModalEffect,
	}

	[Flags]
	public enum HideFlag
	{
		None = 0,
		//隐藏下层界面
		HideUI = 1,
		//隐藏场景
		HideScene = 2,
		//与HideScene一起用：自身完全打开时，即使被上层界面挡住也隐藏场景
		HideScene_IgnoreUpPanels = 4,
	}
}
