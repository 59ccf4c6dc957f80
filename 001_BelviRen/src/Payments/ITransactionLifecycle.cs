/*
 * Purchase events: a start signal; product, server transaction, native transaction and finish
 * stages, each carrying a TransactionStatus and an IProduct; and a recovery-finished result.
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
