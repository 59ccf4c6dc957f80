using Pulse.Content;
using Pulse.Graphics.Batching;
using Pulse.Renderers;

namespace Pulse.Components
{

	/// <summary>
	/// Splash class
	/// </summary>
	public class Splash : GameComponent
	{
		readonly IContentManager _contentManager;

		private readonly string _splashName;

		/// <summary>
		/// Render class
		/// </summary>
		public readonly TextureRenderer TextureRenderer;

		/// <summary>
		/// Splash position
		/// </summary>
		public Vector2D Position;

		/// <summary>
		/// Splash name
		/// </summary>
		public string SplashName;

		/// <summary>
		/// Creates an instance of Splash
		/// </summary>
		/// <param name="game">Game class</param>
		/// <param name="contentManager">Content manager</param>
		/// <param name="splashName">Name of the splash content</param>
		public Splash(Game game, IContentManager contentManager, string splashName) : base(game)
		{
			_splashName = splashName;
			_contentManager = contentManager;

			TextureRenderer = new TextureRenderer();
			// Fit keeps the image aspect while filling the projection size.
			TextureRenderer.StretchMode = StretchMode.Fit;

			// The splash covers the parallel projection area as it is at construction time; later
			// projection changes are not picked up.
			var projection = GraphicsDevice.ProjectionState.Description.ParallelProjection;
			Position.X = projection.X;
			Position.Y = projection.Y;
			TextureRenderer.Size.Width = (int) projection.Width;
			TextureRenderer.Size.Height = (int) projection.Height;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Without a splash name no texture is set and drawing has nothing to show.
			if (!string.IsNullOrEmpty(_splashName))
				TextureRenderer.Texture = _contentManager.Load<Graphics.Texture2D>(_splashName);
		}

		/// <summary>
		/// Draws sprite immediatedly
		/// </summary>
		public void DrawImmediately()
		{
			// Draws outside the normal frame loop and presents at once, so the splash shows before
			// the game starts updating.
			RenderSupport.Batcher.Begin();
			TextureRenderer.Draw(Position, Vector2D.Zero, Matrix2D.Identity, Color.White, RenderSupport.Batcher.UseQuadBatcher());
			RenderSupport.Batcher.End();
			Game.GameView.SwapBuffers();
		}

		public override void Draw(GameTime time, Batcher batcher)
		{
			// Null entries push no specific states, so whatever is current is used.
			batcher.PushStates(null, null, null, null, null, null);
			TextureRenderer.Draw(Position, Vector2D.Zero, Matrix2D.Identity, Color.White, batcher.UseQuadBatcher());
			batcher.PopStates();
		}
	}
}
