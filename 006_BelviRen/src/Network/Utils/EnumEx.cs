/*
 * Maps enum values to display text and back through DescriptionAttribute on enum fields, falling
 * back to the member name where a field has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BelviRen.Network.Utils
{
	public static class EnumEx
	{
		public static String GetDescription(this Enum value)
		{
			var attibute = value.GetType().GetTypeInfo().GetDeclaredField(value.ToString()).GetCustomAttribute(typeof (DescriptionAttribute), false) as DescriptionAttribute;

			var name = attibute != null ? attibute.Description : value.ToString();

			return name;
		}
		
		/// <summary>
		/// The texts follow the order of Enum.GetValues.
		/// </summary>
		public static IEnumerable<string> GetDescriptions<T>()
		{
			return Enum.GetValues(typeof (T))
				.Cast<T>()
				.Select(value => new {value, attribute = value.GetType().GetTypeInfo().GetDeclaredField(value.ToString()).GetCustomAttribute(typeof (DescriptionAttribute), false) as DescriptionAttribute})
				.Select(a => a.attribute != null? a.attribute.Description : a.value.ToString());
		}

		public static T GetValueFromDescription<T>(this string description)
		{
			var type = typeof (T);
			var typeInfo = type.GetTypeInfo();
			var fields = typeInfo.DeclaredFields;

			// A field with the attribute matches only by its description, and one without it only
			// by its name; the first match in declaration order wins.
			foreach (var field in fields)
			{
				var attribute = field.GetCustomAttribute(typeof (DescriptionAttribute)) as DescriptionAttribute;
				if (attribute != null)
				{
					if (attribute.Description == description)
					{
						return (T) field.GetValue(null);
					}
				}
				else if (field.Name == description)
				{
					return (T) field.GetValue(null);
				}
			}

			// With no match the result is default(T), the zero value for an enum.
			return default(T);
		}
	}
}
