/*
 * Exception subclass that adds nothing to Exception; its three constructors only forward a message
 * and an inner exception to the base.
 */
using System;

namespace BelviRen.Payments.Exceptions
{
    public class PurchaseException : Exception
    {
        public PurchaseException()
        {
        }
        
        public PurchaseException(String msg) : base(msg)
        {
        }

        public PurchaseException(String msg, Exception e) : base (msg, e)
        {
            
        }
    }
}
