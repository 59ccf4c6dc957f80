/*
 * Generic version of the method action connector: it casts the inner action to MethodParamAction
 * of T and narrows the indexed method holder to IMethodHolder of T, so both casts must agree on T.
 */
using System;
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Content;
using Pulse.Resource.SceneBin;

namespace Pulse.Scene.BinBuilders
{
	public class FuncParamActionConnector<T> : IConnector
	{
		public void Connect(AbstractIntervalAction action, IReflectComponent component, NodeReflectInfo reflectInfo, uint memberIndex)
		{
			var intervalAction = (IntervalAction)action;
			var methodAction = (MethodParamAction<T>)intervalAction.Action;
			methodAction.Holder = (IMethodHolder<T>)reflectInfo.MethodHolder[memberIndex];
			methodAction.Instance = component;
		}
	}
}
