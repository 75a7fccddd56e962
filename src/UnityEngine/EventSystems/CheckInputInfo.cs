/*
 * Holds a position and whether input is allowed there.
 */
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class CheckInputInfo
	{
		public Vector2 pos;
		public bool can_input;
		
		public CheckInputInfo()
		{
			
		}
	}
}
