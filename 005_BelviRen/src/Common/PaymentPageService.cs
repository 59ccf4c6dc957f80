/*
 * Wraps the payment API calls for payment pages and personal offers, stamping each request with
 * the session token read from the session holder at the moment the request is built. The three
 * calls handle failure differently: payment pages come back as a Maybe, offer listing lets
 * exceptions reach the caller, and offer tracking logs any exception and returns null.
 */
#region using
using BelviRen.Social.Network.Api.Common.Dto;

#endregion

namespace BelviRen.Common {
    using System;
    using System.Threading.Tasks;

    using BelviRen.Network;
    using BelviRen.Network.Utils;
    using BelviRen.Social.Network.Api.Payment.Dto;
    using BelviRen.Social.Services;

    using MetroLog;

    /// <inheritdoc />
    public class PaymentPageService : IPaymentPageService {

        private readonly PaymentApiService _paymentApi;

        private readonly ISessionHolder _sessionHolder;

        private static readonly ILogger Log = MetroLog.LogManagerFactory.DefaultLogManager.GetLogger(typeof(PaymentPageService), null);

        public PaymentPageService(PaymentApiService paymentApi, ISessionHolder sessionHolder) {
            _paymentApi = paymentApi;
            _sessionHolder = sessionHolder;
        }

        public async Task<Maybe<PaymentPageResponse>> GetPaymentPages() {
            var request = new PaymentPageRequest { Session = _sessionHolder.SessionToken };
            // MaybeEx.Try turns the call into a Maybe result rather than a bare response, and
            // ConfigureAwait(false) keeps the continuation off the caller's context.
            return await MaybeEx.Try(FuncEx.Make(() => _paymentApi.ListPaymentPages(request))).Do().ConfigureAwait(false);
        }

        public async Task<PersonalOfferResponse> ListPersonalOffers() {
            var request = new PersonalOfferRequest {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
            };
            return await _paymentApi.ListPersonalOffers(request).ConfigureAwait(false);
        }

        /// <summary>
        /// po must not be null, because its fields are read while building the request, outside the
        /// try, so that error still reaches the caller.
        /// </summary>
        public async Task<PersonalOfferResponse> TrackPersonalOfferSafe(PersonalOffer po) {
            var request = new PersonalOfferTrackRequest {
                Session = _sessionHolder.SessionToken,
                Id = po.Id,
                TriggerType = po.TriggerType,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
            };

            PersonalOfferResponse resp;

            try {
                resp = await _paymentApi.TrackPersonalOffer(request).ConfigureAwait(false);
            } catch (Exception ex) {
                Log.Warn("Exception during TrackPersonalOffer", ex);
                resp = null;
            }

            return resp;
        }

    }

}
