namespace Pulse
{
	/// <summary>
	/// Render pass for current game. 
	/// </summary>
	public class GameRenderPass : AbstractPass
	{
		private readonly Game _game;

		/// <summary>
		/// Runs the game's own Render as one ordered pass.
		/// </summary>
		public GameRenderPass(Game game)
		{
			_game = game;
		}

		public override void Do(GameTime time)
		{
			_game.Render(time);
		}
	}
}
