/*
 * Computes a result from a context, either plainly or for an equatable T.
 */
using System;

namespace Pulse
{
    public interface IGenericFunctions <in TContext, out TResult>
    {
        TResult Function(TContext context);
        TResult Function<T>(TContext context) where T : IEquatable<T>;
    }
}
