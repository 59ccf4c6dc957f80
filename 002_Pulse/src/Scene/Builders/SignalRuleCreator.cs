/*
 * Creates signal rules: without a type argument only the source and name are used, while
 * Function<T> also converts the first parameter to T and stores it in a SignalRule<T>.
 */
using System;
using Pulse.Rules;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
	public class SignalRuleCreator: IGenericFunctions<SignalRuleContext, AbstractRule>
	{
		public AbstractRule Function(SignalRuleContext context)
		{
			return new SignalRule(context.SignalSource, context.SignalName);
			
		}
	
		public AbstractRule Function<T>(SignalRuleContext context) where T: IEquatable<T>
		{
			
			T param=ResourceConverter.Convert<T>(context.Params[0]);
			
			return new SignalRule<T>(context.SignalSource, context.SignalName, param);
		}
		
		
	}
}
