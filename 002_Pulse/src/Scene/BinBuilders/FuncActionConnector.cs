/*
 * Finishes wiring a parameterless method action by casting the interval action's inner action to
 * MethodAction and giving it the indexed method holder plus the component it runs on.
 */
using System;
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Content;
using Pulse.Resource.SceneBin;

namespace Pulse.Scene.BinBuilders
{
	public class FuncActionConnector : IConnector
	{
		public void Connect(AbstractIntervalAction action, IReflectComponent component, NodeReflectInfo reflectInfo, uint memberIndex)
		{
			var intervalAction = (IntervalAction)action;
			var methodAction = (MethodAction)intervalAction.Action;
			methodAction.Holder = reflectInfo.MethodHolder[memberIndex];
			methodAction.Instance = component;
		}
	}
}
