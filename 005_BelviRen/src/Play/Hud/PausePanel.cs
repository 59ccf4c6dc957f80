/*
 * Drives the in-race pause panel: its buttons resume, restart, open settings or raise Quit, while
 * its daily-prize and challenge sections show progress. Create stores the stage controller before
 * the base Create and sets the top panel's initiator to Pause. InitializeControls looks up the
 * child nodes by id, subscribes the buttons and starts a DailyPrizeController with this panel as
 * its view. That controller reaches the panel through the IDailyPrizeView methods SetTimerValue
 * and SetViewState, which write into nodes found during InitializeControls. DeinitializeControls
 * removes each subscription and deinitializes the controller.
 */
using System;
using Pulse.Scene;
using Pulse.Events;
using static Pulse.Game;
using Pulse.Fsm;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Social.Services;
using BelviRen.Menu;
using BelviRen.Utils;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Social;
using BelviRen.Lobby;

namespace BelviRen.Play.Hud {
	internal class PausePanel : HudSubPanel, IDailyPrizeView
	{
		/// <summary>
		/// Number of key_N nodes looked up (key_0 to key_4); EnableKeys walks exactly these.
		/// </summary>
		private const   int MaxKeysCount    = 5;
		/// <summary>
		/// SetTimerValue writes this many leading entries of TimeSpan.GetDigits into timer_0 to
		/// timer_5.
		/// </summary>
		private const   int TimerDigitsCount = 6;

		private readonly DailyPrizeConfig _dailyConfig;
		private readonly IUserInfoHolder _userinfoHolder;
		private readonly LevelsConfig _levelsConfig;
		private IStageController _stageController;
		private ButtonNode _resume;
		private ButtonNode _quit;
		private ButtonNode _restart;
		private ButtonNode _settings;
		private Node _dailyNode;
		private Node _keysCountNode;
		private Node[] _keys;
		private TextRendererNode[] _timerDigits;
		private Node _doneBadge;
		private TextRendererNode _dailyTimeText;
		private Node _dailyTimeTextHolder;
		private DailyPrizeController _dailyController;
		private readonly ChallengeSystem _challengeSystem;

		internal PausePanel(DailyPrizeConfig dailyConfig, IUserInfoHolder userinfoHolder, LevelsConfig levelsConfig, ChallengeSystem challengeSystem) {
			_dailyConfig    = dailyConfig;
			_userinfoHolder = userinfoHolder;
			_levelsConfig   = levelsConfig;
			_challengeSystem = challengeSystem;
		}

		public event Action Quit;

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory) {
			return menuNodesFactory.CreatePauseNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node) {
			menuNodesFactory.DestroyPauseNode(node);
		}

		protected override void InitializeControls(Node node) {
			_resume   = node.FindById<ButtonNode>("resumeBtn");
			_resume.Clicked += OnResume;

			_quit = node.FindById<ButtonNode>("quitBtn");
			_quit.Clicked += OnQuit;

			_restart = node.FindById<ButtonNode>("restartBtn");
			_restart.Clicked += OnRestart;

			_settings = node.FindById<ButtonNode>("settingsBtn");
			_settings.Clicked += OnSettings;

			_dailyNode        = node.FindById<Node>("dayli_states");
			_keysCountNode    = node.FindById<Node>("keys");
			_keys             = node.FindByPattern<Node>("key_{0}", MaxKeysCount);//must be in order
			_timerDigits      = node.FindByPattern<TextRendererNode>("timer_{0}", TimerDigitsCount);
			_doneBadge        = node.FindById<Node>("done_daily");
			_dailyTimeTextHolder = node.FindById<Node>("timeLeft");
			_dailyTimeText       = _dailyTimeTextHolder.FindById<TextRendererNode>("setText");
			// The daily section is locked or unlocked from the profile level when the controls are
			// initialized; nothing here re-checks it while the panel stays open.
			var unlocked = _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Daily, _userinfoHolder.Profile.Level);
			_dailyNode.StateMachine.SendEvent(new ParamEvent<string>(unlocked ? "unlocked" : "locked"));

			// A new controller is created on each initialization, given this panel as its view and
			// the profile's daily prize state; DeinitializeControls releases it.
			_dailyController = new DailyPrizeController();
			_dailyController.Initialize(this, _dailyConfig, _userinfoHolder.Profile.DailyPrize);

			UpdateChallenge(node);
		}

		private void UpdateChallenge(Node node)
		{
			var challenge = node.FindById("challenge_states");
			if (_challengeSystem.HasChallenge)
			{
				var missions = _challengeSystem.Missions;

				challenge.StateMachine.SendEvent(new ParamEvent<string>("unlocked"));
				var text = challenge.FindById<TextRendererNode>("challenge");
				// ChallengeIndex is zero-based and the shown number is one-based, so index 0
				// displays 1.
				text.EditedLine.Text = (_userinfoHolder.Profile.ChallengeIndex + 1).ToCommaSeparatedString();

				// Each mission i needs matching challenge_i, progress_i and done_i nodes; the
				// progress bar runs from 0 to the mission target and shows the current value.
				for (int i = 0; i < missions.Length; i++)
				{
					var m = missions[i];
					var description = challenge.FindById<TextRendererNode>(string.Format("challenge_{0}", i));
					description.EditedLine.Text = m.Description;

					var progress = challenge.FindById<ProgressBarNode>(string.Format("progress_{0}", i));
					progress.Numeric.SetValues(0.0f, m.Current, m.Target);

					// Only completed missions get an event; an unfinished mission's done_i node
					// keeps whatever state it already had.
					if (m.IsDone)
					{
						var done = challenge.FindById("done_" + i);
						done.StateMachine.SendEvent(new ParamEvent<string>("done"));
					}
				}
			}
			else
			{
				challenge.StateMachine.SendEvent(new ParamEvent<string>("locked"));
			}
		}

		private void OnSettings()
		{
			SoundsCommon.PlayButtonClick();
			_stageController.OpenSettings(BelviRen.Common.Social.Analytics.Events.GenericEvent.EventInitiator.Pause);
		}

		protected override void DeinitializeControls(Node node) {
			_resume.Clicked -= OnResume;
			_quit.Clicked   -= OnQuit;
			_restart.Clicked-= OnRestart;
			_settings.Clicked-= OnSettings;

			_dailyController.Deinitialize();
		}

		private void OnRestart() {
			// Restart and resume set the top panel's initiator back to Race, undoing the Pause set
			// in Create; OnQuit leaves it unchanged.
			_topPanel.SetInitiator(BelviRen.Common.Social.Analytics.Events.GenericEvent.EventInitiator.Race);
			SoundsCommon.PlayButtonClick();
			_stageController.Restart();
		}

		private void OnResume() {
			_topPanel.SetInitiator(BelviRen.Common.Social.Analytics.Events.GenericEvent.EventInitiator.Race);
			SoundsCommon.PlayButtonClick();
			FireClose();
		}

		private void OnQuit() {
			SoundsCommon.PlayButtonClick();
			Quit();
		}

		public void Create(MenuNodesFactory menuNodesFactory, IStageController stageController, TopPanel topPanel) {
			_stageController = stageController;
			// The controller is stored first because the restart and settings handlers call it;
			// the initiator switches to Pause after the base Create.
			Create(menuNodesFactory, topPanel);

			topPanel.SetInitiator(BelviRen.Common.Social.Analytics.Events.GenericEvent.EventInitiator.Pause);
		}

		public void SetTimerValue(TimeSpan time) {
			var digits   = time.GetDigits();
			for (var i = 0; i < TimerDigitsCount; i++) {
				_timerDigits[i].EditedLine.Text = digits[i];
			}
		}
		
		/// <summary>
		/// Example: dayNumber 7 with 5 of 5 keys shows the done badge and day 1 as the next day;
		/// dayNumber 3 with 2 of 5 keys lights key_0 and key_1 and shows the time text.
		/// allKeysCount is sent as a state name such as "5".
		/// </summary>
		public void SetViewState(int dayNumber, int allKeysCount, int collectedKeysCount) {
			_keysCountNode.StateMachine.SendEvent(new ParamEvent<string>(allKeysCount.ToString()));
			EnableKeys(collectedKeysCount);
			if (allKeysCount == collectedKeysCount) {
				var nextDayNumber = dayNumber < 7 ? dayNumber+1 : 1;
				_doneBadge          .StateMachine.SendEvent(new ParamEvent<string>("done"));
				_dailyTimeTextHolder.StateMachine.SendEvent(new ParamEvent<string>("day"));
				_dailyTimeText      .EditedLine.Text = nextDayNumber.ToCommaSeparatedString();
			} else {
				_dailyTimeTextHolder.StateMachine.SendEvent(new ParamEvent<string>("time"));
				_doneBadge          .StateMachine.SendEvent(new ParamEvent<string>("empty"));
			}
		}

		/// <summary>
		/// Keys below count are enabled and the rest disabled, so key_N must be in order; a count
		/// of 0 disables all five and any count above five enables all.
		/// </summary>
		private void EnableKeys(int count) {
			for (var i = 0; i < _keys.Length; ++i) {
				_keys[i].StateMachine.SendEvent(new ParamEvent<string>(i < count ? "enabled" : "disabled"));
			}
		}
	}
}
