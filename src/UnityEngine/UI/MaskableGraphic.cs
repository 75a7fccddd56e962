/*
 * A Graphic that a Mask clips: under an enabled Mask, or with one on its own object, it draws with
 * the stencil counterpart of its material from GraphicAssets.
 */
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
		public override Material materialForRendering
		{
			get { return GetMaskMaterial(material); }
		}

		protected Material GetMaskMaterial(Material mat)
		{
			Mask mask = state.GetMask();
			if (state.maskDepth > 0 || (mask != null && mask.MaskEnabled()))
			{
				return GraphicAssets.GetStencilMaterial(mat);
			}
			return mat;
		}
	}
}
