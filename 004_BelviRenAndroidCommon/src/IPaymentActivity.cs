/*
 * Exposes the Android activity and forwards its activity results to subscribers.
 */
using System;
using Android.App;
using Android.Content;

namespace BelviRen.Android.Common
{
    public interface IPaymentActivity
    {
        Activity AndroidActivity { get; }

        event Action<int, Result, Intent> HandleActivityResult;
    }
}
