/*
 * Shows daily key progress. After the base state switch, it tells the key-state node how many keys
 * exist and marks each key node enabled or disabled by the collected count.
 */
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common.Toasts;
using BelviRen.Utils;

namespace BelviRen.Common
{
    internal class DailyProgressToast : Toast
    {
        private readonly int _allKeyCount;
        private readonly int _collectedKeyCount;

        public DailyProgressToast(int allKeyCount, int collectedKeyCount) : base(Type.DailyProgress)
        {
            _allKeyCount = allKeyCount;
            _collectedKeyCount = collectedKeyCount;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var htmlNode = node.FindById<Node>("keystates");
            htmlNode.StateMachine.SendEvent(new ParamEvent<string>(_allKeyCount.ToString()));
            var keys = htmlNode.FindByPattern<Node>("key{0}", 5);

            // Only the first _allKeyCount key nodes get an event, so that count must not exceed
            // the nodes found. For example, 5 keys with 3 collected gives three enabled and two
            // disabled.
            for (int i = 0; i < _allKeyCount; i++)
            {
                keys[i].StateMachine.SendEvent(new ParamEvent<string>(i < _collectedKeyCount ? "enabled" : "disabled"));
            }
        }
    }
}
