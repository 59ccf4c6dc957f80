/*
 * Shows the current challenge's missions, reward and number, and lets the player skip to the next
 * challenge for coins. If the challenge is already completed when the controls are initialized,
 * the screen pays the gem reward, advances and saves. Advancing starts a hide animation that
 * Update steps through one mission at a time. It refreshes each mission as its animation ends and
 * re-enables the buttons after the last one. Skipping goes through SkipChallengePopup, which
 * charges the coins itself and raises Skip only after payment succeeds.
 */
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Scene;
using System;
using System.Linq;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby.Challenge
{
	class ChallengeScreen : Screen
	{
		private ButtonNode _skip;
        private ToastsSystem _toastsSystem;
        private ChallengeSystem _challengeSystem;
        private IAnalyticsService _analyticsService;
		private readonly Common.Social.Analytics.IGenericEventsFactory _eventsFactory;
        private IUserInfoHolder _userInfoHolder;
        private string _shopId;
        /// <summary>
        /// _exchangeId is made once per screen and used for the completion bonus event; _shopId
        /// gets a fresh token on each confirmed skip.
        /// </summary>
        private string _exchangeId;

        public event Action Skip = () => { };
        /// <summary>
        /// Enter action of the mission currently being hidden; it is null when no change animation
        /// is running, and Update then does nothing extra.
        /// </summary>
        private AbstractAction _changeAnimation;
        /// <summary>
        /// Index of the mission whose hide animation is running; it counts up from 0 to the number
        /// of missions.
        /// </summary>
        private int _changeMissionIndex;

		private bool _withJewel;

        public ChallengeScreen(MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder, TopPanel topPanel, ChallengeSystem challengeSystem, ToastsSystem toastsSystem, IAnalyticsService analyticsService, Common.Social.Analytics.IGenericEventsFactory eventsFactory)
        {
            _challengeSystem = challengeSystem;
            _toastsSystem = toastsSystem;
            _userInfoHolder = userInfoHolder;
            _analyticsService = analyticsService;
			_eventsFactory = eventsFactory;
            _exchangeId = EventTokenGenerator.GenerateEventToken(); 
            Create(menuNodesFactory, topPanel);
			// Tags actions started from the top panel as coming from the challenge screen;
			// FireClose clears the tag.
			topPanel.SetInitiator(GenericEvent.EventInitiator.Challenge);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateChallengeNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyChallengeNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            var isLast = _challengeSystem.IsLastChallenge();
            var botStates = node.FindById<Node>("botStates"); 

            // The bottom bar shows one button on the last challenge and two otherwise;
            // ChangeMission sends this state again after each advance.
            botStates.StateMachine.SendEvent(new ParamEvent<string>(isLast?"1btn":"2btn"));

            _skip = node.FindById<ButtonNode>("restartBtn");
            _skip.Clicked += OnSkip;

            UpdateMissions();

            // Reward path: log the gem bonus, show the toast, disable the buttons until the change
            // animation ends, credit the gems, advance, then save both the challenge state and the
            // profile.
            if (_challengeSystem.IsChallengeCompleted)
            {
				_analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Challenge, BonusEvent.Type.Gems.ToString(), _challengeSystem.Reward, 0, null, null));
                _toastsSystem.ShowChallengeReward(_challengeSystem.Reward);
                EnableControls(false);

                _userInfoHolder.Profile.AddGems(_challengeSystem.Reward, true);
                NextChallenge();

				_challengeSystem.Save();
				_userInfoHolder.SaveProfile();
			}
        }
		private void UpdateMission(int missionIndex)
		{
			var missions = _challengeSystem.Missions;
            var mission = missions[missionIndex];
			// Node ids are built from the index, so index 2 uses challenge_2_bg, challenge_2,
			// progress_2 and done_2.
			var missionNode = _node.FindById("challenge_" + missionIndex + "_bg");
            var description = missionNode.FindById<TextRendererNode>("challenge_" + missionIndex);
            description.EditedLine.Text = mission.Description;
            var progress = missionNode.FindById<ProgressBarNode>("progress_" + missionIndex);
            progress.Numeric.SetValues(0, mission.Current, mission.Target);
			var done = missionNode.FindById("done_" + missionIndex);
            if (mission.IsDone)
            {
                done.StateMachine.SendEvent(new ParamEvent<string>("done"));
            }
            else
            {
                done.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            }
        }

        private void UpdateMissions()
        {
            var missions = _challengeSystem.Missions;
            for (var m = 0; m < missions.Length; m++)
            {
				UpdateMission(m);
            }
            UpdateRewardAndName();
        }

        private void UpdateRewardAndName()
        {
            var reward = _node.FindById<TextRendererNode>("reward");
            reward.EditedLine.Text = _challengeSystem.Reward.ToCommaSeparatedString();
            var name = _node.FindById<TextRendererNode>("challenge");
            // The profile's ChallengeIndex is shown plus one, so an index of 4 is displayed as
            // "5".
            name.EditedLine.Text = (_userInfoHolder.Profile.ChallengeIndex + 1).ToCommaSeparatedString();
        }

        private void OnSkip()
        {
            // Any failure while opening the popup is logged as a failed skip and then rethrown
            // unchanged.
            try
            {
                Skip();
                SoundsCommon.PlayButtonClick();
                var popup = new SkipChallengePopup();
                popup.Create(_menuNodesFactory, _userInfoHolder.Profile, _challengeSystem.SkipCost);
                // SkipChallengePopup raises both events without a default handler, so both must be
                // attached here before the popup can fire them.
                popup.Skip += OnSkipConfirmed;
                popup.Denied += OnConfirmationPopupClose;
                ShowPopup(popup);

				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SkipChallenge).AddEventInitiator(GenericEvent.EventInitiator.SkipButton).AddEventValue(GenericEvent.EventValue.Opened));
			}
            catch (Exception e)
            {
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SkipChallenge).AddEventValue(GenericEvent.EventValue.Failed).AddAdditionalParams(e.Message));
				throw;
            }
		}

		/// <summary>
		/// Runs whenever the popup closes by any path other than a paid skip.
		/// </summary>
		private void OnConfirmationPopupClose()
		{
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SkipChallenge).AddEventInitiator(GenericEvent.EventInitiator.SkipButton).AddEventValue(GenericEvent.EventValue.Closed));
        }

        private void OnSkipConfirmed()
        {
            // The popup has already taken the coins when this runs. SkipCost is read after
            // NextChallenge, so the shop event records the cost reported after advancing.
            NextChallenge();
            _challengeSystem.Save();
            _userInfoHolder.SaveProfile();
            _shopId = EventTokenGenerator.GenerateEventToken();
            ShopEvent shopEvent = new ShopEvent(_userInfoHolder, _shopId, ShopCategory.SkipChallenge, "skip_challenge", _challengeSystem.SkipCost, Currency.Coins);
            _analyticsService.TrackEvent(shopEvent);

			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SkipChallenge).AddEventInitiator(GenericEvent.EventInitiator.SkipButton).AddEventValue(GenericEvent.EventValue.Skip));
        }

        protected override void DeinitializeControls(Node node)
        {
            _skip.Clicked -= OnSkip;

            base.DeinitializeControls(node);
        }

        private void EnableControls(bool enable)
        {
            // "up" and "dis" switch the skip button and the inherited close button between their
            // usable and disabled states.
            _skip.StateMachine.SendEvent(new ParamEvent<string>(enable ? "up" : "dis"));
            _close.StateMachine.SendEvent(new ParamEvent<string>(enable ? "up" : "dis"));
        }

        private void NextChallenge()
        {
            SoundsCommon.PlayChallengeMissionChange();
            _challengeSystem.NextChallenge();
            // Restarts the chain at mission 0; the first hide animation starts here and Update
            // carries it on.
            _changeMissionIndex = 0;
            _changeAnimation = ChangeMission(_changeMissionIndex);
        }

        public override void Update(GameTime time)
        {
            // For three missions: when mission 0 finishes hiding it is refreshed and mission 1
            // starts hiding, then mission 2 follows. After mission 2 the index reaches 3, so the
            // reward and name are refreshed, the buttons are enabled and the chain stops.
            if (_changeAnimation != null && _changeAnimation.IsDone)
            {
                UpdateMission(_changeMissionIndex);
                _changeMissionIndex++;
                if (_changeMissionIndex < _challengeSystem.Missions.Length)
                {
                    _changeAnimation = ChangeMission(_changeMissionIndex);
                }
                else
                {
                    UpdateRewardAndName();
                    EnableControls(true);
                    _changeAnimation = null;
                }
            }
            base.Update(time);
        }

        private AbstractAction ChangeMission(int changeMissionIndex)
        {
            var bg = _node.FindById("challenge_" + changeMissionIndex + "_bg");
            var hideAction = bg.StateMachine.FindStateById("hide");
			bg.StateMachine.SendEvent(new ParamEvent<string>("hide"));

            var isLast = _challengeSystem.IsLastChallenge();
            var botStates = _node.FindById<Node>("botStates");
            botStates.StateMachine.SendEvent(new ParamEvent<string>(isLast ? "1btn" : "2btn"));

            // Update polls this enter action of the "hide" state to know when the mission can be
            // refreshed.
            return hideAction.EnterAction;
        }

        protected override  void FireClose()
        {
            base.FireClose();
			_topPanel.ClearInitiator();
        }
    }

    /// <summary>
    /// Confirmation popup for skipping a challenge: it shows the coin cost and charges the profile
    /// itself.
    /// </summary>
    class SkipChallengePopup : Screen
    {
        private int _skipCost;
        private Common.Profile _profile;

        public SkipChallengePopup()
        {
        }

        public event Action Skip;
		public event Action Denied;

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateSkipChallenge();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroySkipChallenge(node);
        }

        protected override void InitializeControls(Node node)
        {
            var skipButton = node.FindById<ButtonNode>("okBtn");
            skipButton.Clicked += OnSkipClicked;
            var coins = node.FindById<TextRendererNode>("skip_coins");
            coins.EditedLine.Text = _skipCost.ToCommaSeparatedString();
            base.InitializeControls(node);
        }

        private void OnSkipClicked()
        {
            SoundsCommon.PlayButtonClick();
            // When PayCoins returns false nothing happens and the popup stays open. On success
            // base.FireClose is called directly, so the override below does not also raise Denied.
            if (_profile.PayCoins(_skipCost))
            {
                Skip();
                base.FireClose();
            }
        }
		
		protected override void FireClose()
        {
			// Each close that is not a paid skip reports Denied first.
			Denied();
			base.FireClose();
		}

        public void Create(MenuNodesFactory menuNodesFactory, Common.Profile profile, int skipCost)
        {
            // The fields are set before the node is built because InitializeControls reads
            // _skipCost and OnSkipClicked charges it to _profile.
            _profile = profile;
            _skipCost = skipCost;
            Create(menuNodesFactory, null);
        }
    }
}
