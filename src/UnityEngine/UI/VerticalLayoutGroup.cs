/*
 * Vertical stack: IsHorz returns false, so the base stacks children along axis 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[AddComponentMenu ("Layout/Vertical Layout Group", 151)]
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override bool IsHorz { get { return false; } }
	}
}
