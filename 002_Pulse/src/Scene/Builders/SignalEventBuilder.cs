/*
 * Subscribes an event listener to a named .NET event found by reflection on the signal source. The
 * event's delegate parameter types, the source, the name and the listener go to
 * Type2Generic.Process. The subscriber's untyped or T-typed Function then registers them with
 * SignalEventTranslator.
 */
using System;
using System.Reflection;
using Pulse.Events;

namespace Pulse.Scene.Builders
{
	/// <summary>
	/// Bundles the three values into one argument, because the generic function interface takes a
	/// single context.
	/// </summary>
	internal struct SignalEventContext
	{
		public readonly string SignalName;
		public readonly object SignalSource;
		public readonly IEventListener EventListener;

		public SignalEventContext(string signalName, object signalSource, IEventListener eventListener)
		{
			SignalName = signalName;
			SignalSource = signalSource;
			EventListener = eventListener;
		}
	}

	internal class SignalEventSubscriber : IGenericFunctions<SignalEventContext, Null>
	{
		public Null Function(SignalEventContext context)
		{
			SignalEventTranslator.Register(context.SignalSource, context.SignalName, context.EventListener);
			return Null.Nothing;
		}

		public Null Function<T>(SignalEventContext context) where T : IEquatable<T>
		{
			SignalEventTranslator.Register<T>(context.SignalSource, context.SignalName, context.EventListener);
			return Null.Nothing;
		}
	}

	public static class SignalEventBuilder
	{
		private static readonly SignalEventSubscriber SignalEventSubscriber = new SignalEventSubscriber();

		public static void Build(string signalName, object signalSource, IEventListener eventTarget)
		{
			// Looks the event up on the runtime type, not the declared type. When no event has
			// this name, nothing is subscribed and no error is raised.
			EventInfo eventInfo = signalSource.GetType().GetRuntimeEvent(signalName);
			if (eventInfo != null)
			{
				// The parameter types come from the delegate's Invoke method, which describes the
				// arguments the event passes to its handlers.
				ParameterInfo[] parameterInfos = eventInfo.EventHandlerType.GetTypeInfo().GetDeclaredMethod("Invoke").GetParameters();
				var types = new Type[parameterInfos.Length];
				for (int i = 0; i < parameterInfos.Length; i++)
				{
					types[i] = parameterInfos[i].ParameterType;
				}

				var arguments = new SignalEventContext(signalName, signalSource, eventTarget);
				Type2Generic.Process(types, arguments, SignalEventSubscriber);
			}
		}
	}
}
