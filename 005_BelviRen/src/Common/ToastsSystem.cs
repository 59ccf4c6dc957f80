/*
 * Queues toasts and shows them one at a time on a single toast node. The Show methods only
 * enqueue; Update, called every frame, destroys the current toast once its enter action is done.
 * On a later call, Update dequeues and applies the next toast, so a finished toast and the next
 * one are never on screen together. A brag button on the node is re-enabled for each new toast;
 * when clicked, it lets the current toast react and queues a message-sent toast. All toasts share
 * one avatar helper.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common.Common.Toasts.Contests;
using BelviRen.Common.Portable.Common.Toasts;
using BelviRen.Common.Toasts;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Services;

namespace BelviRen.Common {

public class ToastsSystem
{
    private readonly ISocialConnector _socialConnector;
    private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
    private readonly RivalsHolder _rivalsHolder;
    private AvatarHelper _avatar;
    /// <summary>
    /// First in, first out: toasts appear in the order their Show methods were called.
    /// </summary>
    private readonly Queue<Toast> _queue = new Queue<Toast>();

    private ButtonNode _bragBtn;

    private Toast _current;
    private MessageConfig _messageConfig;

    private Node _node;
    /// <summary>
    /// True while a sending or asking gift toast is queued or showing, so at most one of the two
    /// exists at a time. It is cleared when that toast finishes.
    /// </summary>
    private bool _isSendToastCreated;

    public ToastsSystem(ISocialConnector socialConnector, IScoreBoardSocialInfo scoreBoardSocialInfo, RivalsHolder rivalsHolder, MenuNodesFactory menuNodesFactory, ConfigProvider configProvider) {
        _socialConnector = socialConnector;
        _scoreBoardSocialInfo = scoreBoardSocialInfo;
        _rivalsHolder = rivalsHolder;
        Create(menuNodesFactory, configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription()));
	}

    void Create(MenuNodesFactory menuNodesFactory, MessageConfig messageConfig) {
        _messageConfig = messageConfig;
        _node = menuNodesFactory.CreateToastsNode();
        _bragBtn = _node.FindById<ButtonNode>("bragBtn");
        if (_bragBtn != null) _bragBtn.Clicked += OnBragBtnClicked;
        var avatarPlace = _node.FindById("avatar");
        // The avatar helper is created once and passed to every toast's Apply.
        _avatar = new AvatarHelper(avatarPlace, menuNodesFactory.CreateFriendAvatarNode());
        _avatar.SetState(AvatarHelper.State.Friend2);
    }

    /// <summary>
    /// Only subscribed when the button exists. The button is made untouchable before the toast
    /// handles the click, and Update re-enables it only when the next toast starts.
    /// </summary>
    private void OnBragBtnClicked() {
        if (_current != null) {
            _bragBtn.IsTouchable = false;
            _bragBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
            _current.OnBragBtnClicked();
            MessageSent();
        }
    }

    public void SendEvent(AbstractTouchEvent e) {
        _node.SendEvent(e);
    }

    /// <summary>
    /// Example: toast A, done on frame 1, is destroyed and cleared on that frame; toast B, queued
    /// behind it, is applied on frame 2. The node itself is updated on every call, after the queue
    /// step.
    /// </summary>
    public void Update(GameTime time) {
        if (_current != null) {
            if (_current.IsDone) {
                // Clearing the flag here lets the next gift toast be queued once this one has
                // finished.
                if (_current.ToastType == Toast.Type.AskingGift || _current.ToastType == Toast.Type.SendingGift)
                    _isSendToastCreated = false;

                _current.Destroy(_node);
                _current = null;
            }
        } else if (_queue.Count > 0) {
            var toast = _queue.Dequeue();
            toast.Apply(_node, _avatar);
            _current = toast;
            if (_bragBtn != null) {
                _bragBtn.IsTouchable = true;
                _bragBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
            }
        }
        _node.Update(time);
    }

    public void Draw(GameTime time, Batcher batcher) {
        _node.Draw(time, batcher);
    }

    public void ShowGotLife(double? gifts) {
        _queue.Enqueue(new GiftToast(gifts));
    }

    public void ShowHighScore(int score) {
        _queue.Enqueue(new Toast(Toast.Type.HightScore));
    }

    public void ShowSedingGift() {
        if (!_isSendToastCreated) {
            _queue.Enqueue(new Toast(Toast.Type.SendingGift));
            _isSendToastCreated = true;
        }
    }

    public void ShowAskingGift() {
        if (!_isSendToastCreated) {
            _queue.Enqueue(new Toast(Toast.Type.AskingGift));
            _isSendToastCreated = true;
        }
    }

    public void ShowFbReward(int count) {
        _queue.Enqueue(new FacebookRewardToast(count));
    }

    public void ShowLevelRewardCoins(int coins) {
        _queue.Enqueue(new LevelRewardCoins(coins));       
    }

    public void ShowLevelRewardGems(int gems) {
        _queue.Enqueue(new LevelRewardGems(gems));  
    }

    /// <summary>
    /// Only bot 0 in the NotBragged state gets the brag variant, which carries the social services
    /// and message config; every other case gets the plain toast.
    /// </summary>
    public void ShowRivalReward(int gems, int botId, string socialId, Rival.BraggedState braggedState, Texture2D avatar) {
        if (botId == 0 && braggedState == Rival.BraggedState.NotBragged) {
            _queue.Enqueue(new RivalRewardToastBrag(_socialConnector, _rivalsHolder, _scoreBoardSocialInfo, gems, botId, socialId, avatar, _messageConfig));
        } else {
            _queue.Enqueue(new RivalRewardToast(gems, botId, avatar));
        }
    }

    /// <summary>
    /// Bot 0 always gets the brag variant here, whatever its brag state.
    /// </summary>
    public void ShowRivalCollected(int botId, string socialId, Texture2D icon) {
        if (botId == 0) {
            _queue.Enqueue(new RivalRewardCollectedBrag(_socialConnector, _rivalsHolder, _scoreBoardSocialInfo, botId, socialId, icon, _messageConfig));
        } else {
            _queue.Enqueue(new RivalRewardCollected(botId, socialId, icon));
        }
    }

    public void ShowMissionCompleted(string description) {
        _queue.Enqueue(new MissionCompleteToast(description));
    }

    public void ShowChallengeCompleted() {
        _queue.Enqueue(new Toast(Toast.Type.ChallengeCompleted));
    }

    /// <summary>
    /// Returns the queued toast so the caller can poll IsDone.
    /// </summary>
    public Toast ShowChallengeReward(int reward) {
        var toast = new ChallengeRewardToast(reward);
        _queue.Enqueue(toast);
        return toast;
    }

    public void ShowNextContestToast(string left)
    {
        _queue.Enqueue(new NextContestToast(left));
    }

    public void ShowNextContestToastSoon()
    {
        _queue.Enqueue(new NextContestToastSoon());
    }

    public void ShowSpin2WinReward(string msg)
    {
        _queue.Enqueue(new Spin2WinRewardToast(msg));
    }

    /// <summary>
    /// Also called by the brag button handler after a brag click.
    /// </summary>
    public void MessageSent() {
        _queue.Enqueue(new MessageSentToast());
    }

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

    public void ShowNewChallengeUnlocked() {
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
