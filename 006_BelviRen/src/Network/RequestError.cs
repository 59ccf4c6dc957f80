/*
 * Error part of a reply envelope, made of an integer code and a message.
 */
using System;

namespace BelviRen.Network
{
    public sealed class RequestError
    {
        public int Code { get; set; }
        public String Message { get; set; }
    }
}
