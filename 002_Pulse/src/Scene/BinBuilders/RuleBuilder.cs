/*
 * Builds rule objects from serialized rule resources in an order given by an index list.
 * BuildRules dispatches each resource by its rule type code to a signal or parameter builder, and
 * those builders pick a generic constructor by parameter type code from two further tables, boxing
 * through object and casting back to the chosen type.
 */
using System;
using System.Xml.Serialization;
using Pulse.Resource.SceneBin;
using Pulse.Rules;

namespace Pulse.Scene.BinBuilders
{
	public class RuleArray
	{
		public AbstractRule[] Rules;
		public int CurrentIndex;
	}

	public sealed class RuleBuilder
	{

		/// <summary>
		/// Only the Bool, String and Int parameter type slots are filled; any other code reaches a
		/// null slot.
		/// </summary>
		private static readonly Func<object, AbstractRule>[] ParameterRuleBuildFunc
			= CreateParameterRuleBuildFunctions();

		private static readonly Func<object, AbstractRule>[] SignalRuleBuildFunc
			= CreateSignalRuleBuildFunctions();

		/// <summary>
		/// Rule type 0 builds a signal rule and 1 builds a parameter rule; any other code is
		/// outside the two-slot table.
		/// </summary>
		private static readonly Func<RuleResource, RuleArray, AbstractRule>[] RuleBuildFunctions
			= CreateRuleBuildFunctions();

		#region Reflection

		/// <summary>
		/// Create array of build functions.
		/// </summary>
		/// <returns>Array of build functions.</returns>
		private static Func<object, AbstractRule>[] CreateParameterRuleBuildFunctions()
		{
			var functions = new Func<object, AbstractRule>[13];

			functions[(int)ParametersTypes.Bool] = BuildParamerRuleT<bool>;
			functions[(int)ParametersTypes.String] = BuildParamerRuleT<string>;
			functions[(int)ParametersTypes.Int] = BuildParamerRuleT<int>;

			return functions;
		}

		/// <summary>
		/// Create array of build functions.
		/// </summary>
		/// <returns>Array of build functions.</returns>
		private static Func<object, AbstractRule>[] CreateSignalRuleBuildFunctions()
		{
			var functions = new Func<object, AbstractRule>[13];

			functions[(int)ParametersTypes.Bool] = BuildSignalRuleT<bool>;
			functions[(int)ParametersTypes.String] = BuildSignalRuleT<string>;
			functions[(int)ParametersTypes.Int] = BuildSignalRuleT<int>;

			return functions;
		}

		private static Func<RuleResource, RuleArray, AbstractRule>[] CreateRuleBuildFunctions()
		{
			var functions = new Func<RuleResource, RuleArray, AbstractRule>[2];

			functions[1] = BuildParameterRule;
			functions[0] = BuildSignalRule;

			return functions;
		}

		/// <summary>
		/// The boxed parameter must really be a T, otherwise the cast throws InvalidCastException.
		/// </summary>
		private static AbstractRule BuildParamerRuleT<T>(object param) where T : IEquatable<T>
		{
			return new ParameterRule<T>((T)param);
		}

		private static AbstractRule BuildSignalRuleT<T>(object param) where T : IEquatable<T>
		{
			return new SignalRule<T>((T)param);
		}

		private static AbstractRule BuildParameterRule(RuleResource resource, RuleArray array)
		{
			var parameterRule = (ParameterRuleResource)resource;
			// Exactly one parameter type is accepted; zero or several fall through to the
			// exception below.
			if (parameterRule.ParameterTypes.Length == 1)
				return ParameterRuleBuildFunc[parameterRule.ParameterTypes[0]](parameterRule.Parameters[0]);

			throw new ArgumentException("Parameter rule without parameters");
		}

		private static AbstractRule BuildSignalRule(RuleResource resource, RuleArray array)
		{
			// Signal resources are read through the same ParameterRuleResource shape as parameter
			// rules.
			var parameterRule = (ParameterRuleResource)resource;
			// Zero parameter types yields the parameterless SignalRule; otherwise only the first
			// type and first parameter are used.
			if (parameterRule.ParameterTypes.Length == 0)
				return new SignalRule();

			return SignalRuleBuildFunc[parameterRule.ParameterTypes[0]](parameterRule.Parameters[0]);
		}
		#endregion
		/// <summary>
		/// Returns rules in build order, unlike nodes there is no root, and empty or null resources
		/// give a result with Rules unset.
		/// </summary>
		public RuleBuilderResult BuildRules(int[] ruleIndices, RuleResource[] ruleResources)
		{
			var result = new RuleBuilderResult();
			if (ruleResources == null || ruleResources.Length <= 0) return result;

			var array = new RuleArray
			{
				Rules = new AbstractRule[ruleIndices.Length]
			};

			for (int i = 0; i < ruleIndices.Length; i++)
			{
				// Each entry of ruleIndices is a position in ruleResources, so build order can
				// differ from storage order.
				var ruleResource = ruleResources[ruleIndices[i]];
				array.CurrentIndex = i;
				array.Rules[i] = RuleBuildFunctions[ruleResource.RuleType](ruleResource,
				                                                           array);
			}
			result.Rules = array.Rules;

			return result;
		}
	}
}
