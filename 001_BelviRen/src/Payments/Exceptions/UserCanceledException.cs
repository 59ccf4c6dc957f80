using System;

namespace BelviRen.Payments.Exceptions
{
    /// <summary>
    /// This exception means that dat jerk closed window with products or clouds or whatever happened.
    /// </summary>
    public class UserCanceledException : Exception
    {
        public UserCanceledException() {}

        public UserCanceledException(string msg) : base(msg) {}

        public UserCanceledException(string msg, Exception e) : base(msg, e) {}
    }
}
