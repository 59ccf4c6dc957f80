/*
 * Exposes an activity's result event together with its underlying Android Activity.
 */
using System;
using Android.App;
using Android.Content;

namespace BelviRen.Android
{
	public interface IPaymentActivity
	{
		event Action<int, Result, Intent> HandleActivityResult;

		Activity AndroidActivity { get; }
	}
}
