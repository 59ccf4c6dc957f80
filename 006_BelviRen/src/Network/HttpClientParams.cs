/*
 * Holds HTTP client settings: a fixed one-minute timeout, a proxy string, and a volatile proxy
 * switch readable across threads without locking.
 */
#region Usings
using System;
#endregion

namespace BelviRen.Network
{
    public class HttpClientParams
    {
        private volatile bool _useProxy;

        #region Properties
        public TimeSpan TimeOut
        {
            get { return TimeSpan.FromMinutes(1); }
        }

        public string Proxy { get; set; }

        public bool UseProxy
        {
            get { return _useProxy; }
            set { _useProxy = value; }
        }
        #endregion
    }
}
