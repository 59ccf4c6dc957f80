/*
 * Shows the level-up popup and applies that level's rewards to the profile. Create stores its
 * inputs, plays the level-up sound and runs ProfileUpdate before building the popup, so the coins,
 * gems, lives and score bonus are already granted when it appears. InitializeControls then shows
 * the new level, the score bonus, a coin or gem prize and, when one was unlocked, the feature
 * state. Callers can read IsDone, which OK and close both set.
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
using BelviRen.Common;
using BelviRen.Social;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Social;
using BelviRen.Lobby.Exchange;

namespace BelviRen.Play.Hud.Popups
{
	class LevelUpPopup : Screen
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
		private int _onboarding;
		private LevelsConfig.Feature _unlockedFeature;

		public bool IsDone {
			get { return _done; }
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory) {
			return menuNodesFactory.CreateLevelUpPopup();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node) {
			menuNodesFactory.DestroyLevelUpPopup(node);
		}

		protected override void InitializeControls(Node node) {
			_ok = node.FindById<ButtonNode>("okBtn");
			_ok.Clicked += OnOk;
			_level = node.FindById<TextRendererNode>("level");
			_level.Text = _profile.Level.ToString();
			_scoreBonus = node.FindById<TextRendererNode>("scoreBonus");
			_scoreBonus.EditedLine.Text = _levelConfig.ScoreBonus.ToString();
			var prizeNode = node.FindById<Node>("prize");
			var prizeText = prizeNode.FindById<TextRendererNode>("coins");
			var coins = _levelConfig.Prize[0]; // Приз за уровень в монетах.
			var gems = _levelConfig.Prize[1]; // Приз за уровень в жемчугах.

			// Only one prize is displayed: coins when positive, otherwise gems, even when gems are
			// zero or both are positive.
			if (coins > 0) {
				prizeNode.StateMachine.SendEvent(new ParamEvent<string>("coins"));
				prizeText.EditedLine.Text = coins.ToCommaSeparatedString();
			} else {
				prizeNode.StateMachine.SendEvent(new ParamEvent<string>("gems"));
				prizeText.EditedLine.Text = gems.ToCommaSeparatedString();
			}
			
			var livesNode = node.FindById<Node>("lives_rep");
			// Feature.Count marks that no feature was unlocked; any other value becomes a state
			// name built from its numeric value, so a feature of value 2 sends future2.
			if (_unlockedFeature != LevelsConfig.Feature.Count)
			{
			livesNode.StateMachine.SendEvent(new ParamEvent<string>("future" + (int)_unlockedFeature));
			}

			// The base initialization runs last, after this popup's own nodes are filled.
			base.InitializeControls(node);
		}

		protected override void DeinitializeControls(Node node) {
			_ok.Clicked -= OnOk;
			base.DeinitializeControls(node);
		}

		private void OnOk() {
			SoundsCommon.PlayButtonClick();
			_done = true;
		}

		/// <summary>
		/// Closing through the close control also runs OnOk, so IsDone becomes true and the click
		/// sound plays either way.
		/// </summary>
		override protected void OnCloseClicked() {
			OnOk();
			base.OnCloseClicked();
		}

		public void ProfileUpdate() {
			var coins = _levelConfig.Prize[0]; // Приз за уровень в монетах.
			// Coins and gems are each added, with a toast, only when positive, whereas the popup
			// displays just one of them.
			if (coins > 0) {
				_profile.AddCoins(coins);
				_toastsSystem.ShowLevelRewardCoins(coins);
			}

			var gems = _levelConfig.Prize[1]; // Приз за уровень в жемчугах.
			if (gems > 0) {
				_profile.AddGems(gems, true);
				_toastsSystem.ShowLevelRewardGems(gems);
			}

			// Lives are refilled to MaxLives: with MaxLives 5 and 2 lives, 3 are added; at exactly
			// 5 the call adds 0, and above 5 nothing changes.
			if (_profile.Lives <= _currencies.MaxLives)
			{
				_profile.AddLives(_currencies.MaxLives - _profile.Lives, true);
			}
			_profile.ScoreBonus = _levelConfig.ScoreBonus;
			// The stored callback runs last, with the onboarding value passed to Create.
			_updateProfile(_onboarding);
		}

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, CurrenciesConfig currencies, Profile profile, LevelsConfig.Level levelConfig, LevelsConfig.Feature unlockedFeature, ToastsSystem toastsSystem, Action<int> UpdateProfile, int onboarding) {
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
