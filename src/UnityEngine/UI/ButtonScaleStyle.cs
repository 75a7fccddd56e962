/*
 * The press effects ButtonScaleUtil knows: small buttons shrink when pressed, big ones grow.
 */
namespace UnityEngine.UI
{
	public enum ButtonScaleStyle
	{
		small0,
		small1,
		big0,
		big1,
	}
}
