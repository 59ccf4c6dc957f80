/*
 * Level reward in gems: after the base state switch, it writes the amount into the level-reward
 * text node using ToCommaSeparatedString formatting.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Utils;

namespace BelviRen.Common.Toasts
{
    internal class LevelRewardGems : Toast
    {
        private readonly int _gems;

        public LevelRewardGems(int gems) : base(Type.LevelRewardDiamonds)
        {
            _gems = gems;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var gemsNode = node.FindById<TextRendererNode>("dimond_level_reward");
            gemsNode.EditedLine.Text = _gems.ToCommaSeparatedString();
        }
    }
}
