namespace UnityEngine.UI
{
	/// <summary>
	/// Position as UV1.
	/// Stores the vertex positions in the UV1 channel (texcoord1).
	/// </summary>
	[AddComponentMenu("UI/Effects/Position As UV1", 16)]
	public class PositionAsUV1 : BaseVertexEffect
	{
		protected PositionAsUV1()
		{}

        public override int order
        {
            get
            {
                return 1;
            }
        }

        public override void ModifyVertices(VertexBuff verts)
        {
            if (!IsActive())
                return;

            UIVertex[] buff = verts.Buff;
			for (int i = 0; i < verts.Count; i++)
            {
                Vector3 pos = buff[i].position;
                buff[i].uv1.Set(pos.x, pos.y);
			}
		}
	} // class PositionAsUV1

} // namespace UnityEngine.UI
