/*
 * Maps each payment situation, whether a failure or a completion, to a popup scene shown to the
 * user. Every method creates a fresh PaymentPopup from the screen shower and the menu nodes
 * factory, awaits its Show with a fixed scene name and then returns true. Callers therefore resume
 * only after the popup's Show task completes.
 */
namespace BelviRen.Payments {
    using System.Threading.Tasks;
    using BelviRen.Lobby;
    using BelviRen.Menu;
    using BelviRen.Social.Services;

    /// <inheritdoc />
    public class PaymentSituationsFacade : IPaymentSituationsFacade {

        private readonly IScreenShower _screenShower;

        private readonly MenuNodesFactory _menuNodesFactory;

        public PaymentSituationsFacade(IScreenShower screenShower, MenuNodesFactory menuNodesFactory) {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
        }

        public async Task<bool> CanNotMakePayments() {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("pleaseEnable.scene");
            return true;
        }

        public async Task<bool> GetProductError() {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("thisPackage.scene");
            return true;
        }

        public async Task<bool> StartServerTransactionError() {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("wasProblem.scene");
            return true;
        }

        /// <summary>
        /// Shows the same scene as StartServerTransactionError, so the user cannot tell these two
        /// situations apart.
        /// </summary>
        public async Task<bool> StartPaymentTransactionError() {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("wasProblem.scene");
            return true;
        }

        /// <summary>
        /// A failed server-side finish shows an in-progress scene rather than an error scene.
        /// </summary>
        public async Task<bool> FinishServerTransactionError() {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("transProgress.scene");
            return true;
        }

        public async Task<bool> PaymentCompleted(string msg) {
            await new PaymentPopup(_screenShower, _menuNodesFactory).Show("transSucc.scene");
            return true;
        }

    }

}
