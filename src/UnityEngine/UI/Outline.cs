/*
 * Draws an outline by calling ApplyShadow four times, once for each sign combination of
 * effectDistance x and y.
 */
namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/Outline", 15)]
	public class Outline : Shadow
	{
		protected Outline()
		{
		}
		
		public override int order
		{
			get { return 3; }
		}
		
		public override void ModifyVertices(VertexBuff verts)
		{
			if (!IsActive())
				return;
			
			int	start = 0;
			int end = verts.Count;
			
			ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);
			
			// Each later call starts at the Count recorded before the previous call, while every
			// call passes the current Count as its end.
			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);
			
			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);
			
			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);
		}
	}
}
