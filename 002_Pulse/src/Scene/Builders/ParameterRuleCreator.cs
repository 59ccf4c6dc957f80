/*
 * Creates parameter rules by converting the first parameter to T and wrapping it in
 * ParameterRule<T>. The form without a type argument throws NotSupportedException, so a type
 * argument is required.
 */
using System;
using Pulse.Rules;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
	public class ParameterRuleCreator: IGenericFunctions<ParameterRuleContext, AbstractRule>
	{
		public AbstractRule Function(ParameterRuleContext context)
		{
			throw new NotSupportedException();
		}
	
		public AbstractRule Function<T>(ParameterRuleContext context) where T: IEquatable<T>
		{
			
			T param=ResourceConverter.Convert<T>(context.Params[0]);
			
			return new ParameterRule<T>(param);
		}
		
		
	}
}
