/*
 * Returns the interfaces a type implements beyond those already implemented by a given ancestor
 * class.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Pulse
{
    public static class InterfaceHelper
	{
		public static Type[] ExcludeBaseInterfaces(Type baseType, Type type)
		{
			if (type.GetTypeInfo().BaseType == null && type.GetTypeInfo().IsInterface)
				return new[] { type };

			var baseBaseType = type.GetTypeInfo().BaseType;
			while(baseBaseType != baseType && baseBaseType != null)
				baseBaseType = baseBaseType.GetTypeInfo().BaseType;
			
			// An interface with no base type returns itself. If baseType is not an ancestor, the
			// walk ends at null and the result is empty.
			return baseBaseType != null ? type.GetTypeInfo().ImplementedInterfaces.Except(baseBaseType.GetTypeInfo().ImplementedInterfaces).ToArray() : new Type[0];
		}
	}
}
