/*
 * Declares a purchase exception base with the three usual Exception constructors, plus a
 * ProductRequestException subtype that takes only a message.
 */
using System;
using Autofac;
using BelviRen.Communication.ServerModels;
using BelviRen.Communication.UserProgress;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Common;
using BelviRen.Social.Services;

namespace BelviRen.Payments.Exceptions
{
    /// <summary>
    /// Base exception type for orchestrating common error handling.
    /// </summary>
    public class PurchaseException : Exception
    {
        public PurchaseException() {}

        public PurchaseException(string msg) : base(msg) {}

        public PurchaseException(string msg, Exception e) : base(msg, e) {}
    }

    /// <summary>
    /// Deriving from PurchaseException lets a handler for the base type catch this too.
    /// </summary>
    public class ProductRequestException : PurchaseException
    {
        public ProductRequestException(string msg) : base(msg) {}
    }
}
