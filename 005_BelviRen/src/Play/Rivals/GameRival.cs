/*
 * A snapshot of one leaderboard entry used as an in-race rival. The constructor takes its values
 * from the model, and private setters keep them fixed afterwards.
 */
using Pulse.Graphics;
using Pulse.Scene;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Social.Network.Api.Common.Dto;


namespace BelviRen.Play.Rivals
{
	public class GameRival
	{
		public GameRival(LeaderBoardModel model)
		{
			Name = model.Name;
			SocialId = model.SocialId;
			BotId = model.BotId;
			Score = model.Score;
			Icon = model.Icon;
			VehicleWon = model.VehicleWon;
		}

		public BelviRen.Social.Network.Api.Common.Dto.Vehicle VehicleWon
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			private set;
		}

		public string SocialId
		{
			get;
			private set;
		}

		public long Score
		{
			get;
			private set;
		}

		/// <summary>
		/// PowerupManager treats a positive BotId as a bot rival and any other value as a player
		/// rival.
		/// </summary>
		public int BotId
		{
			get;
			private set;
		}

		public Texture2D Icon
		{
			get; 
			private set;
		}
		
	}
}
