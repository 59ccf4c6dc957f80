/*
 * Toasts that add a value to the shared toast node. Each calls the base Apply first so its state
 * is entered, then writes its value into a named text node; the soon variant only shows its state.
 */
using System;
using Pulse.Scene;
using BelviRen.Common.Toasts;

namespace BelviRen.Common.Toasts {

internal class ChallengeRewardToast : Toast {
    readonly int _reward;

    public ChallengeRewardToast(int reward) : base(Type.ChallengeReward) {
        _reward = reward;
    }

    public override void Apply(Node node, AvatarHelper avatar) {
        base.Apply(node, avatar);
        var reward = node.FindById<TextRendererNode>("dimond_challenge_reward");
        // The reward goes through EditedLine, while the contest toast below sets Text directly.
        reward.EditedLine.Text = _reward.ToString();
    }
}
}

namespace BelviRen.Common.Common.Toasts.Contests {

internal class NextContestToast : Toast
{
    readonly String _timeBeforNextContest;

    public NextContestToast(String timeBeforNextContest) : base(Type.NextContest)
    {
        _timeBeforNextContest = timeBeforNextContest;
    }

    public override void Apply(Node node, AvatarHelper avatar)
    {
        base.Apply(node, avatar);
        var reward = node.FindById<TextRendererNode>("wongems1");
        reward.Text = _timeBeforNextContest;
    }
}

internal class NextContestToastSoon : Toast
{
    public NextContestToastSoon() : base(Type.NextContestSoon) { }
}

}
