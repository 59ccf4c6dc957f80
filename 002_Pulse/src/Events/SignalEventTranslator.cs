using System;
using System.Reflection;

namespace Pulse.Events
{
	/// <summary>
	/// Turns a .NET event of an object (an Action or an Action&lt;T&gt;) into signal events: each
	/// time the event is raised, a SignalEvent named after it, with the object as sender and the
	/// event's argument as parameter, is sent to every listener.
	/// </summary>
	public static class SignalEventTranslator
	{
		/// <summary>
		/// For an event without arguments; sends SignalEvent.
		/// </summary>
		public static void Register(object source, string signalName, params IEventListener[] listeners)
		{
			Action handler = () => Send(new SignalEvent(source, signalName), listeners);
			GetEvent(source, signalName).AddEventHandler(source, handler);
		}

		/// <summary>
		/// For an event with one argument of type T; sends SignalEvent&lt;T&gt; carrying it.
		/// </summary>
		public static void Register<T>(object source, string signalName, params IEventListener[] listeners)
		{
			Action<T> handler = param => Send(new SignalEvent<T>(source, signalName, param), listeners);
			GetEvent(source, signalName).AddEventHandler(source, handler);
		}

		private static EventInfo GetEvent(object source, string signalName)
		{
			return source.GetType().GetRuntimeEvent(signalName);
		}

		private static void Send(Event e, IEventListener[] listeners)
		{
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i].SendEvent(e);
			}
		}
	}
}
