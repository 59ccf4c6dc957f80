/*
 * Payment enums. PaymentSource and PaymentStatus carry Description strings from BelviRen.Utils,
 * while TransactionStatus has none and lists three plain outcomes.
 */
using BelviRen.Utils;

namespace BelviRen.Payments
{
    public enum PaymentSource
    {
        [Description("paymentPage")]
        PaymentPage,
        [Description("personalOffer")]
        PersonalOffer,
        [Description("piggyBank")]
        PiggyBank
    }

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
        /// <summary>
        /// ProbablyCompleted has its own description string, separate from Completed, so code
        /// switching on status sees them as distinct values.
        /// </summary>
        [Description("probably_completed")]
        ProbablyCompleted
    }

    public enum TransactionStatus
    {
        Success,
        Canceled,
        Failed
    }
}
