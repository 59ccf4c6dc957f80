/*
 * Shows a popup with the avatars and names of its rivals and a button that sends a brag message to
 * all of them through the social connector. Create stores the rivals and the message config before
 * the base Create builds the node, because InitializeControls reads both. After a successful send
 * the BragBtnClicked event fires and the popup closes; on failure the button becomes usable again.
 */
using System;
using BelviRen.Menu;
using BelviRen.Utils;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Social;
using BelviRen.Puzzles.Boards;
using BelviRen.Play.Configs;
using BelviRen.Play.Rivals;
using Pulse.Scene;
using BelviRen.Social.Services;

namespace BelviRen.Play.Hud.Popups
{
	public class BragPopup : HudSubPanel
	{
		/// <summary>
		/// Starts with an empty handler, so the event can be raised without a null check.
		/// </summary>
		public event Action BragBtnClicked = delegate { };

		private readonly ISocialConnector _socailConnector;

		private ButtonNode _bragBtn;
		private AvatarHelper[] _avatarHelpers;
		private AvatarHelper _avatarHelperTwo;

		private GameRival[] _rivals;
		private MessageConfig _messageConfig;

		public BragPopup(ISocialConnector socailConnector)
		{
			_socailConnector = socailConnector;
		}

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, GameRival[] rivals, MessageConfig messageConfig)
		{
			_rivals = rivals;
			_messageConfig = messageConfig;

			Create(menuNodesFactory, topPanel);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.GetBragPopupNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			_menuNodesFactory.DestroyBragNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);

			var usersRoot = node.FindById<Node>("userAvatar");
			var usersRoot2 = node.FindById<Node>("UserName");
			var userName = node.FindById<TtfTextNode>("name");

			var userNodeRoot0 = usersRoot.FindById<Node>("one").FindById<Node>("avatar");
			var userNodeRoot1 = usersRoot.FindById<Node>("two").FindById<Node>("avatar");

			// Two helpers are always created, even with a single rival; in that case only the
			// first one is filled.
			_avatarHelpers = new AvatarHelper[2];
			_avatarHelpers[0] = new AvatarHelper(userNodeRoot0, _menuNodesFactory.CreateFriendAvatarNode());
			_avatarHelpers[1] = new AvatarHelper(userNodeRoot1, _menuNodesFactory.CreateFriendAvatarNode());

			// Avatar source priority: a nonzero BotId comes first, then a null Icon falls back to
			// the MalePassed state, and otherwise the rival's icon texture is used.
			Action<int> SetUserAvatar = i =>
			{
				if (_rivals[i].BotId != 0)
					_avatarHelpers[i].SetBotAvatar(_rivals[i].BotId);
				else if (_rivals[i].Icon == null)
				{
					_avatarHelpers[i].SetState(AvatarHelper.State.MalePassed);
				}
				else
				{
					_avatarHelpers[i].SetTexture(_rivals[i].Icon);
				}
			};

			// With zero rivals neither branch runs, so no names or avatars are set. With more than
			// two rivals, only the first two are shown.
			if (_rivals.Length == 1)
			{
				usersRoot.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("one"));
				usersRoot2.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("one"));

				if (!string.IsNullOrEmpty(_rivals[0].Name))
					userName.EditedLine.Text = StringEx.ReversHebrew (_rivals [0].Name);

				SetUserAvatar(0);
			}
			else if (_rivals.Length > 1)
			{
				usersRoot.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("two"));
				usersRoot2.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("one"));
				usersRoot2.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("two"));

				// The name node's initial text is reused as the separator between the two names.
				// If the second name is empty, that initial text stays on screen unchanged.
				string space = userName.EditedLine.Text;

				if (!string.IsNullOrEmpty(_rivals[1].Name)) {           
					userName.EditedLine.Text = StringEx.ReversHebrew (_rivals [0].Name) +
						space +
						StringEx.ReversHebrew (_rivals [1].Name);
				}

				SetUserAvatar(0);
				SetUserAvatar(1);
			}

			_bragBtn = node.FindById<ButtonNode>("saveBtn");
			_bragBtn.IsTouchable = true;
			_bragBtn.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("up"));
			_bragBtn.Clicked += OnBragBtnClicked;
		}

		protected override void DeinitializeControls(Node node)
		{
			_bragBtn.Clicked -= OnBragBtnClicked;
			base.DeinitializeControls(node);
		}

		private async void OnBragBtnClicked()
		{
			// Disabling the button first blocks repeated clicks while the send is awaited.
			_bragBtn.IsTouchable = false;
			_bragBtn.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("dis"));

			// Every rival in the array is messaged, not only the two that can be displayed.
			string[] users = new string[_rivals.Length];

			for (int i = 0; i < _rivals.Length; i++)
			{
				users[i] = _rivals[i].SocialId;
			}

			try
			{
				await _socailConnector.SendMessage(3, _messageConfig.BragMessage, _messageConfig.BragLink, _messageConfig.BragButtonText, users);
			}
			catch (Exception)
			{
				_bragBtn.IsTouchable = true;
				_bragBtn.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("up"));
				return;
			}

			// Runs only after SendMessage completes; if it throws, the button is enabled again so
			// the player can retry, and the popup stays open.
			BragBtnClicked();
			FireClose();
		}
	}
}
