/*
 * Records one JSON-mapped member's type, name, required flag and value setter.
 */
using System;

namespace Pulse.Json
{
	internal struct JsonMemberInfo
	{
		public Type Type;
		public string Name;
		public bool IsRequired;
		public Action<object, object> SetMember;
	}
}
