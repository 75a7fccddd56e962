/*
 * Event data for axis moves, starting with a zero vector and no direction until whatever raises
 * the event fills them.
 */
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem)
			: base(eventSystem)
		{
			moveVector = Vector2.zero;
			moveDir = MoveDirection.None;
		}
		
		/// <summary>
		/// The raw input vector associated with this event.
		/// </summary>
		public Vector2 moveVector { get; set; }
		
		/// <summary>
		/// The move dir.
		/// </summary>
		public MoveDirection moveDir { get; set; }
	}
}
