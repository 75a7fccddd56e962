namespace UnityEngine.UI
{
    /// <summary>
    /// Adds a shadow to a graphic.
    /// </summary>
    /// <remarks>
    /// This component must live on the same GameObject as a graphic component (Text or Image).
    /// </remarks>
    [AddComponentMenu("UI/Effects/Shadow", 14)]
    public class Shadow : BaseVertexEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        protected Shadow()
        {}

        /// <summary>
        /// Color for the shadow effect.
        /// </summary>
        public Color effectColor
        {
            get { return m_EffectColor; }
            set
            {
                m_EffectColor = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        /// <summary>
        /// How far is the shadow from the graphic.
        /// </summary>
        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set
            {
                if (value.x > 600)
                    value.x = 600;
                if (value.x < -600)
                    value.x = -600;
                if (value.y > 600)
                    value.y = 600;
                if (value.y < -600)
                    value.y = -600;

                if (m_EffectDistance == value)
                    return;

                m_EffectDistance = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Should the shadow inherit the alpha from the graphic?
        /// </summary>
        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
            set
            {
                m_UseGraphicAlpha = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        protected void ApplyShadow(VertexBuff verts, Color32 color, int start, int end, float x, float y)
        {
            UIVertex[] buff = verts.Buff;
            for (int i = start; i < end; i++)
            {
                verts.Add(ref buff[i]);

                buff[i].position.x += x;
                buff[i].position.y += y;
                Color32 new_color = color;
                if (m_UseGraphicAlpha)
                    new_color.a = (byte)((new_color.a * buff[i].color.a) / 255);
                buff[i].color = new_color;
            }
        }

        public override int order
        {
            get { return 2; }
        }

        public override void ModifyVertices(VertexBuff verts)
        {
            if (!IsActive())
                return;

            ApplyShadow(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
        }
    }
} // namespace UnityEngine.UI
