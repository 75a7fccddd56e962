/*
 * A row or column of list lines, laid out as HorizontalOrVerticalLayoutGroup does; m_IsHorz picks
 * the direction. GetRawPadding hands out the padding object itself, as set on the list, for a
 * caller such as ListSlideAnim that copies it and places lines from it by hand.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[AddComponentMenu ("Layout/List", 152)]
	public class List : HorizontalOrVerticalLayoutGroup
	{
		[SerializeField] protected bool m_IsHorz = false;

		public override bool IsHorz { get { return m_IsHorz; } }

		public RectOffset GetRawPadding()
		{
			return m_Padding;
		}
	}
}
