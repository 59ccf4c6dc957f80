/*
 * Turns a flat list of serialized action resources into interval actions, and gives each slot a
 * connector that later binds the action to a component property. BuildActions walks the requested
 * indices in order and writes each result into a shared ActionArray. Its CurrentIndex tells every
 * builder which slot to fill. Static tables indexed by ActionType choose the builder, and tables
 * indexed by ValueType choose the generic action, connector, interpolation function and time
 * setter for that value type. Repeat, timed and container actions fetch their children from
 * earlier slots by a backward offset, so a child must be built before its parent.
 */
#region usings

using System;
using Pulse.Actions;
using Pulse.Actions.Interval;
using Pulse.Resource.SceneBin;

#endregion

namespace Pulse.Scene.BinBuilders
{
    public class ActionBuilder
    {
        /// <summary>
        /// Indexed by ActionResource.ActionType. BuildActions calls the entry with the resource and
        /// the shared array, and the entry fills the current slot.
        /// </summary>
        private static readonly Action<ActionResource, ActionArray>[] BuildFuncs = CreateBuildFuncs();

        /// <summary>
        /// Indexed by DiscreteActionResource.ValueType. Each entry is BuildDiscreteAction&lt;T&gt;
        /// closed over the value type stored in that slot.
        /// </summary>
        private static readonly Func<DiscreteActionResource, AbstractIntervalAction>[] DiscreteBuildFuncs =
            CreateDiscreteBuildFuncs();

        /// <summary>
        /// Indexed by ValueType, with the same types at the same slots as InterpolateConnectors,
        /// InterpolateFuncsSetters and TimeFuncsSetters. Each cast in those tables therefore
        /// matches the action built here.
        /// </summary>
        private static readonly Func<LinearInterpolateActionResource, AbstractIntervalAction>[] LinearInterpolateBuildFuncs =
            CreateLinearInterpolateBuildFuncs();

        private static readonly Action<AbstractIntervalAction>[] InterpolateFuncsSetters = CreateInterpolateFuncsSetters();

        private static readonly Action<AbstractIntervalAction, InterpolateActionResource>[] TimeFuncsSetters =
            CreateTimeFuncsSetters();

        /// <summary>
        /// DiscreteConnectors puts the same types at the same slots as DiscreteBuildFuncs, so the
        /// connector picked for a ValueType casts to the exact DiscreteProperty&lt;T&gt; that was
        /// built for it.
        /// </summary>
        private static readonly IConnector[] DiscreteConnectors = CreateDiscreteConnectors();
        private static readonly IConnector[] InterpolateConnectors = CreateInterpolateConnectors();
        private static readonly IConnector FuncConnector = new FuncActionConnector();
        private static readonly IConnector[] FuncParamConnectors = CreateFuncParamConnectors();

        private static IConnector[] CreateDiscreteConnectors()
        {
            // Of the thirteen slots, 8 to 11 stay null, so a discrete resource with one of those
            // value types ends in a NullReferenceException.
            var connectors = new IConnector[13];
            connectors[0] = new DiscreteActionConnector<bool>();
            connectors[1] = new DiscreteActionConnector<int>();
            connectors[2] = new DiscreteActionConnector<float>();
            connectors[4] = new DiscreteActionConnector<Size>();
            connectors[5] = new DiscreteActionConnector<Rectangle>();
            connectors[6] = new DiscreteActionConnector<Color>();
            connectors[12] = new DiscreteActionConnector<ColorF>();
            connectors[3] = new DiscreteActionConnector<Vector2D>();
            connectors[7] = new DiscreteActionConnector<string>();
            return connectors;
        }

        private static IConnector[] CreateInterpolateConnectors()
        {
            // Only types that have a linear interpolation delegate get a slot. The bool, Rectangle
            // and string slots stay null.
            var connectors = new IConnector[13];
            connectors[1] = new InterpolateActionConnector<int>();
            connectors[2] = new InterpolateActionConnector<float>();
            connectors[4] = new InterpolateActionConnector<Size>();
            connectors[3] = new InterpolateActionConnector<Vector2D>();
            connectors[6] = new InterpolateActionConnector<Color>();
            connectors[12] = new InterpolateActionConnector<ColorF>();
            return connectors;
        }

        private static IConnector[] CreateFuncParamConnectors()
        {
            // Slot 7 (string) is the only method parameter type filled, matching the one check in
            // BuildMethodAction.
            var connectors = new IConnector[13];
            connectors[7] = new FuncParamActionConnector<string>();
            return connectors;
        }

        private static Action<AbstractIntervalAction>[] CreateInterpolateFuncsSetters()
        {
            // Each setter casts to InterpolateProperty<T> of its slot's type. It must receive the
            // action built by the same slot of LinearInterpolateBuildFuncs, or the cast throws.
            var setters = new Action<AbstractIntervalAction>[13];
            setters[1] = SetIntInterpolateFunction;
            setters[2] = SetFloatInterpolateFunction;
            setters[4] = SetSizeInterpolateFunction;
            setters[3] = SetVector2DInterpolateFunction;
            setters[6] = SetColorInterpolateFunction;
            setters[12] = SetColorFInterpolateFunction;
            return setters;
        }

        private static Action<AbstractIntervalAction, InterpolateActionResource>[] CreateTimeFuncsSetters()
        {
            var setters = new Action<AbstractIntervalAction, InterpolateActionResource>[13];
            setters[1] = SetTimeFunctionForIntInterpolate;
            setters[2] = SetTimeFunctionForFloatInterpolate;
            setters[3] = SetTimeFunctionForVectorInterpolate;
            setters[4] = SetTimeFunctionForSizeInterpolate;
            setters[6] = SetTimeFunctionForColorInterpolate;
            setters[12] = SetTimeFunctionForColorFInterpolate;
            return setters;
        }

        private static Action<ActionResource, ActionArray>[] CreateBuildFuncs()
        {
            // Slot 6 builds timed actions and slot 7 builds repeat actions. An ActionType of 9 or
            // more is outside the array and throws.
            var actions = new Action<ActionResource, ActionArray>[9];
            actions[0] = BuildDiscreteAction;
            actions[1] = BuildLinearInterpolateAction;
            actions[2] = BuildInterpolateAction;
            actions[3] = BuildSequenceAction;
            actions[4] = BuildParallelAction;
            actions[5] = BuildEmptyAction;
            actions[7] = BuildRepeatAction;
            actions[6] = BuildTimedAction;
            actions[8] = BuildMethodAction;
            return actions;
        }

        private static Func<DiscreteActionResource, AbstractIntervalAction>[] CreateDiscreteBuildFuncs()
        {
            var actions = new Func<DiscreteActionResource, AbstractIntervalAction>[13];
            actions[0] = BuildDiscreteAction<bool>;
            actions[1] = BuildDiscreteAction<int>;
            actions[2] = BuildDiscreteAction<float>;
            actions[4] = BuildDiscreteAction<Size>;
            actions[6] = BuildDiscreteAction<Color>;
            actions[12] = BuildDiscreteAction<ColorF>;
            actions[3] = BuildDiscreteAction<Vector2D>;
            actions[5] = BuildDiscreteAction<Rectangle>;
            actions[7] = BuildDiscreteAction<string>;
            return actions;
        }

        private static Func<LinearInterpolateActionResource, AbstractIntervalAction>[] CreateLinearInterpolateBuildFuncs()
        {
            var actions = new Func<LinearInterpolateActionResource, AbstractIntervalAction>[13];
            actions[1] = BuildInterpolateAction<int>;
            actions[3] = BuildInterpolateAction<Vector2D>;
            actions[4] = BuildInterpolateAction<Size>;
            actions[2] = BuildInterpolateAction<float>;
            actions[6] = BuildInterpolateAction<Color>;
            actions[12] = BuildInterpolateAction<ColorF>;
            return actions;
        }

        private static void SetIntInterpolateFunction(AbstractIntervalAction action)
        {
            ((InterpolateProperty<int>) action).InterpolateFunction = MathHelper.LinearIntInterpolationDelegate;
        }

        private static void SetFloatInterpolateFunction(AbstractIntervalAction action)
        {
            ((InterpolateProperty<float>) action).InterpolateFunction = MathHelper.LinearFloatInterpolationDelegate;
        }

        private static void SetVector2DInterpolateFunction(AbstractIntervalAction action)
        {
            ((InterpolateProperty<Vector2D>) action).InterpolateFunction = Vector2D.LinearInterpolationDelegate;
        }

        private static void SetColorInterpolateFunction(AbstractIntervalAction action)
        {
            ((InterpolateProperty<Color>) action).InterpolateFunction = Color.LinearInterpolationDelegate;
        }

        private static void SetColorFInterpolateFunction(AbstractIntervalAction action)
        {
            ((InterpolateProperty<ColorF>) action).InterpolateFunction = ColorF.LinearInterpolationDelegate;
        }

        private static void SetSizeInterpolateFunction(AbstractIntervalAction action)
        {
            ((InterpolateProperty<Size>) action).InterpolateFunction = Size.LinearInterpolationDelegate;
        }

        /// <summary>
        /// Every time setter follows this pattern: the cast fixes T, and GetTimeFunction builds the
        /// curve from the resource's type code and parameter array.
        /// </summary>
        private static void SetTimeFunctionForSizeInterpolate(AbstractIntervalAction action, InterpolateActionResource resource)
        {
            var interpolate = (InterpolateProperty<Size>) action;
            interpolate.TimeFunction = GetTimeFunction(resource.TimeFunctionType, resource.TimeFunctionParameters);
        }

        private static void SetTimeFunctionForIntInterpolate(AbstractIntervalAction action, InterpolateActionResource resource)
        {
            var interpolate = (InterpolateProperty<int>) action;
            interpolate.TimeFunction = GetTimeFunction(resource.TimeFunctionType, resource.TimeFunctionParameters);
        }

        private static void SetTimeFunctionForFloatInterpolate(AbstractIntervalAction action, InterpolateActionResource resource)
        {
            var interpolate = (InterpolateProperty<float>) action;
            interpolate.TimeFunction = GetTimeFunction(resource.TimeFunctionType, resource.TimeFunctionParameters);
        }

        private static void SetTimeFunctionForVectorInterpolate(AbstractIntervalAction action, InterpolateActionResource resource)
        {
            var interpolate = (InterpolateProperty<Vector2D>) action;
            interpolate.TimeFunction = GetTimeFunction(resource.TimeFunctionType, resource.TimeFunctionParameters);
        }

        private static void SetTimeFunctionForColorInterpolate(AbstractIntervalAction action, InterpolateActionResource resource)
        {
            var interpolate = (InterpolateProperty<Color>) action;
            interpolate.TimeFunction = GetTimeFunction(resource.TimeFunctionType, resource.TimeFunctionParameters);
        }

        private static void SetTimeFunctionForColorFInterpolate(AbstractIntervalAction action, InterpolateActionResource resource)
        {
            var interpolate = (InterpolateProperty<ColorF>) action;
            interpolate.TimeFunction = GetTimeFunction(resource.TimeFunctionType, resource.TimeFunctionParameters);
        }

        /// <summary>
        /// Maps a time function code to a function on a float. Codes other than 0 to 5 leave the
        /// result null, and that null is stored as the action's TimeFunction unchanged.
        /// </summary>
        private static Func<float, float> GetTimeFunction(int timeFunctionType, float[] parameters)
        {
            Func<float, float> timeFunction = null;
            switch (timeFunctionType)
            {
                case 0:
                    timeFunction = Tweeners.Linear.LinearOnUnitIntervalDelegate;
                    break;
                case 1:
                    // Code 1 reads four parameters. The first two build the inverse curve and the
                    // last two build the forward curve, and the composed function applies inverse
                    // to t before bezier. A shorter array throws IndexOutOfRangeException.
                    Func<float, float> inverse =
                        TimeFunctionHelper.GetInverseCubicBezierOnUnitInterval(parameters[0], parameters[1]);
                    Func<float, float> bezier =
                        TimeFunctionHelper.GetCubicBezierOnUnitInterval(parameters[2], parameters[3]);
                    timeFunction = t => bezier(inverse(t));
                    break;
                case 2:
                    timeFunction = Tweeners.Quad.EaseInOnUnitIntervalDelegate;
                    break;
                case 3:
                    timeFunction = Tweeners.Quad.EaseOutOnUnitIntervalDelegate;
                    break;
                case 4:
                    // Codes 4 and 5 read only parameters[0].
                    timeFunction = TimeFunctionHelper.GetParametricEaseInOnUnitInterval(parameters[0]);
                    break;
                case 5:
                    timeFunction = TimeFunctionHelper.GetParametricEaseOutOnUnitInterval(parameters[0]);
                    break;
            }
            return timeFunction;
        }

        /// <summary>
        /// The result holds one action and one connector per entry of actionIndices, not per
        /// resource. An index that appears twice therefore yields two separate actions. For
        /// example, actionIndices {2, 0, 2} gives three slots, and slots 0 and 2 are both built
        /// from resource 2.
        /// </summary>
        public ActionBuilderResult BuildActions(int[] actionIndices, ActionResource[] actionResources)
        {
            var result = new ActionBuilderResult();
            // If actionResources is null or empty, the result is returned with Actions and
            // Connectors never assigned here. In that case actionIndices is not read at all.
            if (actionResources != null && actionResources.Length > 0)
            {
                var array = new ActionArray {
                    Actions = new AbstractIntervalAction[actionIndices.Length],
                    Connectors = new IConnector[actionIndices.Length]
                };
                for (int i = 0; i < actionIndices.Length; i++)
                {
                    // CurrentIndex must be set before the dispatch. Builders write only to this
                    // slot and compute child slots relative to it.
                    array.CurrentIndex = i;
                    ActionResource resource = actionResources[actionIndices[i]];
                    // For example, a resource with ActionType 3 reaches BuildSequenceAction.
                    BuildFuncs[resource.ActionType](resource, array);
                }
                result.Actions = array.Actions;
                result.Connectors = array.Connectors;
            }
            return result;
        }

        private static void BuildDiscreteAction(ActionResource resource, ActionArray array)
        {
            var discrete = (DiscreteActionResource) resource;
            array.Actions[array.CurrentIndex] = DiscreteBuildFuncs[discrete.ValueType](discrete);
            // The action and its connector come from the same ValueType index, which keeps their
            // generic types in step.
            array.Connectors[array.CurrentIndex] = DiscreteConnectors[discrete.ValueType];
        }

        private static void BuildLinearInterpolateAction(ActionResource resource, ActionArray array)
        {
            var interpolate = (LinearInterpolateActionResource) resource;
            AbstractIntervalAction action = LinearInterpolateBuildFuncs[interpolate.ValueType](interpolate);
            array.Actions[array.CurrentIndex] = action;
            array.Connectors[array.CurrentIndex] = InterpolateConnectors[interpolate.ValueType];
            // The interpolation function is set after construction through the table, because the
            // InterpolateProperty<T> type is only known from the slot.
            InterpolateFuncsSetters[interpolate.ValueType](action);
        }

        private static void BuildInterpolateAction(ActionResource resource, ActionArray array)
        {
            // Reuses the linear path for the action, connector and interpolation function, then
            // adds a time function. The same resource must cast to both
            // LinearInterpolateActionResource and InterpolateActionResource.
            BuildLinearInterpolateAction(resource, array);
            var interpolate = (InterpolateActionResource) resource;
            TimeFuncsSetters[interpolate.ValueType](array.Actions[array.CurrentIndex], interpolate);
        }

        private static void BuildEmptyAction(ActionResource resource, ActionArray array)
        {
            var empty = (EmptyActionResource) resource;
            // No connector is stored, so this slot's connector stays null.
            array.Actions[array.CurrentIndex] = new EmptyIntervalAction(empty.Duration);
        }

        private static void BuildMethodAction(ActionResource resource, ActionArray array)
        {
            var method = (MethodActionResource) resource;
            // Parameterless methods share the single FuncConnector instance.
            if (method.Parameters.Length == 0)
            {
                array.Connectors[array.CurrentIndex] = FuncConnector;
                array.Actions[array.CurrentIndex] = new MethodAction(method.DoOnInterrupt).AsInterval();
                return;
            }
            // Only the first parameter's type and value are used. Any extra parameters are
            // ignored.
            if (method.ParameterTypes[0] == 7)
            {
                array.Connectors[array.CurrentIndex] = FuncParamConnectors[7];
                array.Actions[array.CurrentIndex] = new MethodParamAction<string>(method.DoOnInterrupt) {
                    Param = (string) method.Parameters[0]
                }.AsInterval();
                return;
            }
            // Reached when the first parameter type is anything other than 7.
            throw new NotSupportedException();
        }

        private static void BuildRepeatAction(ActionResource resource, ActionArray array)
        {
            var repeat = (RepeatActionResource) resource;
            // ChildIndex is a backward offset. At CurrentIndex 5 with ChildIndex 1, the child is
            // read from slot 4, which must already have been built in an earlier iteration.
            AbstractIntervalAction action = array.Actions[array.CurrentIndex - repeat.ChildIndex];
            // The child is cast to AbstractAction to build the RepeatAction, then wrapped back
            // into an interval action for the slot. No connector is stored for it.
            array.Actions[array.CurrentIndex] = new RepeatAction((AbstractAction) action, repeat.Iterations).AsInterval();
        }

        private static void BuildTimedAction(ActionResource resource, ActionArray array)
        {
            var repeat = (TimedActionResource) resource;
            AbstractIntervalAction action = array.Actions[array.CurrentIndex - repeat.ChildIndex];
            // The child is located by the same backward offset as in BuildRepeatAction, and no
            // connector is stored for this slot.
            array.Actions[array.CurrentIndex] = new TimedIntervalAction(action, repeat.Duration, 1);
        }

        private static void BuildSequenceAction(ActionResource resource, ActionArray array)
        {
            var sequence = (ActionContainerResource) resource;
            int[] indices = sequence.Children;
            var children = new AbstractIntervalAction[indices.Length];
            for (int i = 0; i < children.Length; i++)
            {
                // Each entry of Children is an offset back from the current slot. At CurrentIndex
                // 4, offsets {3, 1} pick slots 1 and 3 in that order, and that order becomes the
                // sequence order.
                children[i] = array.Actions[array.CurrentIndex - indices[i]];
            }
            array.Actions[array.CurrentIndex] = new SequenceIntervalAction(children);
        }

        private static void BuildParallelAction(ActionResource resource, ActionArray array)
        {
            var parallel = (ActionContainerResource) resource;
            int[] indices = parallel.Children;
            var children = new AbstractIntervalAction[indices.Length];
            for (int i = 0; i < children.Length; i++)
            {
                // Children are resolved exactly as in BuildSequenceAction. No connector is stored
                // for container slots.
                children[i] = array.Actions[array.CurrentIndex - indices[i]];
            }
            array.Actions[array.CurrentIndex] = new ParallelIntervalAction(children);
        }

        private static AbstractIntervalAction BuildDiscreteAction<T>(DiscreteActionResource resource) where T : IEquatable<T>
        {
            // Unboxing resource.Value to T throws InvalidCastException if the stored object is not
            // of exactly the type chosen by ValueType.
            AbstractIntervalAction action = new DiscreteProperty<T> {StartValue = (T) resource.Value}.WithDuration(resource.Duration);
            return action;
        }

        private static AbstractIntervalAction BuildInterpolateAction<T>(LinearInterpolateActionResource resource)
            where T : IEquatable<T>
        {
            // StartValue and EndValue must both be boxed values of type T, or the cast throws. The
            // interpolation and time functions are added afterwards by the callers.
            AbstractIntervalAction action = new InterpolateProperty<T> {
                StartValue = (T) resource.StartValue,
                EndValue = (T) resource.EndValue
            }.WithDuration(resource.Duration);
            return action;
        }
    }
}
