/*
 * Mission-complete toast: after the base state switch, it writes the given description string
 * unchanged into its text node.
 */
using Pulse;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class MissionCompleteToast : Toast
    {
        private readonly string _description;

        public MissionCompleteToast(string description) : base(Type.MissionCompleted)
        {
            _description = description;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var sprite = node.FindById<TextRendererNode>("coins_complete");
            sprite.EditedLine.Text = _description;
        }
    }
}
