/*
 * Runs the input modules on its GameObject and keeps the selected object. Every frame Update
 * hands the input to the first enabled module that wants it (the mouse module while no finger
 * touches the screen, the touch module while one does). The selection changes through
 * SetSelectedGameObject, which sends deselect to the old object and select to the new one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
	[AddComponentMenu("Event/Event System")]
	public class EventSystem : MonoBehaviour
	{
		[SerializeField]
		private int m_DragThreshold = 5;

		private GameObject m_CurrentSelected;

		private List<BaseInputModule> m_Modules = new List<BaseInputModule>();

		protected EventSystem()
		{
		}

		/// <summary>
		/// In pixels: a press that moves this far is a drag.
		/// </summary>
		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		/// <summary>
		/// Selecting the object already selected does nothing; null only deselects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (selected == m_CurrentSelected)
				return;

			GameObject old = m_CurrentSelected;
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
			ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
		}

		protected virtual void Update()
		{
			GetComponents<BaseInputModule>(m_Modules);
			for (int i = 0; i < m_Modules.Count; i++)
			{
				BaseInputModule module = m_Modules[i];
				if (module.isActiveAndEnabled && module.ShouldActivateModule())
				{
					module.Process();
					break;
				}
			}
		}
	}
}
