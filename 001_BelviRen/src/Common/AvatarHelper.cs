/*
 * Shows a player or bot picture inside a placeholder node. The picture is either an animated
 * avatar switched by state-machine events or a loaded texture. The helper attaches itself under
 * the placeholder, copies its bounds, and draws the texture icon above the avatar. SetState and
 * SetTexture each show one of the two and hide the other.
 */
using Pulse;
using Pulse.Assets;
using Pulse.Components.StateMachine;
using Pulse.Events;
using Pulse.Events.Argument;
using Pulse.Graphics;
using Pulse.Renderers;
using Pulse.Scene;
using BelviRen.Utils;
using BelviRen.Game;
using BelviRen.Play;
using BelviRen.Play.Trucks;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Boosters;

namespace BelviRen.Common
{
    public class AvatarHelper : Node
    {
        public enum State
        {
            /// <summary>
            /// SetState sends these description strings to the avatar's state machine as event
            /// parameters.
            /// </summary>
            [Description("friend1")]
            Friend1,
            [Description("friend2")]
            Friend2,
            [Description("friend3")]
            Friend3,
            [Description("male_me")]
            MaleMe,
            [Description("male_passed")]
            MalePassed,
            [Description("male_notPassed")]
            MaleNotPassed
        }

        private readonly Node _placeholder;
        private readonly Node _avatar;
        private readonly TextureNode _icon;

        public AvatarHelper(Node placeholder, Node avatar)
            : base(placeholder.Game, placeholder.ContentManager)
        {
            this.BoundingRect = placeholder.BoundingRect;
            // Scales the avatar to fill the placeholder: a 100x50 placeholder and a 200x100 avatar
            // give a scale of 0.5, 0.5.
            avatar.TransformModel.Scale = new Vector2D(
                (float)placeholder.BoundingRect.Width / (float)avatar.BoundingRect.Width,
                (float)placeholder.BoundingRect.Height / (float)avatar.BoundingRect.Height);

            placeholder.AddChild(this);
            this.AddChild(avatar);
            _avatar = avatar;

            _icon = new TextureNode(this.Game, this.ContentManager);
            _icon.TextureRenderer.StretchMode = Pulse.Renderers.StretchMode.Scale;
            _icon.DrawOrder = 10;
            _avatar.DrawOrder = 0;

            _icon.TextureRenderer.Size = placeholder.BoundingRect.Size;

            this.AddChild(_icon);
        }

        public void SetBotAvatar(int botId)
        {
            // Bot ids start at 1, so id 1 maps to Friend1, 2 to Friend2 and 3 to Friend3.
            SetState((State)(botId - 1));
        }

        public void SetState(State state)
        {
            // Sends "empty" before the chosen state's event, so every call passes through that
            // event first.
            _avatar.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            _avatar.StateMachine.SendEvent(new ParamEvent<string>(state.GetDescription()));

            _icon.Hidden = true;
            _avatar.Hidden = false;
        }

        public void SetTexture(Texture2D texture)
        {
            // A null texture is ignored, and whichever view is currently visible stays.
            if (texture != null)
            {
                _icon.TextureRenderer.Texture = texture;

                _icon.Hidden = false;
                _avatar.Hidden = true;
            }
        }
    }
}
