/*
 * Snapshot of a leaderboard entry for use during a race. Every property is set once from the model
 * in the constructor, and the private setters keep outside code from changing them.
 */
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Social.Network.Api.Common.Dto;
using Pulse.Graphics;

namespace BelviRen.Play.Rivals
{
	public class GameRival
	{
		public BelviRen.Social.Network.Api.Common.Dto.Vehicle VehicleWon { get; private set; }
		public string Name { get; private set; }
		public string SocialId { get; private set; }
		public long Score { get; private set; }
		public int BotId { get; private set; }
		public Texture2D Icon { get; private set; }

		public GameRival(LeaderBoardModel model)
		{
			Name = model.Name;
			SocialId = model.SocialId;
			BotId = model.BotId;
			Score = model.Score;
			Icon = model.Icon;
			VehicleWon = model.VehicleWon;
		}
	}
}
