/*
 * Holds an array of interval actions, an array of connectors and a current index as public fields,
 * with no behavior of its own.
 */
using Pulse.Actions;
using Pulse.Actions.Interval;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;
using Pulse.Renderers;
using Pulse.Scene.BinBuilders;

namespace Pulse.Scene.BinBuilders
{
    public class ActionArray
    {
        public AbstractIntervalAction[] Actions;
        public IConnector[] Connectors;
        public int CurrentIndex;
    }
}
