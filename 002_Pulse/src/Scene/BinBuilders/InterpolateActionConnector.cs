/*
 * Binds a built InterpolateProperty<T> to a component. It takes the property holder at memberIndex
 * from the node's reflect info and sets the component as its instance.
 */
#region usings

using System;
using Pulse.Actions;
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Resource.SceneBin;

#endregion

namespace Pulse.Scene.BinBuilders
{
    public class InterpolateActionConnector<T> : IConnector where T : IEquatable<T>
    {
        public void Connect(AbstractIntervalAction action, IReflectComponent component, NodeReflectInfo reflectInfo, uint memberIndex)
        {
            var interpolate = (InterpolateProperty<T>) action;
            interpolate.Holder = (IPropertyHolder<T>) reflectInfo.PropertyHolder[memberIndex];
            interpolate.Instance = component;
        }
    }
}
