using BelviRen.Payments;

namespace BelviRen.Common
{
    public static class PaymentStatusExtensions
    {
        public static bool IsSuccessful(this PaymentStatus paymentStatus)
        {
            return paymentStatus == PaymentStatus.Completed || paymentStatus == PaymentStatus.ProbablyCompleted;
        }
    }
}
