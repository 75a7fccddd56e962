/*
 * Assigns a value to a serialized field and tells the caller whether it changed, so property
 * setters mark layout or graphics dirty only on a real change.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
	internal static class SetPropertyUtility
	{
		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
			{
				return false;
			}
			currentValue = newValue;
			return true;
		}
	}
}
