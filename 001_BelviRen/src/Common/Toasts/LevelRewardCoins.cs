/*
 * Level reward in coins: after the base state switch, it writes the amount into the coins text
 * node using ToCommaSeparatedString rather than plain ToString.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Utils;

namespace BelviRen.Common.Toasts
{
    internal class LevelRewardCoins : Toast
    {
        private readonly int _coins;

        public LevelRewardCoins(int coins) : base(Type.LevelRewardCoins)
        {
            _coins = coins;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var sprite = node.FindById<TextRendererNode>("coins");
            sprite.EditedLine.Text = _coins.ToCommaSeparatedString();
        }
    }
}
