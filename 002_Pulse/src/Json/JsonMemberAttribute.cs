using System;

namespace Pulse.Json
{
	/// <summary>
	/// Maps a field or property to the JSON key Name. A required member missing from the JSON
	/// makes deserialization fail.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonMemberAttribute : Attribute
	{
		public readonly string Name;

		public bool IsRequired { get; set; }

		public JsonMemberAttribute(string name)
		{
			Name = name;
		}
	}
}
