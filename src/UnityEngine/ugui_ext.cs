/*
 * Helpers over GameObjects, Transforms and RectOffsets that the UI and the panel framework share.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
	/// <summary>
	/// Static and extension helpers for Unity scene objects: graying every Graphic under a node by
	/// swapping its material, walking up from a node to find a component by type, building a
	/// slash-joined name path from the root, adding a component only when it is missing, moving a
	/// sibling only when its index differs, and copying a RectOffset.
	/// </summary>
	public static class ugui_ext
	{
		/// <summary>
		/// Reused buffer that GetComponentsInChildren fills and SetGrayAll clears at the end, so no
		/// Graphic stays referenced between calls.
		/// </summary>
		static List<Graphic> s_graphic_list = new List<Graphic>();

		// 把 go 下所有 Graphic 换成灰色材质 (gray 为 false 时换回默认材质)
		// include_inactive: 也处理隐藏的节点; gray_text: Text 也变灰
		public static void SetGrayAll(GameObject go, bool gray, bool include_inactive, bool gray_text)
		{
			Material mat = gray ? GraphicAssets.grayGraphicMaterial : null;
			go.GetComponentsInChildren<Graphic>(include_inactive, s_graphic_list);
			for (int i = 0; i < s_graphic_list.Count; i++)
			{
				Graphic g = s_graphic_list[i];
				if (!gray_text && g is Text)
				{
					continue;
				}
				g.material = mat;
			}
			s_graphic_list.Clear();
		}

		// 从自身向上查找, 第一个带有该类型 (可以是接口) 组件的节点
		public static Component GetComponentInParentEx(this GameObject go, Type type)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				Component c = t.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public static T GetComponentInParentEx<T>(this GameObject go) where T : class
		{
			// The as cast turns a null result into a null T.
			return GetComponentInParentEx(go, typeof(T)) as T;
		}

		// 从根节点开始的名字路径, 如 "ui_main/top/btn_ok"
		public static string GetPath(GameObject go)
		{
			StringBuilder sb = new StringBuilder(go.name);
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				// Each ancestor is prepended as '/' then its name, so the name lands before the
				// slash; for btn_ok under top under ui_main: "btn_ok" → "top/btn_ok" →
				// "ui_main/top/btn_ok".
				sb.Insert(0, '/');
				sb.Insert(0, t.name);
			}
			return sb.ToString();
		}

		// 按路径得到的键, 同一路径上的节点 (如重新打开的同一界面) 得到同一个键
		public static string GetUniKeyByPath(GameObject go)
		{
			return GetPath(go);
		}

		public static T GetOrCreateComponent<T>(this GameObject go) where T : Component
		{
			T c = go.GetComponent<T>();
			if (c == null)
			{
				c = go.AddComponent<T>();
			}
			return c;
		}

		public static void SetSiblingIndexIfNeed(this Transform t, int index)
		{
			if (t.GetSiblingIndex() != index)
			{
				t.SetSiblingIndex(index);
			}
		}

		public static RectOffset Clone(this RectOffset o)
		{
			// Returns a separate RectOffset, so editing the copy leaves the original unchanged.
			return new RectOffset(o.left, o.right, o.top, o.bottom);
		}
	}
}
