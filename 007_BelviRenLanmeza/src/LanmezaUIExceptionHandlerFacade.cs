/*
 * Runs async work supplied by the caller and turns its outcome into popups. If the work fails, the
 * lobby connection-lost popup is shown and the exception does not propagate. A message send result
 * chooses between a sent popup and a failed popup. Each method awaits the popup's Show task, so it
 * completes only after that popup is closed.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Lanmeza
{
    public class LanmezaUIExceptionHandlerFacade : IUIExceptionHandlerFacade
    {
        private readonly ILoadingScreen _loadingScreen;
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;

        public LanmezaUIExceptionHandlerFacade(MenuNodesFactory menuNodesFactory,
                                              ILoadingScreen loadingScreen,
                                              IScreenShower screenShower)
        {
            _loadingScreen = loadingScreen;
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
        }

        public async Task ConnectionLostPopup(Func<Task> taskFactory)
        {
            // Disposed on both paths before any popup is awaited, so it does not stay up behind
            // the connection-lost popup.
            var loadingShower = new LoadingShower(_loadingScreen);
            try
            {
                await taskFactory();
                loadingShower.Dispose();
            }
            catch (Exception)
            {
                loadingShower.Dispose();
                await new BelviRen.Lobby.ConnectionLostPopup(_screenShower, _menuNodesFactory).Show();
            }
        }

        /// <summary>
        /// Any exception, including one thrown while showing a result popup, is swallowed once the
        /// connection-lost popup closes. The caller then gets a newly constructed MessageSentResult
        /// instead of the task's result.
        /// </summary>
        public async Task<MessageSentResult> MessagesHandler(Func<Task<MessageSentResult>> taskFactory)
        {
            try
            {
                var invitationResult = await taskFactory();
                if (invitationResult.Success)
                {
                    await new MessageSentPopup(_screenShower, _menuNodesFactory).Show();
                }
                else
                {
                    await new InvitaionFailedPopup(_screenShower, _menuNodesFactory).Show();
                }

                return invitationResult;
            }
            catch (Exception)
            {
                await new BelviRen.Lobby.ConnectionLostPopup(_screenShower, _menuNodesFactory).Show();
            }
            return new MessageSentResult();
        }
    }
}
