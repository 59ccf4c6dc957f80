/*
 * Invokes a method on an IReflectComponent, either untyped through a params array or through typed
 * overloads for one to three parameters.
 */
using System;

namespace Pulse.Components
{
    public interface IMethodHolder
    {
        int ParametersCount { get; }
        /// <summary>
        /// Returns the Type of the parameter at the given position.
        /// </summary>
        Type this[int index] { get; }

        /// <summary>
        /// Value-type arguments are boxed into the params array here; the generic overloads below
        /// pass them without boxing.
        /// </summary>
        void Invoke(IReflectComponent instance, params object[] parameters);
    }

    public interface IMethodHolder<in P1> : IMethodHolder
    {
        void Invoke(IReflectComponent instance, P1 param1);
    }

    public interface IMethodHolder<in P1, in P2> : IMethodHolder
    {
        void Invoke(IReflectComponent instance, P1 param1, P2 param2);
    }

    public interface IMethodHolder<in P1, in P2, in P3> : IMethodHolder
    {
        void Invoke(IReflectComponent instance, P1 param1, P2 param2, P3 param3);
    }
}
