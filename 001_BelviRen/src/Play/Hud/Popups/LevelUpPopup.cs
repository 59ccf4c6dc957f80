/*
 * Level-up popup that applies the new level's rewards to the profile and then displays them.
 * Create stores its inputs, plays the level-up sound and calls ProfileUpdate before the base
 * Create builds the node, so the rewards are granted as soon as the popup is created. Callers poll
 * IsDone, which becomes true when either the OK button or the close button is clicked.
 */
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Puzzles;
using BelviRen.Puzzles.Boards;
using BelviRen.Utils;
using System;
using System.Linq;
using Pulse.Scene;

namespace BelviRen.Play.Hud.Popups
{
	internal class LevelUpPopup : Screen
	{
		private ButtonNode _ok;
		private Profile _profile;
		private TextRendererNode _level;

		private bool _done;
		private LevelsConfig.Level _levelConfig;
		private TextRendererNode _scoreBonus;
		private CurrenciesConfig _currencies;
		private ToastsSystem _toastsSystem;
		private Action<int> _updateProfile;
		/// <summary>
		/// Passed unchanged to the update callback at the end of ProfileUpdate.
		/// </summary>
		private int _onboarding;

		private LevelsConfig.Feature _unlockedFeature;

		public bool IsDone { get { return _done; } }

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateLevelUpPopup();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyLevelUpPopup(node);
		}

		protected override void InitializeControls(Node node)
		{
			_ok = node.FindById<ButtonNode>("okBtn");
			_ok.Clicked += OnOk;

			_level = node.FindById<TextRendererNode>("level");
			_level.EditedLine.Text = _profile.Level.ToString();

			_scoreBonus = node.FindById<TextRendererNode>("scoreBonus");
			_scoreBonus.EditedLine.Text = _levelConfig.ScoreBonus.ToString();

			Node prizeHolder = node.FindById<Node>("prize");

			TextRendererNode coinsText = prizeHolder.FindById<TextRendererNode>("coins");

			// Prize holds coins at index 0 and gems at index 1. The holder shows coins when they
			// are positive and gems otherwise, reusing the same text node: a prize of 0 coins and
			// 20 gems displays 20 in the "gems" state.
			int coins = _levelConfig.Prize[0];
			int gems = _levelConfig.Prize[1];

			if (coins > 0)
			{
				prizeHolder.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("coins"));
				coinsText.EditedLine.Text = coins.ToCommaSeparatedString();
			}
			else
			{
				prizeHolder.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("gems"));
				coinsText.EditedLine.Text = gems.ToCommaSeparatedString();
			}

			var lives_rep = node.FindById<Node>("lives_rep");

			// Feature.Count means no feature is unlocked. Otherwise the event is "future" followed
			// by the enum's number, for example "future2".
			if (_unlockedFeature != LevelsConfig.Feature.Count)
			{
				lives_rep.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("future" + (int)_unlockedFeature));
			}

			base.InitializeControls(node);
		}

		protected override void DeinitializeControls(Node node)
		{
			_ok.Clicked -= OnOk;
			base.DeinitializeControls(node);
		}

		private void OnOk()
		{
			SoundsCommon.PlayButtonClick();
			_done = true;
		}

		protected override void OnCloseClicked()
		{
			// Routing close through OnOk means closing the popup also counts as done and plays the
			// click sound.
			OnOk();
			base.OnCloseClicked();
		}

		public void ProfileUpdate()
		{
			int coins = _levelConfig.Prize[0];

			if (coins > 0)
			{
				_profile.AddCoins(coins);
				_toastsSystem.ShowLevelRewardCoins(coins);
			}

			int gems = _levelConfig.Prize[1];

			if (gems > 0)
			{
				_profile.AddGems(gems, true);
				_toastsSystem.ShowLevelRewardGems(gems);
			}

			// Refills lives to the maximum: with 2 lives and a maximum of 5, 3 are added, and at
			// exactly the maximum 0 are added.
			if (_profile.Lives <= _currencies.MaxLives)
			{
				_profile.AddLives(_currencies.MaxLives - _profile.Lives);
			}

			_profile.ScoreBonus = _levelConfig.ScoreBonus;

			_updateProfile(_onboarding);
		}

		public void Create(
			MenuNodesFactory menuNodesFactory,
			TopPanel topPanel,
			CurrenciesConfig currencies,
			Profile profile,
			LevelsConfig.Level levelConfig,
			LevelsConfig.Feature unlockedFeature,
			ToastsSystem toastsSystem,
			Action<int> UpdateProfile,
			int onboarding)
		{
			_currencies = currencies;
			_profile = profile;
			_levelConfig = levelConfig;

			_toastsSystem = toastsSystem;

			_unlockedFeature = unlockedFeature;

			_updateProfile = UpdateProfile;
			_onboarding = onboarding;

			SoundsCommon.PlayLevelUp();

			ProfileUpdate();

			Create(menuNodesFactory, topPanel);
		}
	}
}
