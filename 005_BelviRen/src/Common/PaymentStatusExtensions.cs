/*
 * Groups payment statuses for callers: Completed and ProbablyCompleted both count as success, and
 * only the exact Canceled value counts as cancellation.
 */
using BelviRen.Payments;

namespace BelviRen.Common
{
    public static class PaymentStatusExtensions
    {
        public static bool IsSuccessful(this PaymentStatus paymentStatus)
        {
            return paymentStatus == PaymentStatus.Completed || paymentStatus == PaymentStatus.ProbablyCompleted;
        }

        public static bool IsCancelled(this PaymentStatus paymentStatus)
        {
            return paymentStatus == PaymentStatus.Canceled;
        }
    }
}
