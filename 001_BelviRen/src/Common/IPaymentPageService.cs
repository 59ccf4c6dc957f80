/*
 * Asynchronously fetches a PaymentPageResponse, returned wrapped in the Maybe type from
 * BelviRen.Network.
 */
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common
{
    public interface IPaymentPageService
    {
        Task<Maybe<PaymentPageResponse>> GetPaymentPage();
    }
}
