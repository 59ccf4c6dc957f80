/*
 * Shows either a state-machine avatar or a texture icon inside a placeholder node, fitted to the
 * placeholder's bounds. The helper adds itself as a child of the placeholder and holds both
 * displays as its own children. SetState and the bot methods show the avatar and hide the icon,
 * while SetTexture does the reverse.
 */
using Autofac;

namespace BelviRen.Common
{
	using Pulse;
	using Pulse.Events;
	using Pulse.Graphics;
	using Pulse.Renderers;
	using Pulse.Scene;
	using Network.Utils;

	public class AvatarHelper : Node
	{
		/// <summary>
		/// Each value's Description is the event name sent to the avatar state machine; the first
		/// 13 values are the friend avatars chosen by index.
		/// </summary>
		public enum State
		{
			[Description("friend1")]Friend1,
			[Description("friend2")]Friend2,
			[Description("friend3")]Friend3,
			[Description("friend4")]Friend4,
			[Description("friend5")]Friend5,
			[Description("friend6")]Friend6,
			[Description("friend7")]Friend7,
			[Description("friend8")]Friend8,
			[Description("friend9")]Friend9,
			[Description("friend10")]Friend10,
			[Description("friend11")]Friend11,
			[Description("friend12")]Friend12,
			[Description("friend13")]Friend13,
			[Description("male_me")]MaleMe,
			[Description("male_passed")]MalePassed,
			[Description("male_notPassed")]MaleNotPassed,
			[Description("male_friend")]MaleFriend,
			[Description("male_rival")]MaleRival,
			[Description("male_fbFriendFinished")]MaleFbFriendFinished,
			[Description("male_fbFriendNotFinished")]MaleFbFriendNotFinished
		}

		/// <summary>
		/// Matches the number of Friend values at the start of State, which the user-id mapping
		/// relies on.
		/// </summary>
		private const int FriendsAvatarsCount = 13;

		private readonly Node _avatar;
		private readonly TextureNode _icon;

		public AvatarHelper(Node placeholder, Node avatar)
			: base(placeholder.Game, placeholder.ContentManager)
		{
			BoundingRect = placeholder.BoundingRect;
			// Scales the avatar to fill the placeholder: a 200 by 200 avatar in a 100 by 50
			// placeholder gets scale 0.5 by 0.25.
			avatar.TransformModel.Scale = new Vector2D(
				((float)placeholder.BoundingRect.Width)/avatar.BoundingRect.Width,
				((float)placeholder.BoundingRect.Height)/avatar.BoundingRect.Height);

			placeholder.AddChild(this);
			AddChild(avatar);

			_avatar = avatar;
			_icon = new TextureNode(Game, ContentManager);
			_icon.TextureRenderer.StretchMode = StretchMode.Fit;
			// The icon draws above the avatar.
			_icon.DrawOrder = 10;
			_avatar.DrawOrder = 0;
			_icon.TextureRenderer.Size = placeholder.BoundingRect.Size;
			AddChild(_icon);
		}

		public void SetBotAvatar(int botId)
		{
			// Bot ids start at 1, so id 1 maps to Friend1.
			SetState((State)(botId-1));
		}

		public void SetBotAvatarByUserId(string userId)
		{
			if (userId != null)
			{
				decimal id;

				// If parsing fails, id stays 0 and gives Friend1; for example, "27" gives 27 mod
				// 13 = 1, which is Friend2.
				decimal.TryParse(userId, out id);

				int avatarId = (int)(id % FriendsAvatarsCount);
		
				SetState((State)avatarId);
			}
		}

		public void SetState(State state)
		{
			// The empty event is sent before the event for the chosen state.
			_avatar.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			_avatar.StateMachine.SendEvent(new ParamEvent<string>(state.GetDescription()));
			_icon.Hidden = true;
			_avatar.Hidden = false;
		}

		public void SetTexture(Texture2D texture)
		{
			// A null texture leaves the current display unchanged.
			if (texture != null)
			{
				_icon.TextureRenderer.Texture = texture;
				_icon.Hidden = false;
				_avatar.Hidden = true;
			}
		}
	}
}
