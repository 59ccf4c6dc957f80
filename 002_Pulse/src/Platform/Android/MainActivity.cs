/*
 * Holds Android activity types: Active and Focused state bits that can be combined (ActiveFocused
 * is both), an activity-result record, and modes for forcing orientation.
 */
using System;
using Android.App;
using Android.Content;

namespace Pulse.Platform.Android
{
	[Flags]
	public enum ActivityState
	{
		Active = 1,
		Focused = 2,
		ActiveFocused = 3
	}
	
	public struct ActivityResult
	{
		public Int32 RequestCode;
		public global::Android.App.Result ResultCode;
		public Intent Data;
	}

	public enum ForceOrientation
	{
		NoForce = 0,
		ForceLandscape = 1,
		ForcePortrait = 2
	}
}
