/*
 * Builds rule objects from rule resources. A type tag picks a signal or a parameter rule, and the
 * runtime types of the resource's parameters are collected. Type2Generic.Process then receives
 * those types, a context and a shared creator to produce the rule.
 */
using System;
using Pulse.Rules;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
	public class RuleBuilder
	{
		private static readonly ParameterRuleCreator ParameterRuleCreator = new ParameterRuleCreator();
		private static readonly SignalRuleCreator SignalRuleCreator = new SignalRuleCreator();
		
		/// <summary>
		/// Must be set before signal rules are built, because a signal rule's Signal value indexes
		/// this array.
		/// </summary>
		public SignalEventInfo[] SignalEventInfos;
		public BaseRuleResource[] RuleResources;

		public RuleBuilder()
		{ 
		}
		
		public AbstractRule BuildRule(BaseRuleResource ruleResource)
		{
			// Tags are compared exactly, case included; any other tag, such as "Signal", yields
			// null.
			if(ruleResource.Type.Equals("signal"))
				return CreateSignalRule(ruleResource);
				
			if(ruleResource.Type.Equals("param"))
				return CreateParameterRule(ruleResource);
			
			return null;
		}
		
		private AbstractRule CreateSignalRule(BaseRuleResource resource)
		{ 
			var res=(SignalRuleResource)resource;
			var evi=SignalEventInfos[res.Signal];
			
			// One entry per parameter, in order; an empty parameter list gives an empty type
			// array.
			var types=new Type[res.Parameters.Length];
			for(int i=0;i<res.Parameters.Length; i++)
			{
				types[i]=res.Parameters[i].GetType();
			}
			return Type2Generic.Process<SignalRuleContext, AbstractRule>(
				types,
				new SignalRuleContext
				{
					SignalName=evi.SignalName,
					SignalSource=evi.Source,
					Params=res.Parameters
				},
				SignalRuleCreator);
			
		}
		
		private AbstractRule CreateParameterRule(BaseRuleResource resource)
		{ 
			var res=(ParameterRuleResource)resource;

			var types=new Type[res.Parameters.Length];
			for(int i=0;i<res.Parameters.Length; i++)
			{
				types[i]=res.Parameters[i].GetType();
			}
			return Type2Generic.Process<ParameterRuleContext, AbstractRule>(
				types,
				new ParameterRuleContext
				{
					Params=res.Parameters
				},
				ParameterRuleCreator);
			
		}
	}
}
