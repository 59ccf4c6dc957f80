/*
 * Gives a ServerException its own BaseApiException subtype so a handler can tell this failure
 * apart by type; it adds nothing else.
 */
using Autofac;
using BelviRen.Communication.ServerModels;
using BelviRen.Communication.UserProgress;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Common;
using BelviRen.Social.Services;

namespace BelviRen.Payments.Exceptions
{
    public class FinishPaymentTransactionException : BaseApiException
    {
        public FinishPaymentTransactionException (ServerException ex) : base (ex) {
        }
    }
}
