/*
 * Base for components that register with the shared layout state and get per-axis hooks to adjust
 * child or own sizes; both hooks do nothing by default.
 */
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[RequireComponent (typeof (RectTransform))]
	public abstract class LayoutCalculate : UIBehaviour
	{
		protected override void OnInitState () {
			state.SetCalculate(this);
		}

		public virtual void CalculateChildrenLayout (int axis) {

		}

		public virtual void CalculateSelfLayout (int axis) {

		}
	}
}
