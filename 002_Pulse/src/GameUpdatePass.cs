namespace Pulse
{
	/// <summary>
	/// A updating pass to game itself.
	/// </summary>
	public class GameUpdatePass : AbstractPass
	{
		private readonly Game _game;

		/// <summary>
		/// Runs the game's own Update as one ordered pass.
		/// </summary>
		public GameUpdatePass(Game game)
		{
			_game = game;
		}

		public override void Do(GameTime time)
		{
			_game.Update(time);
		}
	}
}
