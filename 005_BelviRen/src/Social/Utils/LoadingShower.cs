/*
 * Ties the loading screen's visibility to an object's lifetime: construction shows the screen and
 * Dispose hides it. A null screen turns every call into a no-op. The With methods set the message
 * flag and return the same shower, so they can be chained after StartShowing inside a using
 * statement.
 */
using System;

namespace BelviRen.Social.Utils
{
    public class LoadingShower : IDisposable
    {
        private readonly ILoadingScreen _loadingScreen;
     
        public LoadingShower(ILoadingScreen loadingScreen)
        {
            _loadingScreen = loadingScreen;

            if (_loadingScreen != null)
            {
                _loadingScreen.ShowLoadingScreen();
            }
        }

        /// <summary>
        /// Turns the screen's message on. WithWaitingMsg below turns it off.
        /// </summary>
        public LoadingShower WithWaitingForStoreMsg()
        {
            if (_loadingScreen != null)
            {
                _loadingScreen.IsMessageEnabled = true;
            }

            return this;
        }

        public LoadingShower WithWaitingMsg()
        {
            if (_loadingScreen != null)
            {
                _loadingScreen.IsMessageEnabled = false;
            }

            return this;
        }

        public void Dispose()
        {
            if (_loadingScreen != null)
            {
                _loadingScreen.HideLoadingScreen();
            }
        }
    }
}

namespace BelviRen.Social.Utils
{
    public static class LoadingScreenEx
    {
        /// <summary>
        /// Shows the loading screen until the returned shower is disposed.
        /// </summary>
        public static LoadingShower StartShowing(this ILoadingScreen loadingScreen)
        {
            return new LoadingShower(loadingScreen);
        }
    }
}
