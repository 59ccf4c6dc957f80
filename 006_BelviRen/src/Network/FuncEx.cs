/*
 * Builds asynchronous delegates in stages: each helper returns a new delegate that closes over the
 * previous one, adding an outer function, a bound argument or an exception filter. Nothing runs
 * until a Do overload, DoAsync or a direct call invokes the outermost delegate, which then decides
 * whether to call the inner one. The Try layers turn one chosen exception type into an empty Maybe
 * or a quiet completion.
 */
#region Usings
using System;
using System.Threading.Tasks;
#endregion

namespace BelviRen.Network
{
    public static class FuncEx
    {
        #region Methods
        /// <summary>
        /// Returns the delegate unchanged; the parameter type lets a lambda argument be typed as
        /// Func&lt;Task&gt; so the extension methods apply to it.
        /// </summary>
        public static Func<Task> Make(Func<Task> func)
        {
            return func;
        }

        public static Func<Task> Wrap(this Func<Task> func, Func<Func<Task>, Task> wrap)
        {
            // The returned delegate hands the inner func to wrap uncalled, so wrap may run it
            // zero, one or several times.
            return () => wrap(func);
        }

        public static Func<Task<T>> Typed<T>(this Func<Task> func, Func<Func<Task>, Task<T>> wrap)
        {
            return () => wrap(func);
        }

        public static Task Do(this Func<Task> func)
        {
            return func();
        }

        public static Func<Task> UnTyped<T>(this Func<Task<T>> func, Func<Func<Task<T>>, Task> wrap)
        {
            return () => wrap(func);
        }

        public static Func<Task<T>> Make<T>(Func<Task<T>> func)
        {
            return func;
        }

        public static Func<Task<T>> Wrap<T>(this Func<Task<T>> func, Func<Func<Task<T>>, Task<T>> wrap)
        {
            return () => wrap(func);
        }

        public static Func<U, Task<T>> Extend<T, U>(this Func<Task<T>> func)
        {
            return arg => func();
        }

        public static Task<T> Do<T>(this Func<Task<T>> func)
        {
            return func();
        }

        public static Task<T> DoAsync<T>(this Func<Task<T>> func)
        {
            var taskSource = new TaskCompletionSource<T>();

            // StartNew with an async lambda returns a Task<Task> that is discarded, so completion
            // is reported only through taskSource.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    var result = await func()
                        .ConfigureAwait(false);
                    taskSource.TrySetResult(result);
                }
                catch (Exception exception)
                {
                    // Every exception fails the returned task rather than being lost with the
                    // discarded outer task; a cancellation makes it faulted, not canceled.
                    taskSource.TrySetException(exception);
                }
            });

            return taskSource.Task;
        }

        public static Func<U, Task<T>> Make<T, U>(Func<U, Task<T>> func)
        {
            return func;
        }

        public static Func<U, Task<T>> Wrap<T, U>(this Func<U, Task<T>> func, Func<Func<U, Task<T>>, U, Task<T>> wrap)
        {
            return arg => wrap(func, arg);
        }

        public static Func<Task<T>> Apply<T, U>(this Func<U, Task<T>> func, U arg)
        {
            return () => func(arg);
        }

        public static Task<T> Do<T, U>(this Func<U, Task<T>> func, U arg)
        {
            return func(arg);
        }

        public static Func<Task<Maybe<TResult>>> Try<TResult, TException>(this Func<Task<TResult>> func)
            where TException : Exception
        {
            return async () =>
            {
                try
                {
                    var result = await func().ConfigureAwait(false);
                    // A completed call always yields HasValue true, even when the result is null.
                    return result.AsMaybe();
                }
                catch (TException)
                {
                    return MaybeImpl<TResult>.Nothing;
                }
            };
        }

        /// <summary>
        /// Overload for a delegate that already returns a Maybe, so stacked Try calls keep a single
        /// Maybe level instead of nesting.
        /// </summary>
        public static Func<Task<Maybe<TResult>>> Try<TResult, TException>(this Func<Task<Maybe<TResult>>> func)
            where TException : Exception
        {
            return async () =>
            {
                try
                {
                    return await func().ConfigureAwait(false);
                }
                catch (TException)
                {
                    return MaybeImpl<TResult>.Nothing;
                }
            };
        }

        public static Func<Task> Try<TException>(this Func<Task> func)
            where TException : Exception
        {
            return async () =>
            {
                try
                {
                    await func().ConfigureAwait(false);
                }
                catch (TException)
                {
                }
            };
        }
        #endregion
    }
}
