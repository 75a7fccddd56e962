/*
 * Base of every drawn UI element. A dirty mark goes to the UIState graphic list, and
 * CanvasUpdateRegistry.PerformUpdate then calls Rebuild(PreRender): the material and texture go to
 * the CanvasRenderer, OnFillVBO fills the shared VertexBuff, every IVertexModifier on the object
 * changes it from the lowest order up, and VertexBuff.SetVertices hands the result to the renderer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum RaycastType
	{
		Default,	// 只在自身矩形内接受射线
		Always,		// 全屏接受射线, 模态界面用来挡住下面的界面
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public abstract class Graphic : UIBehaviour
	{
		// 一个网格最多的顶点数, 所有 Graphic 共用这一个缓冲
		const int MAX_VERTEX = 65000;
		/// <summary>
		/// Created on the first Rebuild. Rebuild clears it before OnFillVBO, so nothing in it
		/// carries over from one graphic's rebuild to the next.
		/// </summary>
		static VertexBuff s_vbo;
		/// <summary>
		/// Scratch list that ModifyVertices clears and refills on every call, so it holds the
		/// modifiers of only the graphic being rebuilt.
		/// </summary>
		static List<IVertexModifier> s_modifier_list = new List<IVertexModifier>();

		[SerializeField]
		protected Material m_Material;
		[SerializeField]
		private Color m_Color = Color.white;
		[SerializeField]
		private RaycastType m_RaycastType;

		[NonSerialized]
		private RectTransform m_RectTransform;
		[NonSerialized]
		private CanvasRenderer m_CanvasRender;
		/// <summary>
		/// Each CrossFadeAlpha raises this. A running FadeAlpha holds the value it started with and
		/// stops once the two differ.
		/// </summary>
		[NonSerialized]
		private int m_FadeId;

		protected Graphic()
		{
		}

		public Color color
		{
			get { return m_Color; }
			set
			{
				// SetStruct returns true only for a different value, so assigning the same color
				// does not trigger a rebuild.
				if (SetPropertyUtility.SetStruct(ref m_Color, value))
				{
					SetVerticesDirty();
				}
			}
		}

		public virtual RaycastType raycastType
		{
			get { return m_RaycastType; }
			set { m_RaycastType = value; }
		}

		public RectTransform rectTransform
		{
			get
			{
				if (m_RectTransform == null)
				{
					m_RectTransform = transform as RectTransform;
				}
				return m_RectTransform;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRender == null)
				{
					m_CanvasRender = GetComponent<CanvasRenderer>();
				}
				return m_CanvasRender;
			}
		}

		public virtual Material defaultMaterial
		{
			get { return GraphicAssets.defaultGraphicMaterial; }
		}

		public virtual Material material
		{
			// With no material set, the virtual defaultMaterial is used. This is how Text gets the
			// text material without storing one.
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value)
				{
					return;
				}
				m_Material = value;
				// Rebuild is what passes the material to the CanvasRenderer, so a material change
				// has to go through the vertices-dirty path as well.
				SetVerticesDirty();
			}
		}

		// 真正交给 CanvasRenderer 的材质, MaskableGraphic 在 Mask 下换成 stencil 材质
		public virtual Material materialForRendering
		{
			get { return material; }
		}

		public virtual Texture mainTexture
		{
			get { return GraphicAssets.whiteTexture; }
		}

		protected override void OnInitState()
		{
			state.SetGraphic(this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetVerticesDirty();
			SetLayoutDirty();
		}

		protected override void OnDisable()
		{
			// Clears what the renderer holds, so nothing of the disabled graphic stays drawn until
			// it is enabled and rebuilt again.
			canvasRenderer.Clear();
			SetLayoutDirty();
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetVerticesDirty();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			SetVerticesDirty();
		}

		public void SetVerticesDirty()
		{
			// There is no separate material-dirty path. Any dirty mark leads to one Rebuild, which
			// resets both the material and the mesh.
			SetGraphicDirty();
		}

		// 父节点变化后, Mask 深度要重新取, 材质可能跟着变
		public void ClearCanvas()
		{
			SetVerticesDirty();
		}

		public virtual void Rebuild(CanvasUpdate update)
		{
			// Every update phase except PreRender is ignored.
			if (update != CanvasUpdate.PreRender)
			{
				return;
			}
			CanvasRenderer cr = canvasRenderer;
			cr.SetMaterial(materialForRendering, mainTexture);

			if (s_vbo == null)
			{
				s_vbo = new VertexBuff(MAX_VERTEX);
			}
			VertexBuff vbo = s_vbo;
			// The order matters: clear, fill the base quads, let the modifiers change them, then
			// hand the finished buffer to the renderer.
			vbo.Clear();
			OnFillVBO(vbo);
			ModifyVertices(vbo);
			vbo.SetVertices(cr);
		}

		// 按 order 从小到大调用, order 相同的按组件顺序
		void ModifyVertices(VertexBuff vbo)
		{
			List<IVertexModifier> mods = s_modifier_list;
			mods.Clear();
			List<Component> list = ComponentListPool.Get();
			GetComponents<Component>(list);
			for (int i = 0; i < list.Count; i++)
			{
				var m = list[i] as IVertexModifier;
				if (m == null)
				{
					continue;
				}
				// This is an insertion sort that steps back only past strictly greater orders.
				// With orders [0, 2] already in the list, a new 2 lands after the old 2 and a new
				// 1 lands at index 1, so equal orders keep their component order.
				int j = mods.Count;
				while (j > 0 && mods[j - 1].order > m.order)
				{
					j--;
				}
				mods.Insert(j, m);
			}
			// The pooled component list goes back right after sorting. Only the sorted modifiers
			// are needed for the calls below.
			ComponentListPool.Release(list);

			for (int i = 0; i < mods.Count; i++)
			{
				mods[i].ModifyVertices(vbo);
			}
		}

		// 默认画满整个矩形
		protected virtual void OnFillVBO(VertexBuff vbo)
		{
			// The UV (0,0,1,1) maps the whole texture onto the rect.
			AddQuad(vbo, rectTransform.rect, new Vector4(0, 0, 1, 1));
		}

		// 加一个四边形: 左下, 左上, 右上, 右下; uv 的 xy 为左下, zw 为右上
		protected void AddQuad(VertexBuff vbo, Rect rc, Vector4 uv)
		{
			UIVertex v = UIVertex.simpleVert;
			// Vertex color comes from color, while CrossFadeAlpha works on the renderer's alpha,
			// so the two multiply rather than overwrite each other.
			v.color = color;

			// For a rect at (0,0) with size 100x50, the four corners come out as (0,0), (0,50),
			// (100,50), (100,0).
			v.position = new Vector3(rc.xMin, rc.yMin);
			v.uv0 = new Vector2(uv.x, uv.y);
			vbo.Add(ref v);

			v.position = new Vector3(rc.xMin, rc.yMax);
			v.uv0 = new Vector2(uv.x, uv.w);
			vbo.Add(ref v);

			v.position = new Vector3(rc.xMax, rc.yMax);
			v.uv0 = new Vector2(uv.z, uv.w);
			vbo.Add(ref v);

			v.position = new Vector3(rc.xMax, rc.yMin);
			v.uv0 = new Vector2(uv.z, uv.y);
			vbo.Add(ref v);
		}

		// 布局用的大小, 由 UIState 在 UseContentSize 时读取
		public abstract float GetBestSize(int axis);

		// 改变 CanvasRenderer 的 alpha, 顶点颜色不变; 新的渐变取代还在进行的渐变
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			// The id is raised before the instant branch too, so even an immediate set stops a
			// fade that is still running.
			m_FadeId++;
			// A coroutine cannot run on an inactive object, so in that case, or with no duration,
			// the alpha is set at once.
			if (duration <= 0 || !gameObject.activeInHierarchy)
			{
				canvasRenderer.SetAlpha(alpha);
				return;
			}
			StartCoroutine(FadeAlpha(m_FadeId, canvasRenderer.GetAlpha(), alpha, duration, ignoreTimeScale));
		}

		IEnumerator FadeAlpha(int fade_id, float from, float to, float duration, bool ignoreTimeScale)
		{
			float elapsed = 0;
			while (elapsed < duration)
			{
				// The wait comes first, so the first alpha change happens one frame after the
				// call. The id is checked after every wait.
				yield return null;
				if (fade_id != m_FadeId)
				{
					yield break;
				}
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				// For a fade from 1 to 0 over 0.5 s, the alpha reads 0.5 at 0.25 s. Mathf.Lerp
				// clamps t, so a last step past the duration still ends exactly on the target
				// value.
				canvasRenderer.SetAlpha(Mathf.Lerp(from, to, elapsed / duration));
			}
		}
	}
}
