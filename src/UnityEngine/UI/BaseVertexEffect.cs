/*
 * Base for components that change a Graphic's vertices held in a VertexBuff; each effect supplies
 * its own order value.
 */
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	// 复制自 BaseMeshEffect
	public abstract class BaseVertexEffect : UIBehaviour, IVertexModifier
	{
        [NonSerialized]
        private Graphic m_Graphic;
		
		public abstract int order { get; }
		public abstract void ModifyVertices(VertexBuff verts);
        
        protected BaseVertexEffect()
        {
        }
        
        protected Graphic graphic
        {
            get
            {
                // The Graphic on the same object is looked up once and cached;
                // SetGraphicVerticesDirty does nothing without one.
                if (m_Graphic == null && this != null)
                {
                    m_Graphic = GetComponent<Graphic>();
                }
                return m_Graphic;
            }
        }
        
        protected void SetGraphicVerticesDirty()
        {
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }
    }
}
