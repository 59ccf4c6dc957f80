/*
 * Internal exception type that only passes its message on to Exception.
 */
using System;

namespace BelviRen.Common.Social.Exceptions
{
    internal class NegativeDistanceException : Exception
    {
        public NegativeDistanceException(string message) : base(message) 
        {
        }
    }
}
