/*
 * Wraps a callback with a stored instance and converts implicitly to a plain Action delegate of
 * zero to three parameters. When the delegate fires, the callback receives the instance, a
 * delegate to the same OnEvent of this context, and the event arguments. That delegate has the
 * same target and method as the one produced by the conversion, so the two compare equal. The
 * callback can therefore pass it to -= to unsubscribe itself without keeping its own reference.
 */
using System;

namespace Pulse
{
    public class EventHandlerContext<T>
    {
        private readonly T _instance;
        private readonly Action<T, Action> _func;

        public EventHandlerContext(T instance, Action<T, Action> func)
        {
            _instance = instance;
            _func = func;
        }

        /// <summary>
        /// Each conversion creates a new delegate bound to this context; all of them compare equal
        /// to one another.
        /// </summary>
        public static implicit operator Action(EventHandlerContext<T> handler)
        {
            return handler.OnEvent;
        }

        protected void OnEvent()
        {
            // Passing OnEvent creates a delegate equal to the subscribed one, so the callback can
            // use it to unsubscribe.
            _func(_instance, OnEvent);
        }
    }

    public class EventHandlerContext<T, P>
    {
        private readonly T _instance;
        private readonly Action<T, Action<P>, P> _func;

        public EventHandlerContext(T instance, Action<T, Action<P>, P> func)
        {
            _instance = instance;
            _func = func;
        }

        public static implicit operator Action<P>(EventHandlerContext<T, P> handler)
        {
            return handler.OnEvent;
        }

        protected void OnEvent(P param)
        {
            _func(_instance, OnEvent, param);
        }
    }
    
    public class EventHandlerContext<T, P, U>
    {
        private readonly T _instance;
        private readonly Action<T, Action<P, U>, P, U> _func;

        public EventHandlerContext(T instance, Action<T, Action<P, U>, P, U> func)
        {
            _instance = instance;
            _func = func;
        }

        public static implicit operator Action<P, U>(EventHandlerContext<T, P, U> handler)
        {
            return handler.OnEvent;
        }

        protected void OnEvent(P param1, U param2)
        {
            _func(_instance, OnEvent, param1, param2);
        }
    }

    public class EventHandlerContext<T, P, U, V>
    {
        private readonly T _instance;
        private readonly Action<T, Action<P, U, V>, P, U, V> _func;

        public EventHandlerContext(T instance, Action<T, Action<P, U, V>, P, U, V> func)
        {
            _instance = instance;
            _func = func;
        }

        public static implicit operator Action<P, U, V>(EventHandlerContext<T, P, U, V> handler)
        {
            return handler.OnEvent;
        }

        protected void OnEvent(P param1, U param2, V param3)
        {
            _func(_instance, OnEvent, param1, param2, param3);
        }
    }

    /// <summary>
    /// Only the parameterless form has a factory; it lets T be inferred from the instance argument.
    /// </summary>
    public static class EventHandlerContext
    {
        public static EventHandlerContext<T> Make<T>(T instance, Action<T, Action> action)
        {
            return new EventHandlerContext<T>(instance, action);
        }
    }
}
