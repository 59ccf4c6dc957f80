/*
 * Fills the daily-prize progress toast. After the base toast state is entered, the key container
 * receives the total key count as an event, and each of the first _allKeyCount key slots is set to
 * enabled or disabled.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common.Toasts;
using BelviRen.Utils;

namespace BelviRen.Common
{
    class DailyProgressToast : Toast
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

            var keys = node.FindById<Node>("keystates");

            keys.StateMachine.SendEvent(new ParamEvent<string>(_allKeyCount.ToString()));

            var states = ViewUtils.FindByPattern<Node>(keys, "key{0}", 5);

            // Example: with 4 keys and 2 collected, slots 0 and 1 get "enabled" and slots 2 and 3
            // get "disabled". The loop indexes states directly, so at least _allKeyCount slots
            // must have been found.
            for (int i = 0; i < _allKeyCount; i++)
            {
                states[i].StateMachine.SendEvent(
                    new ParamEvent<string>(i < _collectedKeyCount ? "enabled" : "disabled"));
            }
        }
    }
}
