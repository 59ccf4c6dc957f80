/*
 * Holds a scene in flat, index-based form. SceneResource groups arrays of node, output, action,
 * state, rule, binding, transition, translator, blend and effect resources, and most groups are
 * paired with an int array named for the same kind. Actions and rules carry an integer type code,
 * taken from constants on their base classes, and each subclass adds the fields for one kind.
 * Container, repeat and timed actions point at other actions through int or uint fields rather
 * than object references, and method and parameter-rule resources store loosely typed values next
 * to int type codes.
 */
using System;
using Pulse.Graphics;
using Pulse.Graphics.States;

namespace Pulse.Resource.SceneBin
{
	public class SceneResource
	{
		/// <summary>
		/// NodeTypes is the only group here with no companion indices array.
		/// </summary>
		public NodeTypeResource[] NodeTypes;
		
		public int[] NodesIndices;
		public NodeResource[] Nodes;
		
		public int[] OutputsIndices;
		public TextureOutputResource[] Outputs;

		public int[] ActionIndices;
		public ActionResource[] Actions;

		public int[] ConnectionIndices;
		public ActionConnectionResource[] Connections;
		
		public int[] StatesIndices;
		public StateResource[] States;

		public int[] RulesIndices;
        public RuleResource[] Rules;

        public int[] StateBindingsIndices;
        public StateBindingResource[] StateBindings;

        public int[] OnEnterConnectionIndices;
        public OnEnterConnectionResource[] OnEnterConnections;

        public int[] OnTransitionConnectionIndices;
        public OnTransitionConnectionResource[] OnTransitionConnections;

        public int[] ActionBindingIndices;
        public ActionBindingResource[] ActionBindings;

        public int[] TransitionIndices;
        public TransitionResource[] Transitions;

        public int[] NodeSignalTranslatorIndices;
        public SignalEventTranslatorResource[] NodeSignalTranslators;

        public int[] StateSignalTranslatorIndices;
        public SignalEventTranslatorResource[] StateSignalTranslators;

        public int[] BlendIndices;
        public BlendDescription[] BlendDescriptions;

        public int[] BlendBindingIndices;
        public GpuStateBindingResource[] GpuStateBindingResources;

        public int[] EffectBindingIndices;
        public EffectBindingResource[] EffectBindingResources;
	}

	public class ActionResource
	{
		/// <summary>
		/// ActionType codes run from 0 to 8. ActionTypesCount is 9, which equals the number of
		/// codes.
		/// </summary>
		public const int DiscreteAction = 0;
	    public const int LinearInterpolateAction = 1;
	    public const int InterpolateAction = 2;
	    public const int SequenceAction = 3;
		public const int ParallelAction = 4;
		public const int EmptyAction = 5;
		public const int TimedAction = 6;
		public const int RepeatAction = 7;
		public const int MethodAction = 8;
		public const int ActionTypesCount = 9;

		/// <summary>
		/// This holds one of the codes above.
		/// </summary>
		public int ActionType;
	}

	public class DiscreteActionResource : ActionResource
	{
		public int ValueType;
		public object Value;
		
		public int Duration;
	}

	public class LinearInterpolateActionResource : ActionResource
	{
		public int ValueType;
		public object StartValue;
		public object EndValue;

		public int Duration;
	}

	/// <summary>
	/// Inherits ValueType, the start and end values and Duration from the linear form, and adds an
	/// interpolation code, control points and a time function.
	/// </summary>
	public class InterpolateActionResource : LinearInterpolateActionResource
	{
		/// <summary>
		/// There are six codes, 0 to 5. MaxTimeFunctions equals their count.
		/// </summary>
		public const int Linear = 0;
		public const int CubicBezier = 1;
		public const int QuadIn = 2;
		public const int QuadOut = 3;
		public const int ParametricQuadIn = 4;
		public const int ParametricQuadOut = 5;

        public const int MaxTimeFunctions = 6;


		public int InterpolateType;
		public object[] ControlPoints;

		public int TimeFunctionType;
		public float[] TimeFunctionParameters;
	}

	public class ActionContainerResource : ActionResource
	{
		public int[] Children;
	}

	public class RepeatActionResource : ActionResource
	{
		public int Iterations;
		/// <summary>
		/// ChildIndex is a uint here, whereas container children are stored as int.
		/// </summary>
		public uint ChildIndex;
	}

	public class TimedActionResource : ActionResource
	{
		public int Duration;
		public uint ChildIndex;
	}
    
    public class EmptyActionResource : ActionResource
    {
        public int Duration;
    }

    public class MethodActionResource : ActionResource
    {
        public bool DoOnInterrupt;

        /// <summary>
        /// Each parameter is stored as an object, with its type code kept in the parallel int
        /// array.
        /// </summary>
        public int[] ParameterTypes;
        public object[] Parameters;
    }

    public class RuleResource
    {
        /// <summary>
        /// RuleType codes are 0 and 1. RuleTypesCount is 2, the number of codes.
        /// </summary>
        public const int SignalRule = 0;
        public const int ParameterRule = 1;

        public const int RuleTypesCount = 2;

        public int RuleType;
    }

    public class ParameterRuleResource : RuleResource
    {
        /// <summary>
        /// As with method actions, values are stored as objects, and type codes and comparer codes
        /// sit in separate int arrays.
        /// </summary>
        public int[] ParameterTypes;
        public object[] Parameters;
        public int[] Comparers;
    }
}
