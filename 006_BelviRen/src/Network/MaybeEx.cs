/*
 * Applies a fixed set of exception filters in one call: each chained Try wraps the previous
 * delegate, so any listed exception yields an empty Maybe or a quiet completion, while other
 * exceptions still propagate.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Network
{
    public static class MaybeEx
    {
        public static Func<Task<Maybe<TResult>>> Try<TResult>(this Func<Task<TResult>> func)
        {
            return
                func
                    .Try<TResult, ServerException>()
                    .Try<TResult, NoInternetException>()
                    .Try<TResult, AuthorizationKeyNotFoundException>()
                    .Try<TResult, TaskCanceledException>();
        }

        public static Func<Task> Try(this Func<Task> func)
        {
            return
                func
                    .Try<ServerException>()
                    .Try<NoInternetException>()
                    .Try<AuthorizationKeyNotFoundException>();
        }
    }
}
