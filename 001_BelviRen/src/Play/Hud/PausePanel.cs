/*
 * Drives the in-game pause panel. It wires the resume, quit, restart and settings buttons and
 * shows whether the daily-prize feature is unlocked for the player's level. It also fills the
 * current challenge's missions with their text, progress bars and done badges. The panel
 * implements IDailyPrizeView and passes itself to a DailyPrizeController, together with the daily
 * config and the profile's daily prize state; SetTimerValue and SetViewState are the view side of
 * that pairing. The public Create overload stores the stage controller before the base Create
 * runs, because the restart and settings handlers call into it.
 */
using System;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Pulse.Scene;

namespace BelviRen.Play.Hud
{
	internal class PausePanel : HudSubPanel, IDailyPrizeView
	{
		/// <summary>
		/// Matches the key_0 to key_4 nodes found by pattern; EnableKeys sets a state on each one.
		/// </summary>
		private const int MaxKeysCount = 5;
		/// <summary>
		/// SetTimerValue writes exactly this many digits, so the array returned by
		/// TimeSpanEx.GetDigits must hold at least six entries.
		/// </summary>
		private const int TimerDigitsCount = 6;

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
		private ChallengeSystem _challengeSystem;

		public event Action Quit;

		internal PausePanel(DailyPrizeConfig dailyConfig, IUserInfoHolder userinfoHolder, LevelsConfig levelsConfig, ChallengeSystem challengeSystem)
		{
			_dailyConfig = dailyConfig;
			_userinfoHolder = userinfoHolder;
			_levelsConfig = levelsConfig;
			_challengeSystem = challengeSystem;
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreatePauseNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyPauseNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			_resume = node.FindById<ButtonNode>("resumeBtn");
			_resume.Clicked += OnResume;

			_quit = node.FindById<ButtonNode>("quitBtn");
			_quit.Clicked += OnQuit;

			_restart = node.FindById<ButtonNode>("restartBtn");
			_restart.Clicked += OnRestart;

			_settings = node.FindById<ButtonNode>("settingsBtn");
			_settings.Clicked += OnSettings;

			_dailyNode = node.FindById<Node>("dayli_states");

			_keysCountNode = node.FindById<Node>("keys");

			_keys = ViewUtils.FindByPattern<Node>(node, "key_{0}", MaxKeysCount);

			_timerDigits = ViewUtils.FindByPattern<TextRendererNode>(node, "timer_{0}", TimerDigitsCount);
			_doneBadge = node.FindById<Node>("done_daily");
			_dailyTimeTextHolder = node.FindById<Node>("timeLeft");
			_dailyTimeText = _dailyTimeTextHolder.FindById<TextRendererNode>("setText");

			// Only the daily node's "unlocked" or "locked" state depends on this level check; the
			// daily controller below is created and initialized in both cases.
			var dailyUnlocked = _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Daily, _userinfoHolder.Profile.Level);

			_dailyNode.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(dailyUnlocked ? "unlocked" : "locked"));

			_dailyController = new DailyPrizeController();
			_dailyController.Initialize(this, _dailyConfig, _userinfoHolder.Profile.DailyPrize);

			UpdateChallenge(node);
		}

		/// <summary>
		/// Mission i is bound to the nodes challenge_i, progress_i and done_i under
		/// challenge_states, so the node tree needs one such set per mission. A mission that is not
		/// done leaves its badge as it is rather than resetting it.
		/// </summary>
		private void UpdateChallenge(Node node)
		{
			Node challengeInfo = node.FindById("challenge_states");

			if (_challengeSystem.HasChallenge)
			{
				var misssions = _challengeSystem.Missions;

				challengeInfo.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("unlocked"));

				TextRendererNode challenge = challengeInfo.FindById<TextRendererNode>("challenge");
				// ChallengeIndex is zero-based, so index 0 is shown as 1.
				challenge.EditedLine.Text = (_userinfoHolder.Profile.ChallengeIndex + 1).ToCommaSeparatedString();

				for (int i = 0; i < misssions.Length; i++)
				{
					var m = misssions[i];
					var mText = challengeInfo.FindById<TextRendererNode>(string.Format("challenge_{0}", i));
					mText.EditedLine.Text = m.Description;

					var progressBar = challengeInfo.FindById<ProgressBarNode>(string.Format("progress_{0}", i));
					// The bar runs from 0 to Target and is filled to Current, for example 3 of 10.
					progressBar.Numeric.SetValues(0, m.Current, m.Target);

					if (m.IsDone)
					{
						var doneBadge = challengeInfo.FindById(string.Format("done_{0}", i));
						doneBadge.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("done"));
					}
				}


			}
			else
			{
				challengeInfo.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("locked"));
			}
		}

		private void OnSettings()
		{
			SoundsCommon.PlayButtonClick();
			_stageController.OpenSettings();
		}

		protected override void DeinitializeControls(Node node)
		{
			// Each unsubscription undoes one made in InitializeControls, and the controller
			// created there is deinitialized with them.
			_resume.Clicked -= OnResume;
			_quit.Clicked -= OnQuit;
			_restart.Clicked -= OnRestart;
			_settings.Clicked -= OnSettings;
			_dailyController.Deinitialize();
		}

		private void OnRestart()
		{
			SoundsCommon.PlayButtonClick();
			_stageController.Restart();
		}

		private void OnResume()
		{
			SoundsCommon.PlayButtonClick();
			FireClose();
		}

		private void OnQuit()
		{
			SoundsCommon.PlayButtonClick();
			Quit();
		}

		public void Create(MenuNodesFactory menuNodesFactory, IStageController stageController, TopPanel topPanel)
		{
			_stageController = stageController;

			Create(menuNodesFactory, topPanel);
		}

		#region IDailyPrizeView

		public void SetTimerValue(TimeSpan time)
		{
			var digits = TimeSpanEx.GetDigits(time);
			for (int i = 0; i < TimerDigitsCount; i++)
			{
				_timerDigits[i].EditedLine.Text = digits[i];
			}
		}

		public void SetViewState(int dayNumber, int allKeysCount, int collectedKeysCount)
		{
			// The keys node picks its layout from an event named after the total, for example "5"
			// for five keys.
			_keysCountNode.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(allKeysCount.ToString()));

			EnableKeys(collectedKeysCount);

			if (allKeysCount == collectedKeysCount)
			{
				// Days cycle from 1 to 7: after day 3 the text shows 4, and after day 7 it wraps
				// to 1. When every key is collected, the holder switches to this next-day number
				// instead of the timer.
				var nextDay = dayNumber < 7 ? dayNumber + 1 : 1;

				_doneBadge.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("done"));
				_dailyTimeTextHolder.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("day"));

				_dailyTimeText.EditedLine.Text = nextDay.ToCommaSeparatedString();
			}
			else
			{
				_dailyTimeTextHolder.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("time"));
				_doneBadge.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("empty"));
			}
		}

		#endregion

		/// <summary>
		/// With count 3 and five key nodes, key_0 to key_2 get "enabled" and key_3 and key_4 get
		/// "disabled". Every key is set on each call, so earlier states are overwritten.
		/// </summary>
		void EnableKeys(int count)
		{
			for (int i = 0; i < _keys.Length; i++)
			{
				_keys[i].StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(i < count ? "enabled" : "disabled"));
			}
		}
	}
}
