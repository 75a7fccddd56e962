/*
 * A component that changes a Graphic's vertices after OnFillVBO. Graphic.Rebuild calls every
 * modifier on its object from the lowest order to the highest.
 */
namespace UnityEngine.UI
{
	public interface IVertexModifier
	{
		int order { get; }
		void ModifyVertices(VertexBuff verts);
	}
}
