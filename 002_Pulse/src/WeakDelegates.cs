/*
 * Wraps a delegate so the returned action holds the delegate's target only weakly. Each call
 * invokes the method through reflection, but only if the token is not cancelled and the target is
 * still alive; otherwise the call does nothing. The overloads differ only in how many arguments
 * they pass to MethodInfo.Invoke.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Pulse
{
    public static class WeakDelegates
    {
		public static Action Make(Action action, CancellationToken token)
        {
			// Only the MethodInfo and a weak reference to the target are captured, not action
			// itself. A static method has a null Target, so its wrapper never invokes it.
			var method = action.GetMethodInfo();
			var weak = new WeakReference(action.Target);
			return () =>
			{
				// Target is read once into a local, so the object stays alive from the check
				// through the Invoke.
				var strongRef = weak.Target;
				if (!token.IsCancellationRequested && strongRef != null)
					method.Invoke(strongRef, null);
			};
		}

		public static Action<U> Make<U>(Action<U> action, CancellationToken token)
		{
			var method = action.GetMethodInfo();
			var weak = new WeakReference(action.Target);
			return (u) =>
			{
				var strongRef = weak.Target;
				if (!token.IsCancellationRequested && strongRef != null)
					method.Invoke(strongRef, new object[] { u });
			};
		}

		public static Action<U1, U2> Make<U1, U2>(Action<U1, U2> action, CancellationToken token)
		{
			var method = action.GetMethodInfo();
			var weak = new WeakReference(action.Target);
			return (u1, u2) =>
			{
				var strongRef = weak.Target;
				if (!token.IsCancellationRequested && strongRef != null)
					method.Invoke(strongRef, new object[] { u1, u2 });
			};
		}

		public static Action<U1, U2, U3> Make<U1, U2, U3>(Action<U1, U2, U3> action, CancellationToken token)
		{
			var method = action.GetMethodInfo();
			var weak = new WeakReference(action.Target);
			return (u1, u2, u3) =>
			{
				var strongRef = weak.Target;
				if (!token.IsCancellationRequested && strongRef != null)
					method.Invoke(strongRef, new object[] { u1, u2, u3 });
			};
		}
    }
}
