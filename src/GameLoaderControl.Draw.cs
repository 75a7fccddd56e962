/*
 * IMGUI rows of the platform choice screen: a row of equal buttons or of toggles, centred across
 * rc with its top at y. Each gives back the rect the whole row took, so the next row can go below.
 */
using UnityEngine;

public partial class GameLoaderControl
{
	// 返回点击的索引, 没有点击返回-1
	static int DrawButtonList(Rect rc, float y, string[] names, int width, int height, int gap,
	                          out Rect rc_list)
	{
		rc_list = GetRowRect(rc, y, names.Length, width, height, gap);

		int clicked = -1;
		for (int i = 0; i < names.Length; ++i)
		{
			if (GUI.Button(GetItemRect(rc_list, i, width, gap), names[i]))
			{
				clicked = i;
			}
		}
		return clicked;
	}

	// 单选, 返回选中的索引
	static int DrawToggleList(Rect rc, float y, int sel, string[] names, int width, int height, int gap,
	                          out Rect rc_list)
	{
		rc_list = GetRowRect(rc, y, names.Length, width, height, gap);

		int new_sel = sel;
		for (int i = 0; i < names.Length; ++i)
		{
			if (GUI.Toggle(GetItemRect(rc_list, i, width, gap), i == sel, names[i]) && i != sel)
			{
				new_sel = i;
			}
		}
		return new_sel;
	}

	static Rect GetRowRect(Rect rc, float y, int count, int width, int height, int gap)
	{
		float row_width = count > 0 ? count * width + (count - 1) * gap : 0;
		return new Rect(rc.x + (rc.width - row_width) / 2, y, row_width, height);
	}

	static Rect GetItemRect(Rect rc_list, int index, int width, int gap)
	{
		return new Rect(rc_list.x + index * (width + gap), rc_list.y, width, rc_list.height);
	}
}
