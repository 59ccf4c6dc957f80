/*
 * Variant of the in-app action registration that forwards every dependency to the base operation
 * and reports video showing as unavailable. Its constructor takes uiExceptionHandlerFacade before
 * topPanel but passes them to the base in the opposite order, so keep the base's parameter order
 * in mind when changing either list.
 */
using BelviRen.Common.InApp;
using BelviRen.Lobby;
using BelviRen.Social;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Common.Social.Operations.InApps
{
    public class RegisterInAppActionsLanmezaOperation : RegisterInAppActionsOperation
    {
        public RegisterInAppActionsLanmezaOperation(IInAppActionRegistrator inAppActionRegistrator, BelviRenGame game, LobbyStage lobbyStage, IOperationExecutor operationExecutor, ISocialConnector socialConnector, IAuthorizationHolder authorizationHolder, IUserInfoHolder userInfoHolder, ConfigProvider config, IUIExceptionHandlerFacade uiExceptionHandlerFacade, TopPanel topPanel) : base(inAppActionRegistrator, game, lobbyStage, operationExecutor, socialConnector, authorizationHolder, userInfoHolder, config, topPanel, uiExceptionHandlerFacade)
        {
        }

        protected override bool IsShowVideoAvailable()
        {
            return false;
        }
    }
}
