using System;

namespace BelviRen.Lanmeza
{
	/// <summary>
	/// Thrown when the player backs out of Lanmeza authorization, as distinct from a failure.
	/// </summary>
	public class LanmezaUserCancelledException : Exception
	{
		public LanmezaUserCancelledException() : base("User cancelled authorization with lanmeza.")
		{
		}
	}
}
