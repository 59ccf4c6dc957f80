// Part of the Mono.Android stand-in: the table that maps each handle that this process hands out
// to the managed peer holding it (the Java VM's part, which is not here).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime
{
	internal static class PeerTable
	{
		private static readonly Dictionary<IntPtr, WeakReference<IJavaObject>> Peers = new Dictionary<IntPtr, WeakReference<IJavaObject>>();
		private static long _lastHandle;

		public static IntPtr NewHandle()
		{
			return new IntPtr(Interlocked.Increment(ref _lastHandle));
		}

		public static void Move(IJavaObject peer, IntPtr oldHandle, IntPtr newHandle)
		{
			lock (Peers)
			{
				if (oldHandle != IntPtr.Zero)
				{
					Peers.Remove(oldHandle);
				}
				if (newHandle != IntPtr.Zero)
				{
					Peers[newHandle] = new WeakReference<IJavaObject>(peer);
				}
			}
		}

		public static IJavaObject PeerOf(IntPtr handle)
		{
			lock (Peers)
			{
				WeakReference<IJavaObject> peer;
				IJavaObject target;
				return Peers.TryGetValue(handle, out peer) && peer.TryGetTarget(out target) ? target : null;
			}
		}
	}
}
