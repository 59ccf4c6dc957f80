/*
 * Exposes two read-only session tokens and an argument-free SessionChanged event.
 */
using System;

namespace BelviRen.Social.Services
{
    public interface ISessionHolder
    {
        string SessionToken { get; }

        string LanmezaSessionToken { get; }

        event Action SessionChanged;
    }
}
