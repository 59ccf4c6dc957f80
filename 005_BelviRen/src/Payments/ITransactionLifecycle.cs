/*
 * Events for each purchase stage: start, product received, server transaction, native transaction
 * and finish. Every stage after start carries a TransactionStatus and an IProduct. Recovery
 * reports a FinishPurchseResult.
 */
using System;

namespace BelviRen.Payments
{
    public interface ITransactionLifecycle
    {
        event Action OnStartPurchase;

        event Action<TransactionStatus, IProduct> OnProductReceived;

        event Action<TransactionStatus, IProduct> OnServerTransactionReceived;

        event Action<TransactionStatus, IProduct> OnNativeTransactionReceived;

        event Action<TransactionStatus, IProduct> OnFinishPurchase;

        event Action<FinishPurchseResult> OnRecoveryFinished;
    }
}
