/*
 * Maps names to typed delegates so that properties and methods of components can be read, written
 * or invoked by a string name. The MethodHolder classes wrap Action delegates with one to four
 * type arguments, the first being the component type. They report their parameter count and
 * parameter types, and offer an untyped Invoke taking an object array next to a strongly typed
 * one. PropertyHolder pairs a getter and setter with a default value and a type id. PropertyMap
 * and MethodMap store holders by name: registering a name twice throws, while lookups return null
 * for unknown names or holders of another generic shape.
 */
using System;
using System.Collections.Generic;

namespace Pulse.Components
{
	/// <summary>
	///  Method holder
	/// </summary>
	/// <typeparam name="T">IReflectComponent</typeparam>
	public class MethodHolder<T> : IMethodHolder where T : IReflectComponent
	{
        private readonly Action<T> _action;
        public MethodHolder(Action<T> action)
		{
			_action = action;
		}
		public int ParametersCount
        {
			get { return 0; }
        }
        /// <summary>
        /// With no parameters, every index returns null.
        /// </summary>
        public Type this[int index]
        {
			get
			{
				return null;
			}
        }
		public void Invoke(IReflectComponent instance, params object[] parameters)
		{
			// The parameters array is ignored; casting the instance throws InvalidCastException if
			// it is not a T.
			_action((T)instance);
		}
	};

	/// <summary>
	///  Method holder
	/// </summary>
	/// <typeparam name="T">IReflectComponent</typeparam>
	/// <typeparam name="P1">Parameter</typeparam>
	public class MethodHolder<T, P1> : IMethodHolder<P1> where T : IReflectComponent
	{
		private readonly Action<T, P1> _action;
		public MethodHolder(Action<T, P1> action)
		{
			_action = action;
		}
		public int ParametersCount
		{
			get { return 1; }
		}
		public Type this[int index]
		{
			get
			{
				// Index 0 yields P1; any other index yields null.
				switch (index)
				{
					case 0:
						return typeof(P1);
					default:
						return null;
				}
			}
		}
		public void Invoke(IReflectComponent instance, params object[] parameters)
		{
			// The array must hold at least one element castable to P1. A shorter array throws
			// IndexOutOfRangeException, and a value of the wrong type throws InvalidCastException.
			_action((T)instance, (P1)parameters[0]);
		}
		/// <summary>
		/// The typed overload passes the argument straight through, avoiding the params array and
		/// the boxing of value-type arguments.
		/// </summary>
		public void Invoke(IReflectComponent instance, P1 param1)
		{
			_action((T)instance, param1);
		}
	};

	/// <summary>
	///  Method holder
	/// </summary>
	/// <typeparam name="T">IReflectComponent</typeparam>
	/// <typeparam name="P1">Parameter1</typeparam>
	/// <typeparam name="P2">Parameter2</typeparam>
	public class MethodHolder<T, P1, P2> : IMethodHolder<P1, P2> where T : IReflectComponent
	{
		private readonly Action<T, P1, P2> _action;
		public MethodHolder(Action<T, P1, P2> action)
		{
			_action = action;
		}
		public int ParametersCount
		{
			get { return 2; }
		}
		public Type this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:
						return typeof(P1);
					case 1:
						return typeof(P2);
					default:
						return null;
				}
			}
		}
		public void Invoke(IReflectComponent instance, params object[] parameters)
		{
			// Needs at least two elements, in P1, P2 order, or the casts or indexing throw.
			_action((T)instance, (P1)parameters[0], (P2)parameters[1]);
		}
		public void Invoke(IReflectComponent instance, P1 param1, P2 param2)
		{
			_action((T)instance, param1, param2);
		}
	}

	/// <summary>
	///  Method holder
	/// </summary>
	/// <typeparam name="T">IReflectComponent</typeparam>
	/// <typeparam name="P1">Parameter1</typeparam>
	/// <typeparam name="P2">Parameter2</typeparam>
	/// <typeparam name="P3">Parameter3</typeparam>
	public class MethodHolder<T, P1, P2, P3> : IMethodHolder<P1, P2, P3> where T : IReflectComponent
	{
		private readonly Action<T, P1, P2, P3> _action;
		public MethodHolder(Action<T, P1, P2, P3> action)
		{
			_action = action;
		}
		public int ParametersCount
		{
			get { return 3; }
		}
		public Type this[int index]
		{
			get
			{
				// Indexes 0, 1 and 2 map to P1, P2 and P3; anything else returns null.
				switch (index)
				{
					case 0:
						return typeof(P1);
					case 1:
						return typeof(P2);
					case 2:
						return typeof(P3);
					default:
						return null;
				}
			}
		}
		public void Invoke(IReflectComponent instance, params object[] parameters)
		{
			// Needs at least three elements, in declaration order.
			_action((T)instance, (P1)parameters[0], (P2)parameters[1], (P3)parameters[2]);
		}
		public void Invoke(IReflectComponent instance, P1 param1, P2 param2, P3 param3)
		{
			_action((T)instance, param1, param2, param3);
		}
	};

	/// <summary>
	///  Property type
	/// </summary>
	public struct PropertyType
	{
		/// <summary>
		/// Pairs the CLR type of a property with an integer id for that type.
		/// </summary>
		public Type Type;
		public int TypeId;

		public PropertyType(Type type, int typeId)
		{
			Type = type;
			TypeId = typeId;
		}
	}

	/// <summary>
	///  Property holder
	/// </summary>
	class PropertyHolder<T, U> : IPropertyHolder<U>
		where T : IReflectComponent
	{
		readonly PropertyType _propertyType;
		readonly U _defaultValue;
		readonly Action<T, U> _setter;
		readonly Func<T, U> _getter;

		public PropertyHolder(Action<T, U> setter, Func<T, U> getter, U defaultValue)
		{
			// The type id is taken from Type2Int.Default for U once, at construction.
			_propertyType = new PropertyType(typeof(U), Type2Int.Default.GetId<U>());
			_defaultValue = defaultValue;
			_setter = setter;
			_getter = getter;
		}

		public PropertyType PropertyType
		{
			get { return _propertyType; }
		}

		public void Set(IReflectComponent instance, U value)
		{
			_setter((T)instance, value);
		}

		public U Get(IReflectComponent instance)
		{
			return _getter((T)instance);
		}

		public void SetObject(IReflectComponent instance, object value)
		{
			// Unboxing a null value when U is a value type throws NullReferenceException; a value
			// of another type throws InvalidCastException.
			_setter((T) instance, (U) value);
		}

		public object GetObject(IReflectComponent instance)
		{
			// Value-type results are boxed on every call.
			return _getter((T) instance);
		}

		public object DefaultObject
		{
			// For a value-type U, each read returns a new boxed copy of the default.
			get { return _defaultValue; }
		}

		public U DefaultValue
		{
			get { return _defaultValue; }
		}
	}

	/// <summary>
	///  Property map
	/// </summary>
	public class PropertyMap
	{
		private readonly Dictionary<string, IPropertyHolder> _dictionary = new Dictionary<string, IPropertyHolder>();

		/// <summary>
		/// Checks whether attribute name is already registered 
		/// </summary>
		/// <param name="name">Attribute name</param>
		/// <returns>True if attribute is registered otherwise false</returns>
		public bool ContainsProperty(string name)
		{
			return _dictionary.ContainsKey(name);
		}

		public IPropertyHolder<U> GetPropertyHolder<U>(string name)
		{
			IPropertyHolder holder;
			// TryGetValue leaves holder null for an unknown name, and the as cast also gives null
			// when the property was registered with a different U.
			_dictionary.TryGetValue(name, out holder);

			return holder as IPropertyHolder<U>;
		}

		public IPropertyHolder GetPropertyHolder(string name)
		{
			IPropertyHolder holder;
			_dictionary.TryGetValue(name, out holder);

			return holder;
		}

		/// <summary>
		/// List of the registered properties
		/// </summary>
		public IEnumerable<string> PropertyList {
			// The key collection is a live view of the dictionary, so later registrations show up
			// in it.
			get { return _dictionary.Keys; }
		}

		public IEnumerable<KeyValuePair<string, IPropertyHolder>> PropertyHolders{
			get { return _dictionary; }
		} 

		/// <summary>
		/// Register attribute
		/// </summary>
		/// <param name="name">Attribute name</param>
		/// <param name="setter">Setter</param>
		/// <param name="getter">Getter</param>
		public void Register<T, U>(string name, Action<T, U> setter, Func<T, U> getter, U defaultValue = default(U))
			where T : IReflectComponent
		{
			// Dictionary.Add throws ArgumentException if the name is already registered. The
			// default value is default(U) when not given.
			_dictionary.Add(name, new PropertyHolder<T, U>(setter, getter, defaultValue));
		}
	}

	/// <summary>
	///  Method map
	/// </summary>
	public class MethodMap
	{
		readonly Dictionary<string, IMethodHolder> _dictionary = new Dictionary<string, IMethodHolder>();

		public IMethodHolder GetMethodHolder(string name)
		{
			IMethodHolder holder;
			_dictionary.TryGetValue(name, out holder);

			// Returns null for an unregistered name.
			return holder;
		}

		public IMethodHolder<P1> GetMethodHolder<P1>(string name)
		{
			IMethodHolder holder;
			_dictionary.TryGetValue(name, out holder);

			// Yields null when the name is missing or was registered with another arity or
			// parameter type.
			return holder as IMethodHolder<P1>;
		}

		public IMethodHolder<P1, P2> GetMethodHolder<P1, P2>(string name)
		{
			IMethodHolder holder;
			_dictionary.TryGetValue(name, out holder);

			return holder as IMethodHolder<P1, P2>;
		}

		/// <summary>
		///Register method with no arguments
		/// </summary>
		/// <param name="name">Method name</param>
		/// <param name="method">Method delegate</param>
		public void Register<T>(string name, Action<T> method) where T : IReflectComponent
		{
			// Holders of every arity share one dictionary, so a name can be registered only once
			// across all Register overloads.
			_dictionary.Add(name, new MethodHolder<T>(method));
		}

		/// <summary>
		/// Register method with 1 arguments
		/// </summary>
		/// <param name="name">Method name</param>
		/// <param name="method">Method delegate</param>
		public void Register<T, P1>(string name, Action<T, P1> method) where T : IReflectComponent
		{
			_dictionary.Add(name, new MethodHolder<T, P1>(method));
		}

		/// <summary>
		/// Register method with 2 arguments
		/// </summary>
		/// <param name="name">Method name</param>
		/// <param name="method">Method delegate</param>
		public void Register<T, P1, P2>(string name, Action<T, P1, P2> method) where T : IReflectComponent
		{
			_dictionary.Add(name, new MethodHolder<T, P1, P2>(method));
		}
	}
}
