/*
 * Attaches display text to any code element; EnumEx reads it from enum fields.
 */
using System;

namespace BelviRen.Network.Utils
{
	[AttributeUsage(AttributeTargets.All)]
	public class DescriptionAttribute : Attribute
	{
		public DescriptionAttribute(string description)
		{
			Description = description;
		}

		public string Description {
			get;
			private set;
		}
	}
}
