/*
 * Reads and writes one property on an IReflectComponent, either untyped through object or typed
 * through U, and exposes its default value both ways.
 */
using System;

namespace Pulse.Components
{
    public interface IPropertyHolder
    {
        PropertyType PropertyType { get; }
        void SetObject(IReflectComponent instance, Object value);
        Object GetObject(IReflectComponent instance);
        object DefaultObject { get; }
    }

    public interface IPropertyHolder<U> : IPropertyHolder
    {
        void Set(IReflectComponent instance, U value);
        U Get(IReflectComponent instance);
        U DefaultValue { get; }
    }
}
