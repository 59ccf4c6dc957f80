/*
 * Shows the fogging screen when constructed and hides it on Dispose, so a using block bounds it.
 */
using System;

namespace BelviRen.Social.Utils
{
	public class FoggingShower : IDisposable
	{
		private readonly IFoggingScreen _foggingScreen;

		public FoggingShower(IFoggingScreen foggingScreen)
		{
			_foggingScreen = foggingScreen;
			_foggingScreen.ShowFogging();
		}

		public void Dispose()
		{
			_foggingScreen.HideFogging();
		}
	}
}
