/*
 * Event handlers that hold their subscriber weakly and the event source strongly. When the event
 * fires, OnEvent casts the living subscriber to C and passes it, with the event arguments, to the
 * stored action. Once the subscriber has been collected, it instead calls the unsubscribe callback
 * with the source and its own OnEvent, so the handler removes itself on that firing. Implicit
 * conversions let a handler be subscribed as a plain delegate.
 */
using System;

namespace Pulse
{
	public abstract class WeakEventHandlerBase<S>
	{
		public readonly WeakReference WeakReference;
		/// <summary>
		/// Kept strongly so the handler can hand it to the unsubscribe callback after the
		/// subscriber is gone.
		/// </summary>
		public readonly S Source;

		protected WeakEventHandlerBase(S source, object obj)
		{
			Source = source;
			WeakReference = new WeakReference(obj);
		}
	}

	public class WeakEventHandler<S, C> : WeakEventHandlerBase<S>
	{
		private readonly Action<S, Action> _unsubscribe;
		private readonly Action<C> _action;

		/// <summary>
		/// The action receives the subscriber as its first argument, so it need not capture it; a
		/// captured subscriber would be held strongly through _action.
		/// </summary>
		public WeakEventHandler(S source, C obj, Action<C> action, Action<S, Action> unsub) : base(source, obj)
        {
			_unsubscribe = unsub;
			_action = action;
        }

		public void OnEvent()
        {
			// Target is copied to a local so the subscriber cannot be collected during the call.
			var target = WeakReference.Target;
			if (target != null)
				_action((C)target);
			else
				_unsubscribe(Source, OnEvent);
		}

		public static implicit operator Action(WeakEventHandler<S, C> handler)
		{
			return handler.OnEvent;
		}
	}

	public class WeakEventHandler<S, C, T> : WeakEventHandlerBase<S>
	{
		private readonly Action<S, Action<T>> _unsubscribe;
		private readonly Action<C, T> _action;

		public WeakEventHandler(S source, C obj, Action<C, T> action, Action<S, Action<T>> unsub) : base(source, obj)
		{
			_unsubscribe = unsub;
			_action = action;
		}

		/// <summary>
		/// Works like the parameterless handler, passing the event argument on to the action.
		/// </summary>
		public void OnEvent(T param)
		{
			var target = WeakReference.Target;
			if (target != null)
				_action((C)target, param);
			else
				_unsubscribe(Source, OnEvent);
		}

		public static implicit operator Action<T>(WeakEventHandler<S, C, T> handler)
		{
			return handler.OnEvent;
		}
	}

	public class WeakEventHandler<S, C, T1, T2> : WeakEventHandlerBase<S>
	{
		private readonly Action<S, Action<T1, T2>> _unsubscribe;
		private readonly Action<C, T1, T2> _action;

		public WeakEventHandler(S source, C obj, Action<C, T1, T2> action, Action<S, Action<T1, T2>> unsub) : base(source, obj)
		{
			_unsubscribe = unsub;
			_action = action;
		}

		public void OnEvent(T1 param1, T2 param2)
		{
			var target = WeakReference.Target;
			if (target != null)
				_action((C)target, param1, param2);
			else
				_unsubscribe(Source, OnEvent);
		}

		public static implicit operator Action<T1, T2>(WeakEventHandler<S, C, T1, T2> handler)
		{
			return handler.OnEvent;
		}
	}

	public class WeakEventHandler<S, C, T1, T2, T3> : WeakEventHandlerBase<S>
	{
		private readonly Action<S, Action<T1, T2, T3>> _unsubscribe;
		private readonly Action<C, T1, T2, T3> _action;

		public WeakEventHandler(S source, C obj, Action<C, T1, T2, T3> action, Action<S, Action<T1, T2, T3>> unsub) : base(source, obj)
		{
			_unsubscribe = unsub;
			_action = action;
		}

		public void OnEvent(T1 param1, T2 param2, T3 param3)
		{
			var target = WeakReference.Target;
			if (target != null)
				_action((C)target, param1, param2, param3);
			else
				_unsubscribe(Source, OnEvent);
		}

		public static implicit operator Action<T1, T2, T3>(WeakEventHandler<S, C, T1, T2, T3> handler)
		{
			return handler.OnEvent;
		}
	}

	/// <summary>
	/// Make only forwards to the constructors; C# infers type arguments for generic methods but not
	/// for constructors, so callers can skip spelling out S, C and the event types.
	/// </summary>
	public static class WeakEventHandler
	{
		public static WeakEventHandler<S, C> Make<S, C>(S source, C obj, Action<C> action, Action<S, Action> unsub)
        {
			return new WeakEventHandler<S, C>(source, obj, action, unsub);
        }
		public static WeakEventHandler<S, C, T> Make<S, C, T>(S source, C obj, Action<C, T> action, Action<S, Action<T>> unsub)
		{
			return new WeakEventHandler<S, C, T>(source, obj, action, unsub);
		}
		public static WeakEventHandler<S, C, T1, T2> Make<S, C, T1, T2>(S source, C obj, Action<C, T1, T2> action, Action<S, Action<T1, T2>> unsub)
		{
			return new WeakEventHandler<S, C, T1, T2>(source, obj, action, unsub);
		}
		public static WeakEventHandler<S, C, T1, T2, T3> Make<S, C, T1, T2, T3>(S source, C obj, Action<C, T1, T2, T3> action, Action<S, Action<T1, T2, T3>> unsub)
		{
			return new WeakEventHandler<S, C, T1, T2, T3>(source, obj, action, unsub);
		}
	}
}
