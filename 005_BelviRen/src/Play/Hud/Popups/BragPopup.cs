/*
 * Shows a popup naming one or two rivals with their avatars, and sends them a brag message when
 * its button is clicked. Create stores the rivals and message config before the base Create.
 * InitializeControls reads the rivals to pick layout states, fill the name text and set the
 * avatars, then subscribes the button. The click handler disables the button and sends the message
 * to every rival's social id through the social connector, wrapped by the UI messages exception
 * handler. It then raises BragBtnClicked and closes the popup.
 */
using System;
using Pulse.Scene;
using Pulse.Events;
using static Pulse.Game;
using Pulse.Fsm;
using BelviRen.Menu;
using BelviRen.Utils;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Common;
using BelviRen.Social;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Social;
using BelviRen.Play.Rivals;
using BelviRen.Play.Configs;

namespace BelviRen.Play.Hud.Popups
{
	public class BragPopup : HudSubPanel
	{
		private readonly ISocialConnector _socailConnector;
		private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;
		private ButtonNode _bragBtn;
		private AvatarHelper[] _avatarHelpers;
		private GameRival[] _rivals;
		private MessageConfig _messageConfig;

		/// <summary>
		/// Starts with an empty handler so it can be raised without a null check.
		/// </summary>
		public event Action BragBtnClicked = () => {};

		public BragPopup(ISocialConnector socailConnector, IUIExceptionHandlerFacade uiExceptionHandlerFacade) {
			_socailConnector = socailConnector;
			_uiExceptionHandlerFacade = uiExceptionHandlerFacade;
		}

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, GameRival[] rivals, MessageConfig messageConfig) {
			_rivals = rivals;
			_messageConfig = messageConfig;
			this.Create(menuNodesFactory, topPanel);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory) {
			return menuNodesFactory.GetBragPopupNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node) {
			_menuNodesFactory.DestroyBragNode(node);
		}

		protected override void InitializeControls(Node node) {
			base.InitializeControls(node);
			var userAvatar = node.FindById("userAvatar");
			var userName = node.FindById("UserName");
			var name = node.FindById<TtfTextNode>("name");
			var avatar1 = userAvatar.FindById("one").FindById("avatar");
			var avatar2 = userAvatar.FindById("two").FindById("avatar");

			// Only two avatar slots exist, so at most the first two rivals are shown, while the
			// click handler still sends the message to every rival.
			_avatarHelpers = new AvatarHelper[2]
			{
				new AvatarHelper(avatar1, _menuNodesFactory.CreateFriendAvatarNode()),
				new AvatarHelper(avatar2, _menuNodesFactory.CreateFriendAvatarNode())
			};

			// Avatar choice per rival: a nonzero bot id wins; otherwise a missing icon falls back
			// to the MalePassed state, and a present icon is used as the texture.
			Action<int> setAvatar = i => {
				if (_rivals[i].BotId != 0)
				{
					_avatarHelpers[i].SetBotAvatar(_rivals[i].BotId);
				}
				else if (_rivals[i].Icon == null)
				{ 
						_avatarHelpers[i].SetState(AvatarHelper.State.MalePassed);
					}
					else
					{
						_avatarHelpers[i].SetTexture(_rivals[i].Icon);
					}
					
					};

					// With an empty rival array neither branch runs, so the layout states, name
					// and avatars stay as the node was created.
					if (_rivals.Length == 1)
					{
					userAvatar.StateMachine.SendEvent(new ParamEvent<string>("one"));
					userName.StateMachine.SendEvent(new ParamEvent<string>("one"));
					if (!string.IsNullOrEmpty(_rivals[0].Name))
					{
						name.EditedLine.Text = _rivals[0].Name.ReversHebrew();
					}
					
					setAvatar(0);
				}
				else if (_rivals.Length > 1)
				{
					userAvatar.StateMachine.SendEvent(new ParamEvent<string>("two"));
					userName.StateMachine.SendEvent(new ParamEvent<string>("one"));
					userName.StateMachine.SendEvent(new ParamEvent<string>("two"));

					// The name node's existing text is reused as the separator between the two
					// names; the names are joined only when the second rival has one.
					var connector = name.EditedLine.Text;
					if (!string.IsNullOrEmpty(_rivals[1].Name))
					{
						name.EditedLine.Text = _rivals[0].Name.ReversHebrew() + connector + _rivals[1].Name.ReversHebrew();
					}
					
					setAvatar(0);
					setAvatar(1);
				}

			_bragBtn = node.FindById<ButtonNode>("saveBtn");
			_bragBtn.IsTouchable = true;
			_bragBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
			_bragBtn.Clicked += OnBragBtnClicked;
		}

		protected override void DeinitializeControls(Node node) {
			_bragBtn.Clicked -= OnBragBtnClicked;
			base.DeinitializeControls(node);
		}

		private async void OnBragBtnClicked()
		{
			// The button becomes untouchable and switches to its disabled look before the await,
			// so it cannot be clicked again while the send is pending.
			_bragBtn.IsTouchable = false;
			_bragBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));

			var userIds = new string[_rivals.Length];
			for (var i = 0; i < _rivals.Length; i++)
			{
				userIds[i] = _rivals[i].SocialId;
			}

			var result = await FuncEx.Make(() => _socailConnector.SendMessage(3, _messageConfig.BragMessage, _messageConfig.BragLink, _messageConfig.BragButtonText, userIds))
				.Wrap(_uiExceptionHandlerFacade.MessagesHandler)
				.Do();

			// The event fires and the popup closes once the awaited send returns.
			BragBtnClicked();
			FireClose();
		}
	}
}
