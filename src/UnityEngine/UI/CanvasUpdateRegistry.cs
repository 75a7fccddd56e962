/*
 * Runs the UI rebuild once a frame: every dirty layout root from UIState goes through the three
 * layout steps, then every dirty graphic is rebuilt for rendering. It runs from
 * Canvas.willRenderCanvases until DisableAutoUpdate, after which the owner calls PerformUpdate
 * itself (App.FireLateUpdate).
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum CanvasUpdate
	{
		Prelayout = 0,
		Layout = 1,
		PostLayout = 2,
		PreRender = 3,
	}

	public interface ICanvasElement
	{
		void Rebuild(CanvasUpdate executing);
	}

	public class CanvasUpdateRegistry
	{
		static CanvasUpdateRegistry s_Instance;

		bool _performing_layout;

		protected CanvasUpdateRegistry()
		{
			Canvas.willRenderCanvases += PerformUpdate;
		}

		public static CanvasUpdateRegistry instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new CanvasUpdateRegistry();
				}
				return s_Instance;
			}
		}

		// 再次调用无害: 移除未订阅的处理函数什么也不做
		public void DisableAutoUpdate()
		{
			Canvas.willRenderCanvases -= PerformUpdate;
		}

		public void PerformUpdate()
		{
			// 先布局, 布局会改变大小, 使图形变脏, 所以图形列表要在布局之后取
			List<UIState> list = UIState.GetSortedLayoutRebuildList();
			_performing_layout = true;
			for (int u = (int)CanvasUpdate.Prelayout; u <= (int)CanvasUpdate.PostLayout; u++)
			{
				for (int i = 0; i < list.Count; i++)
				{
					// 列表可能还留着已销毁的节点
					if (list[i])
					{
						list[i].Rebuild((CanvasUpdate)u);
					}
				}
			}
			_performing_layout = false;

			list = UIState.GetGraphicRebuildList();
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i])
				{
					list[i].Rebuild(CanvasUpdate.PreRender);
				}
			}
		}

		public static bool IsRebuildingLayout()
		{
			return instance._performing_layout;
		}
	}
}
