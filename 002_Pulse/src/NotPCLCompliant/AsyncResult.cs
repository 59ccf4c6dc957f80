namespace Pulse.NotPCLCompliant
{
    using System;
    using System.Threading;

    /// <summary>
    ///     Result of a call posted by SynchronizingObject.BeginInvoke: AsyncState carries the return
    ///     value, and the wait handle is set when IsCompleted becomes true.
    /// </summary>
    internal sealed class AsyncResult : IAsyncResult
    {
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
        private volatile bool _isCompleted;

        public object AsyncState { get; set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
            set
            {
                _isCompleted = value;
                if (value)
                    _waitHandle.Set();
            }
        }
    }
}
