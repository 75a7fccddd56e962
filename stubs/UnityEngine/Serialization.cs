// Stand-in for the Unity 4.6 engine: UnityEngine.Serialization, names a field was saved under.
using System;

namespace UnityEngine.Serialization
{
	/// <summary>
	/// An older name of the field, so data saved under it still loads into the field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName)
		{
		}
	}
}
