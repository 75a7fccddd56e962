/*
 * Carries widget event details plus a drag record whose helpers turn pixel offsets into rates
 * relative to half the dragged area's size.
 */
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class UIEventData : BaseEventData
	{
		public UIBehaviour item;
		public bool canceled;
		public PointerEventData pointerEventData;
		public string str1;
		public GameObject go1;
		public DragEventData drag_data;
		public object data;
		
		public UIEventData()
			: base(null)
		{
			
		}
		
		public override void Reset()
		{
			base.Reset();
			
			item = null;
			canceled = false;
			pointerEventData = null;
			str1 = null;
			go1 = null;
			drag_data = null;
			data = null;
		}
	}
	
	public class DragEventData
	{
		public Vector2 size;
		public Vector2 start_pos;
		public Vector2 cur_pos;
		public Vector2 delta;
		
		public DragEventData()
		{
			
		}
		
		public Vector2 GetTotalDragRate()
		{
			return GetDragRate(cur_pos - start_pos);
		}
		
		public Vector2 GetDeltaDragRate()
		{
			return GetDragRate(delta);
		}
		
		/// <summary>
		/// Half the size maps a drag from centre to edge to 1: with size 200x100, an offset of
		/// (50,-25) gives (0.5,-0.5). A zero or negative size gives zero instead of dividing.
		/// </summary>
		private Vector2 GetDragRate(Vector2 offset)
		{
			if (size.x > 0 && size.y > 0)
			{
				float x = offset.x / (size.x / 2);
				float y = offset.y / (size.y / 2);
				
				return new Vector2(x, y);
			}
			else
				return Vector2.zero;
		}
	}
}
