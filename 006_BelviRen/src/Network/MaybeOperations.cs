/*
 * Creates and maps Maybe values: an empty input skips the function, while a present value is
 * passed on and any result, including null, becomes a present Maybe.
 */
using System;

namespace BelviRen.Network
{
    public static class MaybeOperations
    {
        public static Maybe<T> AsMaybe<T>(this T value)
        {
            return new MaybeImpl<T>(value);
        }

        public static Maybe<R> Do<T, R>(this Maybe<T> @this, Func<T, R> func)
        {
            if (!@this.HasValue)
                return MaybeImpl<R>.Nothing;

            return func(@this.Value).AsMaybe();
        }

        public static void Do<T>(this Maybe<T> @this, Action<T> func)
        {
            if (@this.HasValue)
                func(@this.Value);
        }
    }
}
