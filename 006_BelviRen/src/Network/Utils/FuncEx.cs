/*
 * Builds async delegates from other delegates without running them. A wrapper is handed the inner
 * delegate rather than its task, so it decides whether and how often the inner call runs. Layers
 * stack, and the outermost runs first when the final delegate is invoked. The Try helpers turn a
 * chosen exception type into an empty Maybe, or into a normal completion.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Network.Utils
{
	public static class FuncEx
	{
		/// <summary>
		/// Identity that fixes a lambda's type as Func&lt;Task&gt;, so further extension calls can
		/// chain on it.
		/// </summary>
		public static Func<Task> Make(this Func<Task> func)
		{
			return func;
		}

		public static Func<Task> Wrap(this Func<Task> func, Func<Func<Task>, Task> wrap)
		{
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

		//# Typed

		public static Func<Task<T>> Make<T>(Func<Task<T>> func)
		{
			// This one isn't an extension method, so it's called as FuncEx.Make(() => ...) to give
			// a lambda the type Func<Task<T>>.
			return func;
		}

		public static Func<Task<T>> Wrap<T>(this Func<Task<T>> func, Func<Func<Task<T>>, Task<T>> wrap)
		{
			return () => wrap(func);
		}

		/// <summary>
		/// The argument is ignored, which lets a parameterless call fit where a Func&lt;U,
		/// Task&lt;T&gt;&gt; is expected.
		/// </summary>
		public static Func<U, Task<T>> Extend<T, U>(this Func<Task<T>> func)
		{
			return (U arg) => func();
		}

		public static Task<T> Do<T>(this Func<Task<T>> func)
		{
			return func();
		}
		
		public static Task<T> DoAsync<T>(this Func<Task<T>> func)
		{
			var taskSource = new TaskCompletionSource<T>();
			// StartNew with an async lambda returns a Task<Task> that is dropped here. The
			// TaskCompletionSource carries the inner result or exception to the caller, and func
			// begins on the scheduler rather than on the caller's thread.
			Task.Factory.StartNew(async () =>
			{
				try
				{
					var result = await func().ConfigureAwait(false);
					taskSource.TrySetResult(result);
				}
				catch (Exception ex)
				{
					// Without this catch the fault would stay in the dropped inner task, and the
					// returned task would never complete.
					taskSource.TrySetException(ex);
				}
			});
			return taskSource.Task;
		}

		//# Typed, Typed

		public static Func<U, Task<T>> Make<T, U>(Func<U, Task<T>> func)
		{
			return func;
		}

		public static Func<U, Task<T>> Wrap<T, U>(this Func<U, Task<T>> func, Func<Func<U, Task<T>>, U, Task<T>> wrap)
		{
			// The wrapper receives both the delegate and the argument, so it can call func with
			// that argument or with another one.
			return (U arg) => wrap(func, arg);
		}

		public static Func<Task<T>> Apply<T, U>(this Func<U, Task<T>> func, U arg)
		{
			return () => func(arg);
		}

		public static Task<T> Do<T, U>(this Func<U, Task<T>> func, U arg)
		{
			return func(arg);
		}

		//# Errors

		public static Func<Task<Maybe<TResult>>> Try<TResult, TException>(this Func<Task<TResult>> func) where TException : Exception
		{
			// Only TException is caught, and any other exception still faults the task. For
			// example, a ServerException yields a Maybe whose HasValue is false, while a
			// successful null result still yields HasValue true.
			return async () => 
			{
				try
				{
					var result = await func().ConfigureAwait(false);
					return MaybeOperations.AsMaybe(result);
				}
			    catch (TException)
			    {
			        return MaybeOperations.GetNothing<TResult>();
			    }
			};
		}

	    /// <summary>
	    /// Takes a delegate that already returns a Maybe, so Try calls can chain. On success the
	    /// inner Maybe passes through unchanged.
	    /// </summary>
	    public static Func<Task<Maybe<TResult>>> Try<TResult, TException>(
            this Func<Task<Maybe<TResult>>> func) where TException : Exception
	    {
	        return async () =>
	        {
	            try
	            {
                    var result = await func().ConfigureAwait(false);
	                return result;
	            }
	            catch (TException)
	            {
	                return MaybeOperations.GetNothing<TResult>();
	            }
	        };
	    }

        public static Func<Task> Try<TException>(this Func<Task> func) where TException : Exception
		{
			// A caught TException completes the task normally, the same way success does.
			return async () => 
			{
				try
				{
					await func().ConfigureAwait(false);
				}
				catch (TException) {}
			};
		}
	}
}
