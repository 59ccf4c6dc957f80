/*
 * Shows the current challenge's missions with progress bars and done marks. If the challenge is
 * already completed when the screen opens, it pays out the reward; the player can also pay coins
 * to skip to the next challenge. Either way of advancing starts a chain of hide animations, one
 * mission at a time. Update waits for each animation to finish, refreshes that mission's widgets
 * and starts the next one. After the last mission it restores the reward text, the challenge
 * number and the buttons. The public Create must be used, so that the systems are set before
 * InitializeControls reads them.
 */
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby.Challenge
{
    class ChallengeScreen : Screen
    {
        ButtonNode _skip;
        ToastsSystem _toastsSystem;
        ChallengeSystem _challengeSystem;
        IAnalyticsService _analyticsService;
        IUserInfoHolder _userInfoHolder;
        string _shopId;
        /// <summary>
        /// Token generated once per screen and sent with the challenge bonus event.
        /// </summary>
        string _exchangeId;
        /// <summary>
        /// The hide animation now running and the mission it belongs to; it is null when no change
        /// is in progress.
        /// </summary>
        AbstractAction _changeAnimation;
        int _changeMissionIndex;

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateChallengeNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyChallengeNode(node);
        }

        public void Create(MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder, TopPanel topPanel, ChallengeSystem challengeSystem, ToastsSystem toastsSystem, IAnalyticsService analyticsService)
        {
            _challengeSystem = challengeSystem;
            _toastsSystem = toastsSystem;
            _userInfoHolder = userInfoHolder;
            _analyticsService = analyticsService;
            _exchangeId = ClientEventsSender.GenerateEventToken();
            // The base Create runs InitializeControls, so the fields above must be set first.
            Create(menuNodesFactory, topPanel);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);
            // The skip button is looked up by the id "restartBtn".
            _skip = node.FindById<ButtonNode>("restartBtn");
            _skip.Clicked += OnSkip;
            UpdateMissions();
            // The reward is paid here on opening. The event is tracked and a toast is shown, then
            // the buttons are disabled until the change chain ends and the gems are added. The
            // next challenge is started before both the challenge state and the profile are saved.
            if (_challengeSystem.IsChallengeCompleted)
            {
                _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Challenge, BonusEvent.Type.Gems.ToString(), _challengeSystem.Reward));
                _toastsSystem.ShowChallengeReward(_challengeSystem.Reward);
                EnableControls(false);
                _userInfoHolder.Profile.AddGems(_challengeSystem.Reward);                        
                NextChallenge();   
                _challengeSystem.Save();
                _userInfoHolder.SaveProfile();
            }
        }

        /// <summary>
        /// Widgets are found by ids built from the index. For index 1 it reads challenge_1_bg, then
        /// challenge_1, progress_1 and done_1 inside it.
        /// </summary>
        void UpdateMission(int missionIndex)
        {
            var missions = _challengeSystem.Missions;
            var currentMission = missions[missionIndex];
            var bg = _node.FindById(string.Format("challenge_{0}_bg", missionIndex));
            var missionText = bg.FindById<TextRendererNode>(string.Format("challenge_{0}", missionIndex));
            missionText.EditedLine.Text = currentMission.Description;
            var progress = bg.FindById<ProgressBarNode>(string.Format("progress_{0}", missionIndex));
            progress.Numeric.SetValues(0f, currentMission.Current, currentMission.Target);
            var isDone = bg.FindById(string.Format("done_{0}", missionIndex));
            // The done mark is switched to its "done" or "empty" state to match the mission.
            if (currentMission.IsDone)
            {
                isDone.StateMachine.SendEvent(new ParamEvent<string>("done"));
            }
            else
            {
                isDone.StateMachine.SendEvent(new ParamEvent<string>("empty"));       

            }
        }

        void UpdateMissions()
        {
            var missions = _challengeSystem.Missions;
            for (int i = 0; i < missions.Length; i++)
            {
                UpdateMission(i);
            }
            UpdateRewardAndName();
        }

        void UpdateRewardAndName()
        {
            var reward = _node.FindById<TextRendererNode>("reward");
            reward.EditedLine.Text = _challengeSystem.Reward.ToCommaSeparatedString();
            var challengeIndex = _node.FindById<TextRendererNode>("challenge");
            // The profile index counts from zero but is shown counting from one, so index 0
            // displays as 1.
            challengeIndex.EditedLine.Text = (_userInfoHolder.Profile.ChallengeIndex + 1).ToCommaSeparatedString();
        }

        /// <summary>
        /// ShowPopup keeps the popup and the base screen destroys it when it closes. Skip is raised
        /// only after the popup has taken the coins.
        /// </summary>
        void OnSkip()
        {
            SoundsCommon.PlayButtonClick();
            var skipChallengePopup = new SkipChallengePopup();
            skipChallengePopup.Create(_menuNodesFactory, _userInfoHolder.Profile, _challengeSystem.SkipCost);
            skipChallengePopup.Skip += OnSkipConfirmed;
            ShowPopup(skipChallengePopup);
        }

        /// <summary>
        /// A new shop token is made for each skip, and the event records the skip cost in coins.
        /// </summary>
        void OnSkipConfirmed()
        {
            NextChallenge();
            _challengeSystem.Save();
            _userInfoHolder.SaveProfile();
            _shopId = ClientEventsSender.GenerateEventToken();
            var shopEvent = new ShopEvent(_userInfoHolder, _shopId, ShopCategory.SkipChallenge,
                "skip_challenge", _challengeSystem.SkipCost, Currency.Coins);
            _analyticsService.TrackEvent(shopEvent);
        }

        protected override void DeinitializeControls(Node node)
        {
            _skip.Clicked -= OnSkip;
            base.DeinitializeControls(node);
        }

        /// <summary>
        /// Switches both the skip button and the base close button between their "up" and "dis"
        /// states.
        /// </summary>
        void EnableControls(bool enable)  
        {
            _skip.StateMachine.SendEvent(new ParamEvent<string>(enable ? "up" : "dis"));
            _close.StateMachine.SendEvent(new ParamEvent<string>(enable ? "up" : "dis"));
            
        }

        /// <summary>
        /// Resets the chain to mission 0 and starts its hide animation; Update carries the chain on
        /// from there.
        /// </summary>
        void NextChallenge()
        {
            SoundsCommon.PlayChallengeMissionChange();
            _challengeSystem.NextChallenge();
            _changeMissionIndex = 0;
            _changeAnimation = ChangeMission(_changeMissionIndex);
        }

        public override void Update(GameTime time)
        {
            // For example, with three missions the steps are hide 0, refresh 0, hide 1, refresh 1,
            // hide 2, refresh 2, and then the header and buttons are restored and the animation is
            // cleared.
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

        /// <summary>
        /// Returns the enter action of the "hide" state, whose IsDone tells Update when this
        /// mission may be refreshed.
        /// </summary>
        AbstractAction ChangeMission(int changeMissionIndex)
        {
            var bg = _node.FindById(string.Format("challenge_{0}_bg", changeMissionIndex));
            var hideState = bg.StateMachine.FindStateById("hide");
            bg.StateMachine.SendEvent(new ParamEvent<string>("hide"));
            return hideState.EnterAction;
        }
    }
}
