/*
 * Shows the loading screen when constructed and hides it on Dispose. The two With methods switch
 * the screen's message on or off and return the same instance, so they chain onto construction.
 */
using System;

namespace BelviRen.Social.Utils
{
	public class LoadingShower : IDisposable
	{
		private readonly ILoadingScreen _loadingScreen;
		private readonly IFoggingScreen _foggingScreen;

		public LoadingShower(ILoadingScreen loadingScreen, IFoggingScreen foggingScreen)
		{
			_loadingScreen = loadingScreen;
			_foggingScreen = foggingScreen;
			_loadingScreen.ShowLoadingScreen();
		}

		public LoadingShower WithWaitingForStoreMsg()
		{
			_loadingScreen.IsMessageEnabled = true;
			return this;
		}

		public LoadingShower WithWaitingMsg()
		{
			_loadingScreen.IsMessageEnabled = false;
			return this;
		}

		public void Dispose()
		{
			_loadingScreen.HideLoadingScreen();
		}
	}
}
