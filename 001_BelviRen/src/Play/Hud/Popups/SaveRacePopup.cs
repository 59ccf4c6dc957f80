/*
 * Runs the popup shown when a race is lost, which lets the player continue with a free continue,
 * by paying gems or by watching a rewarded ad. Create stores the profile, configs and ad manager
 * before building the node. InitializeControls picks a random taunt image, chooses the "popup" or
 * "popupWatch" state, fills in the rival panel, starts a five-step countdown and subscribes to ad
 * events. A successful continue switches the node to "case_anim" and raises Save, and when that
 * animation ends RepairAnimationDone reports whether the continue was free. While no restore is in
 * progress, the end of the popup animation or an unaccepted touch closes the popup.
 */
using System.Globalization;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Scene;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Play.Rivals;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Play.Hud.Popups
{
	internal class SaveRacePopup : HudSubPanel
	{
		public event System.Action Save = () => {};

		public event System.Action<bool> RepairAnimationDone;

		/// <summary>
		/// Ids sent to the "imageStates" node; the randomly chosen entry also selects the loser
		/// sound.
		/// </summary>
		public readonly string[] States = new[] { "again", "pathetick", "seriosly", "justQuit", "moveIt", "loser" };

		private ButtonNode _save;
		private AbstractState _popupState;
		private AbstractState _repairState;

		/// <summary>
		/// True while an ad is playing, so that Update skips the base update and the countdown and
		/// animations stay frozen.
		/// </summary>
		private bool _isPaused;
		/// <summary>
		/// Set once a continue is underway; while it is set, neither the end of the popup animation
		/// nor an outside touch closes the popup.
		/// </summary>
		private bool _restoring;
		private bool _isFree;
		private Profile _profile;
		private LevelsConfig _levelsConfig;
		private GameConfig _gameConfig;
		private CurrenciesConfig _currenciesConfig;
		private int _restoresCount;
		private int _restoreCost;
		private System.Action _handler;
		private AbstractAction _action;
		private ChallengeSystem _challengeSystem;
		private readonly float _rivalDistance;
		private readonly GameRival _rival;
		private AvatarHelper _avatarHelper;
		private AdvertisingManager _advertisingManager;
		private ButtonNode _watchBtn;
		private IAnalyticsService _analyticsService;
		private IUserInfoHolder _userInfoHolder;
		private string _exchangeId;

		public SaveRacePopup(GameRival rival, float rivalDistance, IAnalyticsService analyticsService, IUserInfoHolder userInfoHolder)
		{
			_rivalDistance = rivalDistance;
			_rival = rival;
			_analyticsService = analyticsService;
			_userInfoHolder = userInfoHolder;
			// One token per popup, passed to the bonus analytics event when an ad continue
			// completes.
			_exchangeId = ClientEventsSender.GenerateEventToken();
		}
			
		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			// The rival variant of the node is built only when a rival exists at a positive
			// distance, and InitializeControls fills it only if "txtUser" is found.
			return menuNodesFactory.CreateSaveRaceNode(_rivalDistance > 0f && _rival != null);
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroySaveRaceNode(node);
		}	

		protected override void InitializeControls(Node node)
		{
			// Images
			Node state = node.FindById<Node>("imageStates");
			int index = 0;

			if (state != null)
			{
				index = RandomGenerator.Next(0, States.Length);

				state.StateMachine.SendEvent(new ParamEvent<string>(States[index]));
			}

			_save = node.FindById<ButtonNode>("saveBtn");
			_watchBtn = node.FindById<ButtonNode>("watchBtn");

			_save.Clicked += OnSaveClicked;
		
			if(_watchBtn!=null)
			{
				_watchBtn.Clicked += OnWatchClicked;
			}

			TextRendererNode costRenderer = _save.FindById<TextRendererNode>(_profile.FreeContinue > 0 ? "money" : "diamonds");
			string stateId = "popup";


			if (_profile.FreeContinue > 0)
			{
				Node gems = _save.FindById<Node>("moneyGems");

				gems.StateMachine.SendEvent(new ParamEvent<string>("money"));
			}
			else
			{
				_save.StateMachine.SendEvent(new ParamEvent<string>("diamond"));

				_restoreCost = _currenciesConfig.GetSaveRaceCost(_restoresCount);
				costRenderer.EditedLine.Text = _restoreCost.ToCommaSeparatedString();

				// Allowed while the level unlocks rewarded videos and the counter is at most the
				// maximum; with a maximum of 3, a counter of 3 still passes and 4 fails.
				bool rewardedOK = _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.RewardedVideosAvailableFromLevel, _profile.Level) && !(_profile.RewardedVideoCounter > _gameConfig.MaxRewardedVideoPerSession);

				// The watch option is offered only on the first restore of the race and only when
				// an ad is ready.
				if (_restoresCount == 0 && _advertisingManager.IsAdAvailable())
				{
					if (rewardedOK)
					{
						stateId = "popupWatch";
					}
				}
			}

			node.StateMachine.SendEvent(new ParamEvent<string>(stateId));
			_popupState = node.StateMachine.FindStateById(stateId);
			// Fires when the chosen state's entry animation ends; OnAnimationDone closes the popup
			// unless a restore has begun.
			_popupState.EnterAction.Done += OnAnimationDone;

			_repairState = node.StateMachine.FindStateById("case_anim");
			_repairState.EnterAction.Done += OnRepairAnimationDone;

			Node txtUser = node.FindById<Node>("txtUser");

			if (txtUser != null)
			{
				Node friendAvatarNode = _menuNodesFactory.CreateFriendAvatarNode();
				BitmapTextNode userName = txtUser.FindById<BitmapTextNode>("userName");
				BitmapTextNode distance = txtUser.FindById<BitmapTextNode>("distance");
				Node avatar = node.FindById<Node>("avatar");
				_avatarHelper = new AvatarHelper(avatar, friendAvatarNode);

				// A nonzero BotId takes priority; otherwise the rival's icon is used, or the
				// default avatar if there is none.
				if (_rival.BotId != 0)
				{
					_avatarHelper.SetBotAvatar(_rival.BotId);
				}
				else
				{
					if (_rival.Icon == null)
					{
						_avatarHelper.SetState(AvatarHelper.State.MalePassed);//default male avatar
					}
					else
					{
						_avatarHelper.SetTexture(_rival.Icon);
					}
				}
				userName.EditedLine.Text = _rival.Name;
				distance.EditedLine.Text = _rivalDistance.ToString(CultureInfo.InvariantCulture);
			}

			Node timerNode = node.FindById("timer");

			// Steps through states "5" down to "1", each one advancing when the previous state's
			// enter action finishes.
			HandleTimer(timerNode.StateMachine, 5);

			_advertisingManager.AdvertisingCompleted += OnAdvertisingCompleted;
			_advertisingManager.AdvertisingClosed += OnAdvertisingClosed;

			// If there is no image node, index stays 0, so the first taunt's sound plays.
			GameSounds.PlayLooserSound(States[index]);
		}

		void OnAdvertisingClosed ()
		{
			_isPaused = false;
			_restoring = false;
		}

		void OnAdvertisingCompleted ()
		{
			_profile.RewardedVideoCounter++;
			_isPaused = false;
			// _restoring is still true from OnWatchClicked, and _isFree is left unchanged, so
			// RepairAnimationDone reports whatever value it already holds.
			_node.StateMachine.SendEvent(new ParamEvent<string>("case_anim"));
			Save();

			_analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.ChartboostAds, BonusEvent.Type.Continue.ToString(), _challengeSystem.Reward, 0, null, null));
		}

		void HandleTimer(BaseState state, int countdown)
		{
			if (countdown == 0)
			{
				return;
			}
			// The recursion stops at 0. With countdown 5, states "5".."1" are sent, and after each
			// action ends the next state is sent and a countdown sound plays, five sounds in all.
			var stateId = countdown.ToString();
			AbstractState nextState = state.FindStateById(stateId);
			state.SendEvent(new ParamEvent<string>(stateId));
			_action = nextState.EnterAction;

			// The handler detaches itself first so that each enter action triggers it once.
			// _action and _handler keep only the pending step, so that DeinitializeControls can
			// detach it.
			_handler = delegate
			{
				_action.Done -= _handler;

				HandleTimer(state, countdown - 1);

				SoundsCommon.PlayContinueCountdown();
			};

			_action.Done += _handler;
		}

		protected override void DeinitializeControls(Node node)
		{
			_save.Clicked -= OnSaveClicked;
			_popupState.EnterAction.Done -= OnAnimationDone;
			_repairState.EnterAction.Done -= OnRepairAnimationDone;
			if(_watchBtn!=null)
			{
				_watchBtn.Clicked -= OnWatchClicked;
			}
			_advertisingManager.AdvertisingCompleted -= OnAdvertisingCompleted;
			_advertisingManager.AdvertisingClosed -= OnAdvertisingClosed;
			// Null if HandleTimer never subscribed, for example when the node was never
			// initialized.
			if (_action!=null)
			{
				_action.Done -= _handler;
				
			}
			if(_avatarHelper!=null)
			{
				_avatarHelper.Parent.RemoveChild(_avatarHelper, Pulse.ComponentRemoveMode.RemoveFromHierarchy);	
			}
		}

		void OnAnimationDone()
		{
			if (!_restoring)
			{
				FireClose();
			}
		}

		void OnRepairAnimationDone()
		{
			RepairAnimationDone(_isFree);
		}

		void OnWatchClicked()
		{
			// Set before the ad starts so that touches or the end of the animation during playback
			// do not close the popup; OnAdvertisingClosed clears it again.
			_restoring = true;
			_advertisingManager.PlayAd();
			_isPaused = true;
		}

		void OnSaveClicked()
		{
			SoundsCommon.PlayButtonClick();

			// Free continues are used before gems. If PayGems returns false, nothing changes and
			// the popup stays open.
			if (_profile.FreeContinue > 0)
			{
				_profile.FreeContinue--;
				_restoring = true;
				_isFree = true;
			}
			else if (_profile.PayGems(_restoreCost))
			{
				_restoring = true;
				_isFree = false;

				_challengeSystem.OnSaveRace(_restoreCost);
			}

			if (_restoring)
			{
				_node.StateMachine.SendEvent(new ParamEvent<string>("case_anim"));
				Save();
			}
		}

		public override void Update(GameTime time)
		{
			if (_isPaused)
			{
				return;
			}
			base.Update(time);
		}

		public void Create(ChallengeSystem challengeSystem, MenuNodesFactory menuNodesFactory, Profile profile, CurrenciesConfig currenciesConfig,
			LevelsConfig levelsConfig, GameConfig gameConfig, TopPanel topPanel, AdvertisingManager advertisingManager, int restoresCount)
		{
			_profile = profile;
			_levelsConfig = levelsConfig;
			_gameConfig = gameConfig;
			_currenciesConfig = currenciesConfig;
			_restoresCount = restoresCount;
			_challengeSystem = challengeSystem;
			_advertisingManager = advertisingManager;

			// These fields are assigned first because InitializeControls reads the profile, the
			// configs and the ad manager.
			Create(menuNodesFactory, null);
		}

		public override void SendEvent(AbstractTouchEvent e)
		{
			base.SendEvent(e);

			// A touch that no child accepted counts as a tap outside and dismisses the popup,
			// unless a continue is in progress.
			if (e is TouchEvent && !e.IsAccepted && !_restoring)
			{
				FireClose();
			}
		}
	}
}
