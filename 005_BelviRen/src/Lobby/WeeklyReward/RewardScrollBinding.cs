/*
 * Binds LeaderBoardModel items to rows of type TView through CachedScrollBindingBase and adds
 * nothing besides passing on the child view creator.
 */
using BelviRen.Common.MVC;
using BelviRen.Lobby.LeaderBoard;

using Pulse.Scene;
using Pulse.MVC;

namespace BelviRen.Lobby.WeeklyReward {

	class RewardScrollBinding<TView> : CachedScrollBindingBase<LeaderBoardModel, TView> where TView : Node, IScrollItem<LeaderBoardModel> 
	{
		public RewardScrollBinding (IChildViewCreator<TView> childProvider) : base (childProvider)
		{
		}
	}
}
