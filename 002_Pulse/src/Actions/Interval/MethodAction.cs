using System;
using Pulse.Components;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Calls a method of Instance through its Holder on the first step and is done. Ended before
	/// that, it makes the call only when DoOnInterrupt is set.
	/// </summary>
	public class MethodAction : AbstractAction
	{
		public readonly bool DoOnInterrupt;
		public IMethodHolder Holder;
		public IReflectComponent Instance;

		public MethodAction(bool doOnInterrupt)
		{
			DoOnInterrupt = doOnInterrupt;
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Holder.Invoke(Instance);
			return true;
		}

		protected override void OnEnd()
		{
			if (DoOnInterrupt)
				Holder.Invoke(Instance);
		}
	}

	/// <summary>
	/// Like MethodAction, for a method taking one parameter, passed as Param.
	/// </summary>
	public class MethodParamAction<T> : AbstractAction
	{
		public readonly bool DoOnInterrupt;
		public T Param;
		public IMethodHolder<T> Holder;
		public IReflectComponent Instance;

		public MethodParamAction(bool doOnInterrupt)
		{
			DoOnInterrupt = doOnInterrupt;
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Holder.Invoke(Instance, Param);
			return true;
		}

		protected override void OnEnd()
		{
			if (DoOnInterrupt)
				Holder.Invoke(Instance, Param);
		}
	}

	/// <summary>
	/// Calls a function once per run, on the first step; when ended before that, only if
	/// doOnEnd was given.
	/// </summary>
	public class FuncIntervalAction : AbstractIntervalAction
	{
		readonly Action _func;
		readonly bool _doOnEnd;
		bool _called;

		public FuncIntervalAction(Action func, bool doOnEnd)
		{
			_func = func;
			_doOnEnd = doOnEnd;
		}

		protected override void OnBegin()
		{
			_called = false;
			base.OnBegin();
		}

		protected override void Update(float progress)
		{
			Call();
		}

		protected override void OnEnd()
		{
			Elapsed = Duration;
			if (_doOnEnd)
				Call();
		}

		void Call()
		{
			if (!_called)
			{
				_called = true;
				_func();
			}
		}
	}
}
