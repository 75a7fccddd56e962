/*
 * Clips the children to the Graphic on the same object. UIState counts the enabled masks above
 * each node as its maskDepth; turning a mask on or off resets that count below it.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Mask", 13)]
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class Mask : UIBehaviour
	{
		static List<UIState> s_state_list = new List<UIState>();

		[NonSerialized]
		private Graphic m_Graphic;

		protected Mask()
		{
		}

		public Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
				{
					m_Graphic = GetComponent<Graphic>();
				}
				return m_Graphic;
			}
		}

		public bool MaskEnabled()
		{
			return IsActive() && graphic != null;
		}

		protected override void OnInitState()
		{
			state.SetMask(this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			ResetChildren();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			ResetChildren();
		}

		// 子节点缓存的 mask 深度失效, Reset 同时让它们的 Graphic 重建
		void ResetChildren()
		{
			GetComponentsInChildren<UIState>(true, s_state_list);
			for (int i = 0; i < s_state_list.Count; i++)
			{
				s_state_list[i].Reset();
			}
			s_state_list.Clear();
		}
	}
}
