/*
 * Derives straight from Exception, not from PurchaseException, so a catch for either type never
 * catches the other.
 */
using System;

namespace BelviRen.Payments.Exceptions
{
    public class UserCanceledException : Exception
    {
        public UserCanceledException()
        {
        }
        
        public UserCanceledException(String msg) : base(msg)
        {
        }
        
        public UserCanceledException(String msg, Exception e) : base (msg, e)
        {
            
        }
    }
}
