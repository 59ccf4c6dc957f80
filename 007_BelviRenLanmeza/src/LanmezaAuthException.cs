using System;

namespace BelviRen.Lanmeza
{
    /// <summary>
    /// The messenger gave no token, or its web API refused the one held.
    /// </summary>
    public class LanmezaAuthException : Exception
    {
        public LanmezaAuthException(string message) : base(message)
        {
        }
    }
}
