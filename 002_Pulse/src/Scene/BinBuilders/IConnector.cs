/*
 * Connect receives an action, a component, that node's reflect info and a uint member index, the
 * same type as ActionConnectionResource.MemberIndex.
 */
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Resource.SceneBin;

namespace Pulse.Scene.BinBuilders
{
	public interface IConnector
	{
		void Connect(AbstractIntervalAction action, IReflectComponent component, NodeReflectInfo reflectInfo, uint memberIndex);
	}
}
