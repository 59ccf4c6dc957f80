/*
 * Drives a bar's state from a Numeric value between Min and Max. Every value change optionally
 * replays an interval action, looked up by ActionId at initialization, to the matching point in
 * its duration, then raises ValueChange with the new value.
 */
using System;

using Pulse.Actions;
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Content;

namespace Pulse.Scene
{
    public class ProgressBarNode : Node
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        private AbstractIntervalAction _action;

        /// <summary>
        /// Max is set to 1 in the constructor, matching the 1.0f registered for the Max property.
        /// </summary>
        private readonly Numeric _numeric;
        

        public ProgressBarNode(Game game, IContentManager manager) : base(game, manager)
        {
            _numeric = new Numeric();
            _numeric.Max = 1.0f;
            _numeric.ValueChange += new Action<float, float, float>(OnValueChange);
        }

        public event Action<float> ValueChange;

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<ProgressBarNode, string>("ActionId", (o, v) => o.ActionId = v, (o) => o.ActionId);
            map.Register<ProgressBarNode, float>("Min", (o, v) => o._numeric.Min = v, (o) => o._numeric.Min, 0.0f);
            map.Register<ProgressBarNode, float>("Value", (o, v) => o._numeric.Value = v, (o) => o._numeric.Value, 0.0f);
            map.Register<ProgressBarNode, float>("Max", (o, v) => o._numeric.Max = v, (o) => o._numeric.Max, 1.0f);
            return Node.RegisterProperties(map);
        }

        public string ActionId
        {
            get;
            set;
        }

        public Numeric Numeric
        {
            get
            {
                return _numeric;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            if (!string.IsNullOrEmpty(ActionId))
            {
                AbstractAction action;
                // A missing id, or an action that is not an AbstractIntervalAction, leaves _action
                // null, so value changes then only raise the event.
                Actions.TryGetValue(ActionId, out action);
                _action = action as AbstractIntervalAction;
            }
        }

        protected void OnValueChange(float min, float value, float max)
        {
            if (_action != null)
            {
                // Calling Begin and then a single Step with the scaled time reapplies the action
                // from its start on every change, rather than continuing from the previous value.
                float time = _numeric.Scale(0.0f, _action._duration);
                _action.Begin();
                _action.Step(time);
            }

            if (ValueChange != null)
            {
                // Min and max are dropped here; subscribers receive only the new value.
                ValueChange(value);
            }
        }
    }
}
