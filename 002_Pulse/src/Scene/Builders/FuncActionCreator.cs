/*
 * Creates interval actions that call a reflected method on a component, either with no argument or
 * with one argument converted from resource data to T. The context struct carries the component,
 * the method holder, the raw parameters and the DoOnEnd flag, which is passed on to
 * FuncIntervalAction.
 */
using System;
using Pulse.Actions.Interval;

namespace Pulse.Scene.Builders
{
    struct FuncActionContext
    {
        public readonly Components.IMethodHolder MethodHolder;
        public readonly Components.IReflectComponent Instance;
        public readonly object[] Params;
        public readonly bool DoOnEnd;

        public FuncActionContext(Components.IReflectComponent component, Components.IMethodHolder methodHolder,
            object[] prm, bool doOnEnd)
        {
            Instance = component;
            MethodHolder = methodHolder;
            Params = prm;
            DoOnEnd = doOnEnd;
        }
    }
    
    /// <summary>
    /// The caller picks Function or Function&lt;T&gt; through the generic-functions interface,
    /// according to the method's parameter type.
    /// </summary>
    class FuncActionCreator : IGenericFunctions<FuncActionContext, AbstractIntervalAction>
    {
        public AbstractIntervalAction Function(FuncActionContext context)
        {
            // Copied into locals so the lambda captures these two values rather than the whole
            // context.
            Components.IReflectComponent instance = context.Instance;
            Components.IMethodHolder holder = context.MethodHolder;

            return new FuncIntervalAction(() => holder.Invoke(instance), context.DoOnEnd);
        }

        public AbstractIntervalAction Function<T>(FuncActionContext context) where T : IEquatable<T>
        {
            // Converted once, when the action is created, so every run passes the same value. Only
            // Params[0] is read, so Params must hold at least one element.
            var param = ResourceConverter.Convert<T>(context.Params[0]);
            Components.IReflectComponent instance = context.Instance;
            // The holder must implement IMethodHolder<T>, otherwise the cast throws
            // InvalidCastException.
            var holder = (Components.IMethodHolder<T>) context.MethodHolder;

            return new FuncIntervalAction(() => holder.Invoke(instance, param), context.DoOnEnd);
        } 
    }
}
