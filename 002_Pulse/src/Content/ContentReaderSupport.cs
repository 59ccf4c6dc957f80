using Pulse.Media;
using Pulse.Platform;

namespace Pulse.Content
{
	/// <summary>
	/// Content reader support
	/// </summary>
	public class ContentReaderSupport
	{
		/// <summary>
		/// Content manager
		/// </summary>
		public IContentManager ContentManager;

		/// <summary>
		/// Media providers
		/// </summary>
		public MediaProviders MediaProviders;

		/// <summary>
		/// Type readers manager
		/// </summary>
		public IContentTypeReaderManager TypeReaderManager;

		/// <summary>
		/// The game
		/// </summary>
		public readonly Game Game;

		/// <summary>
		/// Platform
		/// </summary>
		public readonly IPlatform Platform;

		public ContentReaderSupport(Game game, IContentManager manager, IContentTypeReaderManager typeReaderManager)
		{
			ContentManager = manager;
			Game = game;
			Platform = game.Platform;
			MediaProviders = game.MediaProviders;
			TypeReaderManager = typeReaderManager;
		}
	}
}
