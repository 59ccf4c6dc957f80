using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Pulse.Json
{
	/// <summary>
	/// Fills objects from parsed JSON: dictionaries of string keys, object[] arrays, int and
	/// decimal numbers, strings, bools and nulls. Members are found by their JsonMember keys; a
	/// type without any takes its public fields by name, case ignored.
	/// </summary>
	public static class JsonDeserializer
	{
		static readonly Dictionary<Type, JsonMemberInfo[]> Members = new Dictionary<Type, JsonMemberInfo[]>();

		public static T Deserialize<T>(Dictionary<string, object> dict)
		{
			return (T)Deserialize(typeof(T), dict);
		}

		/// <summary>
		/// A null dictionary gives the type's default. An array type takes the dictionary's values
		/// in order, one element each.
		/// </summary>
		public static object Deserialize(Type type, Dictionary<string, object> dict)
		{
			if (dict == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsArray)
			{
				var values = new List<object>(dict.Values);
				return ConvertValue(values.ToArray(), type);
			}
			var result = Activator.CreateInstance(type);
			foreach (var member in GetMembers(type))
			{
				object value;
				if (dict.TryGetValue(member.Name, out value))
					member.SetMember(result, ConvertValue(value, member.Type));
				else if (member.IsRequired)
					throw new KeyNotFoundException(string.Format("JSON member \"{0}\" of {1} is required", member.Name, type.Name));
			}
			return result;
		}

		static JsonMemberInfo[] GetMembers(Type type)
		{
			JsonMemberInfo[] members;
			lock (Members)
			{
				if (!Members.TryGetValue(type, out members))
				{
					members = FindMembers(type);
					Members[type] = members;
				}
			}
			return members;
		}

		static JsonMemberInfo[] FindMembers(Type type)
		{
			var result = new List<JsonMemberInfo>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var field in t.GetFields(flags | BindingFlags.DeclaredOnly))
				{
					var attribute = field.GetCustomAttribute<JsonMemberAttribute>();
					if (attribute != null)
						result.Add(new JsonMemberInfo { Type = field.FieldType, Name = attribute.Name, IsRequired = attribute.IsRequired, SetMember = field.SetValue });
				}
				foreach (var property in t.GetProperties(flags | BindingFlags.DeclaredOnly))
				{
					var attribute = property.GetCustomAttribute<JsonMemberAttribute>();
					if (attribute != null && property.CanWrite)
						result.Add(new JsonMemberInfo { Type = property.PropertyType, Name = attribute.Name, IsRequired = attribute.IsRequired, SetMember = property.SetValue });
				}
			}
			if (result.Count == 0)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					var name = char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1);
					result.Add(new JsonMemberInfo { Type = field.FieldType, Name = name, SetMember = field.SetValue });
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Enums come from their names (case ignored) or numbers; numbers and strings convert to
		/// any primitive; nested dictionaries and arrays are filled in turn.
		/// </summary>
		static object ConvertValue(object value, Type type)
		{
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			var underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
				return ConvertValue(value, underlying);
			if (type.IsEnum)
			{
				var name = value as string;
				return name != null ? Enum.Parse(type, name, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			var dict = value as Dictionary<string, object>;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && dict != null)
			{
				var result = (IDictionary)Activator.CreateInstance(type);
				var valueType = type.GetGenericArguments()[1];
				foreach (var pair in dict)
					result[pair.Key] = ConvertValue(pair.Value, valueType);
				return result;
			}
			if (dict != null)
				return Deserialize(type, dict);
			var list = value as IList;
			if (type.IsArray && list != null)
			{
				var elementType = type.GetElementType();
				var array = Array.CreateInstance(elementType, list.Count);
				for (int i = 0; i < list.Count; i++)
					array.SetValue(ConvertValue(list[i], elementType), i);
				return array;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
