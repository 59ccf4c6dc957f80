/*
 * A BaseApiException subtype wrapping a ServerException; only its type distinguishes it, as it
 * adds no fields or behavior.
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
    public class VerifyTransactionLaterException : BaseApiException
    {
        public VerifyTransactionLaterException (ServerException ex) : base (ex) {
        }
    }
}
