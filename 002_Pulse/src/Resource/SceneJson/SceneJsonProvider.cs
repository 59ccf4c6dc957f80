/*
 * Reads the JSON form of a scene. JsonSceneProvider.GetSceneResource takes six top-level arrays
 * (nodes, actions, states, transitions, rules and signalEvents) and deserializes each one. Nodes
 * and signal events use a single fixed class. Actions, states, transitions and rules pick a
 * concrete class from each entry's "type" string through a lookup table. The other classes are
 * JSON binding targets, several of whose constructors set defaults for blending, projection,
 * sampling and method calls. All six results go to one SceneResource constructor.
 */
using System;
using System.Collections.Generic;
using Pulse.Json;
using Pulse.Graphics.States;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Base for the polymorphic actions. Type holds the same string that chose the subclass in the
	/// lookup table.
	/// </summary>
	public class BaseActionResource
	{
		[JsonMember("type")] public string Type;
	}
	
	public class ReferenceActionResource : BaseActionResource
	{
		[JsonMember("action")] public int Action;
		[JsonMember("target")] public int Target;
	}

	public class BlendDescriptionResource
	{
		[JsonMember("enabled")] public bool Enable;
		[JsonMember("separateAlpha")] public bool SeparateAlpha;
		[JsonMember("function")] public BlendFunction BlendFunction;
		[JsonMember("functionAlpha")] public BlendFunction BlendAlphaFunction;
		[JsonMember("sourceFactor")] public BlendFactor SourceBlendFactor;
		[JsonMember("sourceAlphaFactor")] public BlendFactor SourceAlphaBlendFactor;
		[JsonMember("destinationFactor")] public BlendFactor DestinationBlendFactor;
		[JsonMember("destinationAlphaFactor")] public BlendFactor DestinationAlphaBlendFactor;
		[JsonMember("colorWriteMask")] public ColorWriteMask ColorWriteMask;

		/// <summary>
		/// With the defaults, blending is enabled and uses Add with source factor One and
		/// destination factor Zero, so the result equals source times 1 plus destination times 0.
		/// In other words, the source color is written unchanged to all channels.
		/// </summary>
		public BlendDescriptionResource()
		{
		    Enable = true;
			SeparateAlpha = false;
			BlendFunction = BlendFunction.Add;
		    BlendAlphaFunction = BlendFunction.Add;
		    SourceBlendFactor = BlendFactor.One;
		    SourceAlphaBlendFactor = BlendFactor.One;
		    DestinationBlendFactor = BlendFactor.Zero;
		    DestinationAlphaBlendFactor = BlendFactor.Zero;
		    ColorWriteMask = ColorWriteMask.All;
		}
	}

	public class DiscreteActionResource : BaseActionResource
	{
		[JsonMember("value")] public object Value;
		[JsonMember("duration")] public int Duration;
        [JsonMember("operation")] public Operation Operation;
        [JsonMember("property")] public string PropertyName;
	}
	
	public class EmptyActionResource : BaseActionResource
	{
		[JsonMember("duration")] public int Duration;
	}

	public class InterpolateActionResource : BaseActionResource
	{
		[JsonMember("start")] public object StartValue;
		[JsonMember("end")] public object EndValue;
		[JsonMember("duration")] public int Duration;
        [JsonMember("property")] public string PropertyName;
        [JsonMember("operation")] public Operation Operation;
		[JsonMember("interpolation")] public InterpolationMethod InterpolationMethod;
		[JsonMember("prevCP")] public object PreviousControlPoint;
		[JsonMember("nextCP")] public object NextControlPoint;
		[JsonMember("timeFunction")] public TimeFunctionType TimeFunction;
		[JsonMember("timeParameters")] public float[] TimeFunctionParameters;
	}

	public class JsonSceneProvider
	{
		/// <summary>
		/// Maps an action's "type" string to the class to instantiate. The lookup uses the default
		/// case-sensitive string comparison, so "Discrete" would not match.
		/// </summary>
		private readonly Dictionary<String, Type> _actionFuncs = new Dictionary<string, Type>
		{
			{"discrete", typeof(DiscreteActionResource)},
			{"interpolate", typeof(InterpolateActionResource)},
			{"repeat", typeof(RepeatActionResource)},
			{"empty", typeof(EmptyActionResource)},
			{"timed", typeof(TimedActionResource)},
			{"parallel", typeof(ParallelActionResource)},
			{"sequence", typeof(SequenceActionResource)},
			{"method", typeof(MethodActionResource)},
			{"reference", typeof(ReferenceActionResource)}
		};

		private readonly Dictionary<String, Type> _stateFuncs = new Dictionary<string, Type>
		{
			{"state", typeof(StateResource)},
			{"final", typeof(FinalStateResource)}
		};

		private readonly Dictionary<String, Type> _transitionsFunc = new Dictionary<string, Type>
		{
			{"rule", typeof(RuleTransitionResource)}
		};

		private readonly Dictionary<String, Type> _rulesFunc = new Dictionary<string, Type>
		{
			{"signal", typeof(SignalRuleResource)},
			{"param", typeof(ParameterRuleResource)}
		};

		/// <summary>
		/// This is the fixed-type variant. Each entry is cast to a dictionary with as and
		/// deserialized as T. A null input array returns null, not an empty array.
		/// </summary>
		protected T[] Deserialize<T>(object[] descriptions) 
		{
			T[] result = null;
			if (null != descriptions)
			{
				result = new T[descriptions.Length];
				for (int i = 0; i < descriptions.Length; i++)
				{
					var dict = descriptions[i] as Dictionary<string, object>;
					result[i] = JsonDeserializer.Deserialize<T>(dict);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// This is the polymorphic variant. The result always has the same length as the input, so
		/// entry i stays at index i. A slot stays null when the entry is not a dictionary, has no
		/// string "type", names a type absent from the table, or deserializes to something that is
		/// not a T.
		/// </summary>
		protected T[] Deserialize<T>(object[] descriptions, Dictionary<String, Type> functions) where T : class
		{
			T[] result = null;
			if (null != descriptions)
			{
				result = new T[descriptions.Length];
				for (int i = 0; i < descriptions.Length; i++)
				{
					var dict = descriptions[i] as Dictionary<string, object>;
					if (null != dict)
					{
						object value;
					    // When the key is missing, TryGetValue sets value to null, so the as-cast
					    // gives null and the entry is skipped. A non-string "type" is skipped the
					    // same way.
					    dict.TryGetValue("type", out value);
                        var type = value as string;

						if (null != type)
						{
							Type funcType;

							// An unknown type string leaves funcType null instead of throwing.
							functions.TryGetValue(type, out funcType);
							if(funcType != null) 
							{
							    result[i] = JsonDeserializer.Deserialize(funcType, dict) as T;
							}
						}
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Returns null for a null dictionary. A missing top-level key gives null for that group
		/// only; for example, JSON without "rules" produces a null rules array.
		/// </summary>
		public SceneResource GetSceneResource(Dictionary<string, object> jsonDictionary)
		{
			if(jsonDictionary != null)
			{
				object value;
				// The value variable is reused for every key. TryGetValue overwrites it with null
				// when a key is missing, so an earlier group's array never carries over to the
				// next one.
				jsonDictionary.TryGetValue("nodes", out value);
                var array = value as object[];
                var nodes = Deserialize<NodeResource>(array);
             
                jsonDictionary.TryGetValue("actions", out value);
                array = value as object[];
                var actions = Deserialize<BaseActionResource>(array, _actionFuncs);

                jsonDictionary.TryGetValue("states", out value);
                array = value as object[];
                var states = Deserialize<BaseStateResource>(array, _stateFuncs);

                jsonDictionary.TryGetValue("transitions", out value);
                array = value as object[];
                var transitions = Deserialize<BaseTransitionResource>(array, _transitionsFunc);

                jsonDictionary.TryGetValue("rules", out value);
                array = value as object[];
                var rules = Deserialize<BaseRuleResource>(array, _rulesFunc);

                jsonDictionary.TryGetValue("signalEvents", out value);
                array = value as object[];
                var signalResources = Deserialize<SignalEventResource>(array);

                return new SceneResource(
                    nodes,
                    actions,
                    states,
                    transitions,
                    rules,
                    signalResources);
			}
			return null;
		}
	}

	public class MethodActionResource : BaseActionResource
	{
	    [JsonMember("params")] public object[] Parameters;
		[JsonMember("method")] public string MethodName;
		[JsonMember("doOnEnd")] public bool DoOnEnd;

		/// <summary>
		/// DoOnEnd starts as true, unlike the bool default of false.
		/// </summary>
		public MethodActionResource()
		{
            DoOnEnd = true;
		}
	}
	
	public class NodeResource
	{
		[JsonMember("type")] public string Type;
		[JsonMember("actions")] public int[] Actions;
        [JsonMember("namedActions")] public Dictionary<string, int> NamedActions;
		[JsonMember("effect")] public string[] Effect;
		[JsonMember("blend")] public BlendDescriptionResource Blend;
		[JsonMember("projection")] public ProjectionDescriptionResource Projection;
		[JsonMember("transformParent")] public int TransformParent;
		[JsonMember("children")] public int[] Children;
		[JsonMember("stateMachine")] public int StateMachine;
		[JsonMember("outputs")] public int[] Outputs;
        [JsonMember("boneIndices")] public int[] BoneIndices;
        [JsonMember("properties")] public Dictionary<string, object> Properties;

	    /// <summary>
	    /// StateMachine and TransformParent start at -1 rather than 0.
	    /// </summary>
	    public NodeResource()
	    {
	        StateMachine = -1;
            TransformParent = -1;
	    }
	}

	public class ParallelActionResource : BaseActionResource
	{
		[JsonMember("actions")] public int[] Actions;
	}

	public class ProjectionDescriptionResource
	{
		[JsonMember("mode")] public ProjectionMode Mode;
		[JsonMember("parallel")] public Rectangle ParallelProjection;

	    /// <summary>
	    /// By default the mode is Parallel and the parallel rectangle is Rectangle.Empty.
	    /// </summary>
	    public ProjectionDescriptionResource()
	    {
            Mode = ProjectionMode.Parallel;
            ParallelProjection = Rectangle.Empty;
	    }
	}


	public class RepeatActionResource : BaseActionResource
	{
		[JsonMember("iterations")] public int Iterations;
		[JsonMember("action")] public int Action;
	}

	public class BaseRuleResource
	{
		[JsonMember("type")] public string Type;
	}

	public class SignalRuleResource : BaseRuleResource
	{
		[JsonMember("signal")] public int Signal;
		[JsonMember("params")] public object[] Parameters;

	    /// <summary>
	    /// Parameters start as an empty array rather than null.
	    /// </summary>
	    public SignalRuleResource()
	    {
            Parameters = new object[0];
	    }
	}

	public class ParameterRuleResource : BaseRuleResource
	{
		[JsonMember("params")] public object[] Parameters;
	}

    public class SamplerDescriptionResource
    {
        [JsonMember("minFilter")] public TextureFilter MinFilter;
        [JsonMember("magFilter")] public TextureFilter MagFilter;
        [JsonMember("modeU")] public TextureAddressMode AddressModeU;
        [JsonMember("modeV")] public TextureAddressMode AddressModeV;

	    /// <summary>
	    /// By default, filtering is Linear for minification and magnification, and addressing is
	    /// Clamp on both U and V.
	    /// </summary>
	    public SamplerDescriptionResource()
	    {
	        MinFilter = TextureFilter.Linear;
            MagFilter = TextureFilter.Linear;
            AddressModeU = TextureAddressMode.Clamp;
            AddressModeV = TextureAddressMode.Clamp;
	    }
	}
}
