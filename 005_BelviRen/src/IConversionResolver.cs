/*
 * Defers actions until conversion is resolved, and signals that resolution.
 */
using System;

namespace BelviRen
{
    public interface IConversionResolver
    {
        void DoAfterConversionResolved(Action action);
        void InvokeConversionResolved();
    }
}
