/*
 * Binds LeaderBoardModel rows to cached LeaderBoardItemView items, adding nothing to the base
 * binding.
 */
using BelviRen.Common.MVC;

namespace BelviRen.Lobby.LeaderBoard
{
    class LeaderBoardScrollBinding : CachedScrollBindingBase<LeaderBoardModel, LeaderBoardItemView>
    {
        public LeaderBoardScrollBinding(IChildViewCreator<LeaderBoardItemView> childProvider) : base(childProvider)
        {
        }
    }
}
