/*
 * Converts scene action resources into interval actions that run against one component.
 * BuildAction picks a builder by the resource's exact runtime type from a per-instance dictionary.
 * Property actions find their target property by name and then pick a typed builder from static
 * arrays indexed by the property's type id. Composite resources (parallel, sequence, repeat,
 * timed) call back into BuildAction with child indices into ActionResources. Typed builders
 * convert the resource values and attach ValueChange callbacks (plus Beginning for Add or Mult)
 * that write through the property holder; interpolating actions also get an easing function chosen
 * by the resource's time function type.
 */
using System;
using System.Collections.Generic;
using Pulse.Actions;
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Graphics;
using Pulse.Renderers;
using Pulse.Resource.SceneJson;
using Pulse.Scene.Actions;

namespace Pulse.Scene.Builders
{
	/// <summary>
	/// Instances differ only in their builder dictionary and ActionResources; the per-type tables
	/// below are static and shared by every instance.
	/// </summary>
	public sealed class ActionBuilder
	{
		/// <summary>
		/// Indexed by the property's type id; a null slot, or an id past the end, means discrete
		/// actions are not built for that property type.
		/// </summary>
		private static readonly Func<DiscreteActionResource, IPropertyHolder, IReflectComponent, AbstractIntervalAction>[] BuildDiscreteActionFunctions = CreateDiscreteFunctionsArray();
		/// <summary>
		/// Indexed the same way as the discrete table, but string, Rectangle and the alignment,
		/// stretch and blur enums get no interpolating builder.
		/// </summary>
		private static readonly Func<InterpolateActionResource, IPropertyHolder, IReflectComponent, AbstractIntervalAction>[] BuildInterpolateActionFunctions = CreateInterpolateFunctionsArray();
		/// <summary>
		/// Indexed by the integer value of the resource's TimeFunction.
		/// </summary>
		private static readonly Func<InterpolateActionResource, Func<float, float>>[] TimeFunctionBuilders = CreateTimeFunctionsArray();
		/// <summary>
		/// One creator instance is shared and handed to Type2Generic.Process for every method
		/// action.
		/// </summary>
		private static readonly FuncActionCreator FuncActionCreator = new FuncActionCreator();

		/// <summary>
		/// Flat pool that composite resources refer to by index; it has to be filled before any
		/// parallel, sequence, repeat or timed resource is built, because those builders index into
		/// it.
		/// </summary>
		public BaseActionResource[] ActionResources;
		/// <summary>
		/// Keyed by exact resource type, so a subclass of a registered resource type is not matched
		/// unless it is registered itself.
		/// </summary>
		private readonly Dictionary<Type, Func<BaseActionResource, IReflectComponent, AbstractIntervalAction>> _buildFuncs;

		#region Constructors
		public ActionBuilder()
		{
			// The composite builders are instance methods because they read ActionResources; the
			// other builders are static.
			_buildFuncs = new Dictionary<Type, Func<BaseActionResource, IReflectComponent, AbstractIntervalAction>>
			{
				{ typeof(MethodActionResource), BuildMethodAction },
				{ typeof(DiscreteActionResource), BuildDiscreteAction },
				{ typeof(EmptyActionResource), BuildEmptyAction },
				{ typeof(InterpolateActionResource), BuildInterpolateAction },
				{ typeof(ParallelActionResource), BuildParallerAction },
				{ typeof(RepeatActionResource), BuildRepeatAction },
				{ typeof(SequenceActionResource), BuildSequenceAction },
				{ typeof(TimedActionResource), BuildTimedAction }
			};
		}

		private static Func<InterpolateActionResource, Func<float, float>>[] CreateTimeFunctionsArray()
		{
			// Sized by the number of names in TimeFunctionType; slot i serves the enum value whose
			// integer is i, so the order below decides which easing each value gets.
			var res = new Func<InterpolateActionResource, Func<float, float>>[Enum.GetNames(typeof(TimeFunctionType)).Length];

			res[0] = BuildLinearTf;
			res[1] = BuildCubicBezierTf;
			res[2] = BuildQuadInTf;
			res[3] = BuildQuadOutTf;
			res[4] = BuildParametricQuadInTf;
			res[5] = BuildParametricQuadOutTf;

			return res;
		}

		private static Func<DiscreteActionResource, IPropertyHolder, IReflectComponent, AbstractIntervalAction>[] CreateDiscreteFunctionsArray()
		{
			// The ids fetched here are the same indices later looked up with
			// funcHolder.PropertyType.TypeId.
			var id1 = Type2Int.Default.GetId<bool>();
			var id2 = Type2Int.Default.GetId<float>();
			var id3 = Type2Int.Default.GetId<string>();
			var id4 = Type2Int.Default.GetId<int>();
			var id5 = Type2Int.Default.GetId<Color>();
			var id6 = Type2Int.Default.GetId<ColorF>();
			var id7 = Type2Int.Default.GetId<Size>();
			var id8 = Type2Int.Default.GetId<Rectangle>();
			var id9 = Type2Int.Default.GetId<Vector2D>();
            var id10 = Type2Int.Default.GetId<HAlignment>();
            var id11 = Type2Int.Default.GetId<VAlignment>();
            var id12 = Type2Int.Default.GetId<StretchMode>();
            var id13 = Type2Int.Default.GetId<StretchDirection>();
            var id14 = Type2Int.Default.GetId<BlurMode>();
            var id15 = Type2Int.Default.GetId<MeshFrame>();
			
            // Sized by LastFreeId as read when the static field is initialized; larger ids are
            // turned away by the bounds check in BuildDiscreteAction.
            var res = new Func<DiscreteActionResource, IPropertyHolder, IReflectComponent, AbstractIntervalAction>[Type2Int.Default.LastFreeId];

			// Bool uses XOR/AND operations, string, Rectangle and MeshFrame only accept Set, and
			// the enum types are wrapped in ComparableEquality.
			res[id1] = BuildDiscreteBoolAction;
			res[id2] = BuildDiscreteFloatAction;
			res[id3] = BuildDiscreteSetAction<string>;
			res[id4] = BuildDiscreteIntAction;
			res[id5] = BuildDiscreteColorAction;
			res[id6] = BuildDiscreteColorFAction;
			res[id7] = BuildDiscreteSizeAction;
			res[id8] = BuildDiscreteSetAction<Rectangle>;
			res[id9] = BuildDiscreteVector2DAction;
			res[id10] = BuildDiscreteComparableEqualityAction<HAlignment>;
			res[id11] = BuildDiscreteComparableEqualityAction<VAlignment>;
			res[id12] = BuildDiscreteComparableEqualityAction<StretchMode>;
			res[id13] = BuildDiscreteComparableEqualityAction<StretchDirection>;
			res[id14] = BuildDiscreteComparableEqualityAction<BlurMode>;
			res[id15] = BuildDiscreteSetAction<MeshFrame>;

			return res;
		}
		
		private static Func<InterpolateActionResource, IPropertyHolder, IReflectComponent, AbstractIntervalAction>[] CreateInterpolateFunctionsArray()
		{
			var id1 = Type2Int.Default.GetId<bool>();
			var id2 = Type2Int.Default.GetId<float>();
			var id3 = Type2Int.Default.GetId<string>();
			var id4 = Type2Int.Default.GetId<int>();
			var id5 = Type2Int.Default.GetId<Color>();
			var id6 = Type2Int.Default.GetId<ColorF>();
			var id7 = Type2Int.Default.GetId<Size>();
			var id8 = Type2Int.Default.GetId<Rectangle>();
			var id9 = Type2Int.Default.GetId<Vector2D>();
            var id10 = Type2Int.Default.GetId<HAlignment>();
            var id11 = Type2Int.Default.GetId<VAlignment>();
            var id12 = Type2Int.Default.GetId<StretchMode>();
            var id13 = Type2Int.Default.GetId<StretchDirection>();
            var id14 = Type2Int.Default.GetId<BlurMode>();
            var id15 = Type2Int.Default.GetId<MeshFrame>();

			// Slots set to null make BuildInterpolateAction return null, which BuildAction turns
			// into an InvalidOperationException.
			var res = new Func<InterpolateActionResource, IPropertyHolder, IReflectComponent, AbstractIntervalAction>[Type2Int.Default.LastFreeId];

			res[id1] = BuildInterpolateBoolAction;
			res[id2] = BuildInterpolateFloatAction;
			res[id3] = null;
			res[id4] = BuildInterpolateIntAction;
			res[id5] = BuildInterpolateColorAction;
			res[id6] = BuildInterpolateColorFAction;
			res[id7] = BuildInterpolateSizeAction;
			res[id8] = null;
			res[id9] = BuildInterpolateVector2DAction;
			res[id10] = null;
            res[id11] = null;
            res[id12] = null;
            res[id13] = null;
            res[id14] = null;
            res[id15] = BuildInterpolateMeshFrameAction;

			return res;
		}
		#endregion

		/// <summary>
		/// Adds a builder for an exact resource type, or replaces one set in the constructor.
		/// </summary>
		public void RegisterFunction(Type type, Func<BaseActionResource, IReflectComponent, AbstractIntervalAction> func)
		{
			_buildFuncs[type] = func;
		}

		public AbstractIntervalAction BuildAction(BaseActionResource actionResource, IReflectComponent component)
		{
			Func<BaseActionResource, IReflectComponent, AbstractIntervalAction> func;
			// A missing entry leaves func null instead of throwing, so an unknown type reaches the
			// null check below.
			_buildFuncs.TryGetValue(actionResource.GetType(), out func);

			var res = func?.Invoke(actionResource, component);

			// Reached both for an unregistered resource type and for a builder that returned null,
			// for example an unknown property or method name or an unsupported property type.
			if (res == null)
			{
				throw new InvalidOperationException();
			}

			return res;
		}

		private static AbstractIntervalAction BuildMethodAction(BaseActionResource actionResource, IReflectComponent component)
		{
			var methodActionResource = (MethodActionResource)actionResource;

			// A method name not found in the component's method map makes this builder return
			// null, and BuildAction then throws.
			var methodHolder = component.GetMethodMap().GetMethodHolder(methodActionResource.MethodName);
			if (methodHolder != null)
			{
				// The parameter types are copied out by index so Type2Generic receives the
				// method's signature as a type array.
				var typeParameters = new Type[methodHolder.ParametersCount];
				for (var i = 0; i < methodHolder.ParametersCount; i++)
				{
					typeParameters[i] = methodHolder[i];
				}

				var res = Type2Generic.Process<FuncActionContext, AbstractIntervalAction>(
								typeParameters,
								new FuncActionContext(component, methodHolder,
												methodActionResource.Parameters,
												methodActionResource.DoOnEnd),
								FuncActionCreator);

				return res;
			}

			return null;
		}

		#region BuildDiscreteActions
		private static AbstractIntervalAction BuildDiscreteVector2DAction(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Func<Vector2D, Vector2D, Vector2D> func = null;
			// Add and Mult apply the operation to the property value captured when the action
			// begins; any other operation leaves func null, so each step writes the value
			// directly.
			switch (res.Operation)
			{
			case Operation.Add:
				func = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				func = (initV, v) => initV * v;
				break;
			}

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<Vector2D>(), res, funcHolder, component, func);
		}

		private static AbstractIntervalAction BuildDiscreteFloatAction(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Func<float, float, float> func = null;
			switch (res.Operation)
			{
			case Operation.Add:
				func = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				func = (initV, v) => initV * v;
				break;
			}

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<float>(), res, funcHolder, component, func);
		}
        
        private static AbstractIntervalAction BuildDiscreteIntAction(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Func<int, int, int> func = null;
			switch (res.Operation)
			{
			case Operation.Add:
				func = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				func = (initV, v) => initV * v;
				break;
			}

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<int>(), res, funcHolder, component, func);
		}

		private static AbstractIntervalAction BuildDiscreteColorAction(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Func<Color, Color, Color> func = null;
			switch (res.Operation)
			{
			case Operation.Add:
				func = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				func = (initV, v) => initV * v;
				break;
			}

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<Color>(), res, funcHolder, component, func);
		}

		private static AbstractIntervalAction BuildDiscreteColorFAction(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Func<ColorF, ColorF, ColorF> func = null;
			switch (res.Operation)
			{
			case Operation.Add:
				func = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				func = (initV, v) => initV * v;
				break;
			}

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<ColorF>(), res, funcHolder, component, func);
		}

		private static AbstractIntervalAction BuildDiscreteSizeAction(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			// Size has no Mult case, so a Mult resource on a Size property writes values directly,
			// as Set would.
			Func<Size, Size, Size> func = null;
			switch (res.Operation)
			{
			case Operation.Add:
				func = (initV, v) => initV + v;
				break;
			}

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<Size>(), res, funcHolder, component, func);
		}

		private static AbstractIntervalAction BuildDiscreteBoolAction(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Func<bool, bool, bool> func = null;
			switch (res.Operation)
			{
			case Operation.Add:
				// Add on bools is XOR, so a true step value flips the captured value (true becomes
				// false); Mult is AND.
				func = (initV, v) => initV ^ v;
				break;
			case Operation.Mult:
				func = (initV, v) => initV && v;
				break;
			}

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<bool>(), res, funcHolder, component, func);
		}

		private static AbstractIntervalAction BuildDiscreteSetAction<T>(DiscreteActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
			where T : IEquatable<T>
		{
            // Only Set is accepted for these types; Add or Mult throws here instead of building an
            // action.
            if(res.Operation != Operation.Set)
            {
                throw new InvalidOperationException();
            }

			return BuildTypedDiscreteAction(new DiscreteIntervalAction<T>(), res, funcHolder, component, null);
		}

        private static AbstractIntervalAction BuildDiscreteComparableEqualityAction<T>(DiscreteActionResource res, IPropertyHolder fh, IReflectComponent component)
			where T : IComparable
		{
            // BuildTypedDiscreteAction requires IEquatable, while these enums are only constrained
            // to IComparable, so the action is built here directly around a wrapped value.
            var action = new DiscreteIntervalAction<ComparableEquality<T>>();
            if(res.Operation != Operation.Set)
            {
                // Unlike BuildDiscreteSetAction, this throws NotSupportedException for an
                // operation other than Set.
                throw new NotSupportedException();
            }

            var funcHolder = (IPropertyHolder<T>)fh;

			action.Duration = res.Duration;
			action.StartValue = new ComparableEquality<T> { Value = ResourceConverter.Convert<T>(funcHolder.PropertyType, res.Value, funcHolder.DefaultValue) };
			// The wrapper is unwrapped before writing; these types have no Add or Mult path.
			action.ValueChange += (v) => funcHolder.Set(component, v.Value);

			return action;
		}

		private static AbstractIntervalAction BuildDiscreteAction(BaseActionResource resource, IReflectComponent component)
		{
			var discreteActionResource = (DiscreteActionResource)resource;
			var funcHolder = component.GetPropertyMap().GetPropertyHolder(discreteActionResource.PropertyName);
			
            // Every failure path in this method returns null, which BuildAction reports as an
            // InvalidOperationException.
            if(funcHolder == null)
            {
                return null;
            }

            // Rejects type ids at or above the length the static table was given.
            if(funcHolder.PropertyType.TypeId >= BuildDiscreteActionFunctions.Length)
            {
                return null;
            }

            var func = BuildDiscreteActionFunctions[funcHolder.PropertyType.TypeId];
			
            if(func == null)
            {
                return null;
            }

            return func(discreteActionResource, funcHolder, component);
		}

		private static AbstractIntervalAction BuildTypedDiscreteAction<T>(DiscreteIntervalAction<T> action, DiscreteActionResource resource,
			IPropertyHolder fh, IReflectComponent component, Func<T, T, T> operationFunc)
			where T : IEquatable<T>
		{
			// The cast expects the holder's generic type to match the slot chosen from its TypeId;
			// if they differ, it throws InvalidCastException.
			var funcHolder = (IPropertyHolder<T>)fh;

			action.Duration = resource.Duration;
			// If the resource value cannot be converted, the property's default value is used.
			action.StartValue = ResourceConverter.Convert<T>(funcHolder.PropertyType, resource.Value, funcHolder.DefaultValue);
			if (operationFunc == null)
			{
				action.ValueChange += (v) => funcHolder.Set(component, v);
			}
			else
			{
				// Captured separately for each built action and refreshed whenever Beginning
				// fires. The operation therefore uses the value the property had at that moment,
				// not at build time: a float property at 10 with Add and step value 5 is set to
				// 15.
				T initialValue = default(T);
				action.Beginning += () => initialValue = funcHolder.Get(component);
				action.ValueChange += (v) => funcHolder.Set(component, operationFunc(initialValue, v));
			}

			return action;
		}
		#endregion

		#region BuildInterpolateActions
		private static AbstractIntervalAction BuildInterpolateVector2DAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			// Vector2D and float are the only types given both a linear and a cubic interpolator
			// here.
			Tuple<Func<Vector2D, Vector2D, float, Vector2D>,
				Func<Vector2D, Vector2D, Vector2D, Vector2D, float, Vector2D>> func = new Tuple<Func<Vector2D, Vector2D, float, Vector2D>,
				Func<Vector2D, Vector2D, Vector2D, Vector2D, float, Vector2D>>(Vector2D.LinearInterpolation, Vector2D.CubicInterpolation);

			Func<Vector2D, Vector2D, Vector2D> opFunc = null;
			switch (res.Operation)
			{
			case Operation.Add:
				opFunc = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				opFunc = (initV, v) => initV * v;
				break;
			}

			return BuildTypedInterpolateAction(res, func, opFunc, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateIntAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			// Item2 is null, so Cubic interpolation on an int leaves InterpolateFunction unset.
			Tuple<Func<int, int, float, int>, Func<int, int, int, int, float, int>> func =
				new Tuple<Func<int, int, float, int>, Func<int, int, int, int, float, int>>(MathHelper.LinearInterpolation, null);

			Func<int, int, int> opFunc = null;
			switch (res.Operation)
			{
			case Operation.Add:
				opFunc = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				opFunc = (initV, v) => initV * v;
				break;
			}

			return BuildTypedInterpolateAction(res, func, opFunc, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateFloatAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Tuple<Func<float, float, float, float>, Func<float, float, float, float, float, float>> func =
				new Tuple<Func<float, float, float, float>, Func<float, float, float, float, float, float>>(MathHelper.LinearInterpolation, MathHelper.CubicInterpolation);

			Func<float, float, float> opFunc = null;
			switch (res.Operation)
			{
			case Operation.Add:
				opFunc = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				opFunc = (initV, v) => initV * v;
				break;
			}

			return BuildTypedInterpolateAction(res, func, opFunc, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateColorAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Tuple<Func<Color, Color, float, Color>, Func<Color, Color, Color, Color, float, Color>> func =
				new Tuple<Func<Color, Color, float, Color>, Func<Color, Color, Color, Color, float, Color>>(Color.LinearInterpolation, null);

			Func<Color, Color, Color> opFunc = null;
			switch (res.Operation)
			{
			case Operation.Add:
				opFunc = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				opFunc = (initV, v) => initV * v;
				break;
			}

			return BuildTypedInterpolateAction(res, func, opFunc, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateColorFAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Tuple<Func<ColorF, ColorF, float, ColorF>, Func<ColorF, ColorF, ColorF, ColorF, float, ColorF>> func =
				new Tuple<Func<ColorF, ColorF, float, ColorF>, Func<ColorF, ColorF, ColorF, ColorF, float, ColorF>>(ColorF.LinearInterpolation, null);

			Func<ColorF, ColorF, ColorF> opFunc = null;
			switch (res.Operation)
			{
			case Operation.Add:
				opFunc = (initV, v) => initV + v;
				break;
			case Operation.Mult:
				opFunc = (initV, v) => initV * v;
				break;
			}

			return BuildTypedInterpolateAction(res, func, opFunc, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateSizeAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Tuple<Func<Size, Size, float, Size>, Func<Size, Size, Size, Size, float, Size>> func =
				new Tuple<Func<Size, Size, float, Size>, Func<Size, Size, Size, Size, float, Size>>(Size.LinearInterpolation, null);

			Func<Size, Size, Size> opFunc = null;
			switch (res.Operation)
			{
			case Operation.Add:
				opFunc = (initV, v) => initV + v;
				break;
			}

			return BuildTypedInterpolateAction(res, func, opFunc, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateMeshFrameAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			// MeshFrame only interpolates between absolute values; Add or Mult throws.
			if (res.Operation != Operation.Set)
			{
				throw new InvalidOperationException();
			}

			Tuple<Func<MeshFrame, MeshFrame, float, MeshFrame>, Func<MeshFrame, MeshFrame, MeshFrame, MeshFrame, float, MeshFrame>> func =
				new Tuple<Func<MeshFrame, MeshFrame, float, MeshFrame>, Func<MeshFrame, MeshFrame, MeshFrame, MeshFrame, float, MeshFrame>>(MeshFrame.LinearInterpolate, null);

			return BuildTypedInterpolateAction(res, func, null, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateBoolAction(InterpolateActionResource res, IPropertyHolder funcHolder, IReflectComponent component)
		{
			Func<bool, bool, bool> func = null;
			switch (res.Operation)
			{
			case Operation.Add:
				func = (initV, v) => initV ^ v;
				break;
			case Operation.Mult:
				func = (initV, v) => initV && v;
				break;
			}

			// No interpolation functions are passed for bools, so the Tuple is null and the
			// interpolate function is left unset during setup.
			return BuildTypedInterpolateAction(res, null, func, funcHolder, component);
		}

		private static AbstractIntervalAction BuildInterpolateAction(BaseActionResource resource, IReflectComponent component)
		{
			var interpolateActionResource = (InterpolateActionResource)resource;
			var funcHolder = component.GetPropertyMap().GetPropertyHolder(interpolateActionResource.PropertyName);

			if (funcHolder != null)
			{
				// Nested checks with the same outcome as the discrete path: a missing holder, an
				// out-of-range id or a null slot yields null.
				if (funcHolder.PropertyType.TypeId < BuildInterpolateActionFunctions.Length)
				{
					var func = BuildInterpolateActionFunctions[funcHolder.PropertyType.TypeId];
					if (func != null)
					{
						return func(interpolateActionResource, funcHolder, component);
					}
				}
			}

			return null;
		}

		private static AbstractIntervalAction BuildTypedInterpolateAction<S>(InterpolateActionResource res, Tuple<Func<S, S, float, S>,
			Func<S, S, S, S, float, S>> interpolationFunc, Func<S, S, S> operationFunc, IPropertyHolder fh, IReflectComponent component)
			where S : IEquatable<S>
		{
			InterpolateIntervalAction<S> action = null;
			var funcHolder = (IPropertyHolder<S>)fh;

			action = new InterpolateIntervalAction<S>();
			// If either endpoint cannot be converted, it uses the property's default value.
			action.StartValue = ResourceConverter.Convert<S>(fh.PropertyType, res.StartValue, funcHolder.DefaultValue);
			action.EndValue = ResourceConverter.Convert<S>(fh.PropertyType, res.EndValue, funcHolder.DefaultValue);
			action.Duration = res.Duration;
			// A TimeFunction value outside the table throws on the index. The parametric and
			// bezier builders throw ArgumentException when TimeFunctionParameters has the wrong
			// length.
			action.TimeFunction = TimeFunctionBuilders[(int)res.TimeFunction](res);

			// With no operation function the interpolated value is written as is. Otherwise it is
			// combined with the value captured at Beginning: with Mult, a captured 10 and an
			// interpolated 1.5 write 15.
			if (operationFunc == null)
			{
				action.ValueChange += (v) => funcHolder.Set(component, v);
			}
			else
			{
				S initialValue = default(S);
				action.Beginning += () => initialValue = funcHolder.Get(component);
				action.ValueChange += (v) => funcHolder.Set(component, operationFunc(initialValue, v));
			}

		    switch (res.InterpolationMethod)
			{
			case InterpolationMethod.Cubic:
				// The null-conditional covers bools, whose whole tuple is null.
				var func = interpolationFunc?.Item2;
				if (func != null)
				{
					// Control points that cannot be converted fall back to default(S), not to the
					// property's default.
					var prevControlPoint = ResourceConverter.Convert<S>(fh.PropertyType, res.PreviousControlPoint, default(S));
					var nextControlPoint = ResourceConverter.Convert<S>(fh.PropertyType, res.NextControlPoint, default(S));
					// The control points are captured once at build time, and the wrapper keeps
					// the three-argument shape InterpolateFunction takes.
					action.InterpolateFunction = (v1, v2, amount) => func(prevControlPoint, v1, v2, nextControlPoint, amount);
				}
				break;
			default:
				// Every method other than Cubic uses the linear interpolator; when the tuple is
				// null nothing is assigned.
				if (interpolationFunc != null)
				{
					action.InterpolateFunction = interpolationFunc.Item1;
				}
				break;
			}

			return action;
		}
		#endregion

		#region Actions
		private static AbstractIntervalAction BuildEmptyAction(BaseActionResource resource, IReflectComponent component)
		{
			var emptyActionResource = (EmptyActionResource)resource;
			// An empty action carries only its duration.
			return new EmptyIntervalAction(emptyActionResource.Duration);
		}

		private AbstractIntervalAction BuildParallerAction(BaseActionResource resource, IReflectComponent component)
		{
			var intervalActions = new List<AbstractIntervalAction>();
			var resParallel = (ParallelActionResource)resource;
			// Each entry is an index into ActionResources, and children are built in listed order;
			// a child that cannot be built makes BuildAction throw for the whole parallel group.
			for (var i = 0; i < resParallel.Actions.Length; i++)
			{
				var actionIndex = resParallel.Actions[i];
				// Going through BuildAction lets a child be any registered resource type,
				// including another composite.
				var action = BuildAction(ActionResources[actionIndex], component);

				intervalActions.Add(action);
			}

			return new ParallelIntervalAction(intervalActions);
		}

		private AbstractIntervalAction BuildRepeatAction(BaseActionResource resource, IReflectComponent component)
		{
			var resRepeat = (RepeatActionResource)resource;
			// Builds the single child referred to by index and wraps it with the resource's
			// iteration count.
			var action = BuildAction(ActionResources[resRepeat.Action], component);

			return new RepeatIntervalAction(action, resRepeat.Iterations);
		}

		private AbstractIntervalAction BuildSequenceAction(BaseActionResource resource, IReflectComponent component)
		{
			var intervalActions = new List<AbstractIntervalAction>();
			var resSequence = (SequenceActionResource)resource;
			for (var i = 0; i < resSequence.Actions.Length; i++)
			{
				var actionIndex = resSequence.Actions[i];
				// Children are added in the order the resource lists their indices, and that list
				// is passed to SequenceIntervalAction.
				var action = BuildAction(ActionResources[actionIndex], component);

				intervalActions.Add(action);
			}

			return new SequenceIntervalAction(intervalActions);
		}

		private AbstractIntervalAction BuildTimedAction(BaseActionResource resource, IReflectComponent component)
		{
			var timedActionResource = (TimedActionResource)resource;
			var action = BuildAction(ActionResources[timedActionResource.Action], component);

			// Wraps the single child referred to by index with the timed resource's own duration.
			return new TimedIntervalAction(action, timedActionResource.Duration, 1);
		}
		#endregion

		#region TimeFunction
		/// <summary>
		/// Linear and the two quad easings ignore the resource and return fixed tweeners.
		/// </summary>
		private static Func<float, float> BuildLinearTf(InterpolateActionResource res)
		{
			return Tweeners.Linear.LinearOnUnitInterval;
		}

		private static Func<float, float> BuildQuadInTf(InterpolateActionResource res)
		{
			return Tweeners.Quad.EaseInOnUnitInterval;
		}

		private static Func<float, float> BuildQuadOutTf(InterpolateActionResource res)
		{
			return Tweeners.Quad.EaseOutOnUnitInterval;
		}

		private static Func<float, float> BuildParametricQuadInTf(InterpolateActionResource res)
		{
            // The count is checked before indexing, so a wrong number of parameters fails with a
            // message rather than an index error.
            if (res.TimeFunctionParameters.Length != 1)
            {
                throw new ArgumentException("Expecting 1 parameter for parametric quad in time function");
            }

			var lambda = res.TimeFunctionParameters[0];
			// f(t) = t + λt(t − 1), so f(0) = 0 and f(1) = 1 for any λ; λ = 0 is linear and λ = 1
			// gives t², e.g. t = 0.5 gives 0.25.
			return (t) => lambda * t * t - lambda * t + t;
		}

		private static Func<float, float> BuildParametricQuadOutTf(InterpolateActionResource res)
		{
			if (res.TimeFunctionParameters.Length != 1)
			{
				throw new ArgumentException("Expecting 1 parameter for parametric quad out time function");
			}

			var lambda = res.TimeFunctionParameters[0];
			// f(t) = t + λt(1 − t), the mirror of the in variant; λ = 1 gives 2t − t², e.g. t =
			// 0.5 gives 0.75.
			return (t) => - lambda * t * t + lambda * t + t;
		}

		private static Func<float, float> BuildCubicBezierTf(InterpolateActionResource res)
		{
			// Exactly four parameters: the first two shape the inverse curve and the last two the
			// forward curve.
			if (res.TimeFunctionParameters.Length != 4)
			{
				throw new ArgumentException("Expecting 4 parameters for cubic bezier time function");
			}

			var inverse = TimeFunctionHelper.GetInverseCubicBezierOnUnitInterval(res.TimeFunctionParameters[0],
									  res.TimeFunctionParameters[1]);
			var bezier = TimeFunctionHelper.GetCubicBezierOnUnitInterval(res.TimeFunctionParameters[2],
									 res.TimeFunctionParameters[3]);

			// Each t is passed through the inverse curve first and then through the bezier curve.
			return (t) => { return bezier(inverse(t)); };
		}
		#endregion
	}
}
