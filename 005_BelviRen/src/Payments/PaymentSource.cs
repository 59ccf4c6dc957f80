/*
 * Where a payment starts, each source tied to a Description key.
 */
using BelviRen.Network.Utils;

namespace BelviRen.Payments
{
    public enum PaymentSource
    {
        [Description ("paymentPage")]
        PaymentPage,

        [Description ("personalOffer")]
        PersonalOffer,

        /// <summary>
        /// Three members share the paymentPage key, so that key alone cannot tell PaymentPage,
        /// LivesPaymentPage and BuyCurrencyPage apart.
        /// </summary>
        [Description ("paymentPage")]
        LivesPaymentPage,

        [Description ("paymentPage")]
        BuyCurrencyPage,

        [Description ("gasStation")]
        GasStation
    }
}
