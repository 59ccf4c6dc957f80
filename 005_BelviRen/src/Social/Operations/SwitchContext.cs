/*
 * Makes an IThreadEnvironment awaitable: the GetAwaiter extension wraps it in a ContextAwaiter,
 * whose IsCompleted the await checks first; when it is false, OnCompleted posts the rest of the
 * method to the environment's synchronization context, and GetResult returns nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Pulse;

namespace BelviRen.Social.Operations
{
    /// <summary>
    /// Awaiting a thread environment continues on its thread: at once when already there, otherwise
    /// through the environment's synchronization context.
    /// </summary>
    public static class SwitchContext
    {
        public static ContextAwaiter GetAwaiter(this IThreadEnvironment environment)
        {
            return new ContextAwaiter(environment);
        }

        public struct ContextAwaiter : INotifyCompletion
        {
            private readonly IThreadEnvironment _environment;

            public ContextAwaiter(IThreadEnvironment environment)
            {
                _environment = environment;
            }

            public bool IsCompleted
            {
                // Threads are compared by managed thread id, so an await made on the environment's
                // own thread goes on synchronously with no post.
                get { return Thread.CurrentThread.ManagedThreadId == _environment.ManagedThreadId; }
            }

            public ContextAwaiter GetAwaiter()
            {
                return this;
            }

            public void OnCompleted(Action continuation)
            {
                _environment.SynchronizationContext.Post(state => continuation(), null);
            }

            public void GetResult()
            {
            }
        }
    }
}
