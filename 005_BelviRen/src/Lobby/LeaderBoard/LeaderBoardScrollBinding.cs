/*
 * Binds LeaderBoardModel rows to LeaderBoardItemView instances, with views supplied by the given
 * child creator.
 */
using BelviRen.Common.CachedTable;
using Pulse.MVC;
using BelviRen.Common.MVC;

namespace BelviRen.Lobby.LeaderBoard
{
	internal class LeaderBoardScrollBinding : CachedDataViewBinding<LeaderBoardModel, LeaderBoardItemView>
	{
		public LeaderBoardScrollBinding(IChildViewCreator<LeaderBoardItemView> childProvider) : base(childProvider)
		{
		}
	}
}
