/*
 * Shows the fogging screen on construction and hides it on Dispose, so a using block keeps the fog
 * visible for exactly the block's scope.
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
