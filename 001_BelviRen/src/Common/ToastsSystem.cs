/*
 * Shows toasts one at a time on a single toast node. The Show methods and MessageSent enqueue
 * Toast objects. Update dequeues one when none is active, applies it to the node and shared
 * avatar, and destroys it once its enter action is done. The brag button is re-enabled for each
 * new toast, and a click forwards to the current toast and queues a message-sent toast. Update and
 * Draw must be called every frame for the queue to advance.
 */
using System.Collections.Generic;
using Pulse;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Graphics.Animation;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Services;
using BelviRen.Utils;

using Texture2D = Pulse.Graphics.Texture2D;
using BelviRen.Common.Toasts;
using BelviRen.Common.Portable.Common.Toasts;


namespace BelviRen.Common
{
    public class ToastsSystem
    {
        /// <summary>
        /// FIFO order, so toasts appear in the order their Show methods were called.
        /// </summary>
        private readonly Queue<Toast> _queue = new Queue<Toast>();
        private readonly ISocialConnector _socialConnector;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private AvatarHelper _avatar;
        private ButtonNode _bragBtn;
        private Toast _current;
        private MessageConfig _messageConfig;
        private Node _node;
        /// <summary>
        /// Set when a sending-gift toast is queued and cleared when one finishes. It keeps at most
        /// one such toast queued or showing at a time.
        /// </summary>
        private bool _isSendToastCreated = false;
        private readonly RivalsHolder _rivalsHolder;

        public ToastsSystem(ISocialConnector socialConnector, IScoreBoardSocialInfo scoreBoardSocialInfo, RivalsHolder rivalsHolder, MenuNodesFactory menuNodesFactory, ConfigProvider configProvider)
        {
            _socialConnector = socialConnector;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _rivalsHolder = rivalsHolder;
            // The message config is loaded once here and passed to every brag toast created later.
            Create(menuNodesFactory, configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription()));
        }

        private void Create(MenuNodesFactory menuNodesFactory, MessageConfig messageConfig)
        {
            _messageConfig = messageConfig;
            _node = menuNodesFactory.CreateToastsNode();
            _bragBtn = _node.FindById<ButtonNode>("bragBtn");
            // The click handler is hooked only when the node has a brag button. Update also checks
            // for null before touching it.
            if (_bragBtn != null)
            {
                _bragBtn.Clicked += OnBragBtnClicked;
            }
            var avatarNode = _node.FindById("avatar");
            _avatar = new AvatarHelper(avatarNode, menuNodesFactory.CreateFriendAvatarNode());
            // Friend2 is the avatar state before any toast sets its own avatar. Later toasts
            // change it and nothing resets it.
            _avatar.SetState(AvatarHelper.State.Friend2);
        }

        /// <summary>
        /// Ignored when no toast is showing. Otherwise the button is disabled so it cannot fire
        /// twice for the same toast, and the current toast's handler runs. That handler does
        /// nothing unless the toast overrides it. A message-sent toast is then queued in every
        /// case.
        /// </summary>
        private void OnBragBtnClicked()
        {
            if (_current != null)
            {
                _bragBtn.IsTouchable = false;
                _bragBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                _current.OnBragBtnClicked();
                MessageSent();
            }
        }

        public void SendEvent(AbstractTouchEvent e)
        {
            _node.SendEvent(e);
        }


        public void Update(GameTime time)
        {
            if (_current != null)
            {
                // The finished toast is only cleared here. The next one is dequeued on a later
                // Update, so the node gets at least one frame in "default" between toasts.
                if (_current.IsDone)
                {
                    if (_current.ToastType == Toast.Type.SendingGift)
                    {
                        _isSendToastCreated = false;
                    }
                    _current.Destroy(_node);
                    _current = null;
                }
            }
            else if (_queue.Count > 0)
            {
                // Apply must run before _current is set, because IsDone depends on the action
                // Apply captures.
                var toast = _queue.Dequeue();
                toast.Apply(_node, _avatar);
                _current = toast;
                if (_bragBtn != null)
                {
                    // Each new toast starts with the brag button touchable and in its "up" state,
                    // undoing a click on the previous toast.
                    _bragBtn.IsTouchable = true;
                    _bragBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
                }
            }
            // The node updates every frame, including while the queue is empty, so state
            // animations keep running.
            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public void ShowGotLife(double? gifts)
        {
            _queue.Enqueue(new GiftToast(gifts));
        }

        public void ShowHighScore(int score)
        {
            // The score argument is not passed on; only the plain high-score state is shown.
            _queue.Enqueue(new Toast(Toast.Type.HightScore));
        }

        public void ShowSedingGift()
        {
            // Repeated calls while a sending-gift toast is pending or shown add nothing.
            if (!_isSendToastCreated)
            {
                _queue.Enqueue(new Toast(Toast.Type.SendingGift));
                _isSendToastCreated = true;
            }
        }

        public void ShowFbReward(int count)
        {
            _queue.Enqueue(new FacebookRewardToast(count));
        }

        public void ShowLevelRewardCoins(int coins)
        {
            _queue.Enqueue(new LevelRewardCoins(coins));
        }

        public void ShowLevelRewardGems(int gems)
        {
            _queue.Enqueue(new LevelRewardGems(gems));
        }

        public void ShowRivalReward(int gems, int botId, string socialId, Rival.BraggedState braggedState, Texture2D avatar)
        {
            // Only a real player (botId 0) whose brag state is NoBragAwarded gets the brag
            // variant. Bots, and players already bragged about, get the plain toast.
            if (botId == 0 && braggedState == Rival.BraggedState.NoBragAwarded)
            {
                _queue.Enqueue(new RivalRewardToastBrag(_socialConnector, _rivalsHolder, _scoreBoardSocialInfo, gems, botId, socialId, avatar, _messageConfig));
            }
            else
            {
                _queue.Enqueue(new RivalRewardToast(gems, botId, avatar));
            }
        }

        public void ShowRivalCollected(int botId, string socialId, Texture2D icon)
        {
            // Any real player (botId 0) gets the brag variant, whatever their brag state.
            if (botId == 0)
            {
                _queue.Enqueue(new RivalRewardCollectedBrag(_socialConnector, _rivalsHolder, _scoreBoardSocialInfo, botId, socialId, icon, _messageConfig));
            }
            else
            {
                _queue.Enqueue(new RivalRewardCollected(botId, socialId, icon));   
            }
        }

        public void ShowMissionCompleted(string description)
        {
            _queue.Enqueue(new MissionCompleteToast(description));
        }

        public void ShowChallengeCompleted()
        {
            _queue.Enqueue(new Toast(Toast.Type.ChallengeCompleted));
        }

        /// <summary>
        /// The toast is returned so the caller can poll IsDone. It stays false until the toast has
        /// been dequeued and finished.
        /// </summary>
        public Toast ShowChallengeReward(int reward)
        {
            var toast = new ChallengeRewardToast(reward);
            _queue.Enqueue(toast);
            return toast;
        }

        public void ShowSpin2WinReward(string msg)
        {
            _queue.Enqueue(new Spin2WinRewardToast(msg));
        }

        public void MessageSent()
        {
            _queue.Enqueue(new MessageSentToast());
        }

        #region Daily

        public void ShowDailyCompleted()
        {
            _queue.Enqueue(new Toast(Toast.Type.DailyComplete));
        }

        public void ShowDailyRecieved(int count, bool isCoins)
        {
            _queue.Enqueue(new DailyReceivedToast(count, isCoins));
        }

        public void ShowDailyProgress(int allKeys, int collectedKeys)
        {
            _queue.Enqueue(new DailyProgressToast(allKeys, collectedKeys));
        }

        #endregion

        public void ShowNewChallengeUnlocked()
        {
            _queue.Enqueue(new NewChallengeUnlocked());
        }

        public void ShowVideoReward(int reward)
        {
            _queue.Enqueue(new VideoRewardToast(reward));
        }

        public void ShowWeeklyReward(int reward)
        {
            _queue.Enqueue(new WeeklyRewardToast(reward));
        }
    }
}
