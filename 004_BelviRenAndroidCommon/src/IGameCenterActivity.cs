/*
 * Lets an activity forward its activity results, matching OnActivityResult's parameters, to
 * subscribers.
 */
using System;
using Android.Content;
using Android.App;

namespace BelviRen.Android.Common
{
    public interface IGameCenterActivity
	{
		event Action<int, Result, Intent> HandleActivityResult;
	}
}
