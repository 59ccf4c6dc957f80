/*
 * Payment outcomes, each tied to a snake_case key. Failed comes first, so an unset PaymentStatus
 * equals Failed.
 */
using BelviRen.Network.Utils;

namespace BelviRen.Payments
{
    public enum PaymentStatus
    {
        [Description("failed")]
        Failed,

        [Description("in_progress")]
        InProgress,

        [Description("canceled")]
        Canceled,

        [Description("completed")]
        Completed,

        [Description("probably_completed")]
        ProbablyCompleted,

        [Description("market_error")]
        MarketError,


    }
}
