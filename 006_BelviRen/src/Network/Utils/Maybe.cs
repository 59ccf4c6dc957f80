/*
 * Optional value: a Maybe either holds a Value with HasValue true or is Nothing with HasValue
 * false. MaybeEx layers FuncEx.Try so that common network exceptions come back as Nothing instead
 * of faulting.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Network.Utils
{
	public interface Maybe<out T>
	{
		T Value { get; }
		bool HasValue { get; }
	}

	internal class MaybeImpl<T> : Maybe<T>
	{
        /// <summary>
        /// There is one shared Nothing for each T, and its Value is default(T).
        /// </summary>
        public static readonly MaybeImpl<T> Nothing = new MaybeImpl<T>();

        MaybeImpl() { }

		public MaybeImpl(T value)
		{
			Value = value;
			HasValue = true;
		}

		public T Value { get; private set; }
		public bool HasValue { get; private set; }
	}

	public static class MaybeOperations
	{
		public static Maybe<T> GetNothing<T>()
		{
            return MaybeImpl<T>.Nothing;
		}

		public static Maybe<T> AsMaybe<T>(this T value)
		{
			return new MaybeImpl<T>(value);
		}

		public static Maybe<R> Do<T, R>(this Maybe<T> @this, Func<T, R> func)
		{
			// Maps only when a value is present. The result is wrapped even if it is null, so it
			// keeps HasValue true.
			return @this.HasValue ? func(@this.Value).AsMaybe() : MaybeImpl<R>.Nothing;
		}

		public static void Do<T>(this Maybe<T> @this, Action<T> func)
		{
			if (@this.HasValue) func(@this.Value);
		}
	}

	public static class MaybeEx
	{
		public static Func<Task<Maybe<TResult>>> Try<TResult>(this Func<Task<TResult>> func)
		{
		    // Each chained Try wraps the previous delegate and catches its own exception type. Any
		    // of the four listed types yields Nothing.
		    return func.Try<TResult, ServerException>()
    			.Try<TResult, NoInternetException>()
    			.Try<TResult, AuthorizationKeyNotFoundException>()
                .Try<TResult, System.Threading.Tasks.TaskCanceledException>();
		}

		public static Func<Task> Try(this Func<Task> func)
		{
			return func.Try<ServerException>()
				.Try<NoInternetException>()
				.Try<AuthorizationKeyNotFoundException>();
		}
	}
}
