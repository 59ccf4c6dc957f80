/*
 * Binds LeaderBoardModel entries to cached RewardItemView rows, adding nothing to the base
 * binding.
 */
using BelviRen.Common.MVC;
using BelviRen.Lobby.LeaderBoard;

namespace BelviRen.Lobby.WeeklyReward
{
	class RewardScrollBinding : CachedScrollBindingBase <LeaderBoardModel, RewardItemView>
	{
		public RewardScrollBinding (IChildViewCreator <RewardItemView> childProvider) : base (childProvider)
		{
		}
	}
}
