using System;
using System.Threading.Tasks;
using BelviRen.Localization;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Network.Api.Common;
using BelviRen.Social.Services;

namespace BelviRen.Payments
{
    /// <summary>
    /// Most PaymentService methods may end up in IScreenShower.
    /// If you don't want to introduce one more dialog type,
    /// use this helper service.
    /// Most of these methods are made for printing information to players,
    /// and should be localized.
    /// </summary>
    public class PaymentSituationsFacade : IPaymentSituationsFacade
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;

        public PaymentSituationsFacade(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
        }

        /// <summary>
        /// Each method opens a new popup for one scene and always returns true once it closes.
        /// </summary>
        public async Task<bool> CanNotMakePayments()
        {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("pleaseEnable.scene");
            return true;
        }

        public async Task<bool> GetProductError()
        {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("thisPackage.scene");
            return true;
        }

        public async Task<bool> StartServerTransactionError()
        {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("wasProblem.scene");
            return true;
        }

        /// <summary>
        /// Shows the same scene as StartServerTransactionError, so players cannot tell the two
        /// failures apart.
        /// </summary>
        public async Task<bool> StartPaymentTransactionError()
        {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("wasProblem.scene");
            return true;
        }

        public async Task<bool> FinishServerTransactionError()
        {
            // A finish failure is shown with the in-progress scene, not the generic problem scene.
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("transProgress.scene");
            return true;
        }

        /// <summary>
        /// msg is not shown; the popup comes only from the scene file.
        /// </summary>
        public async Task<bool> PaymentCompleted(string msg)
        {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("transSucc.scene");
            return true;
        }
    }
}
