/*
 * Describes one thread by its managed id, synchronization context and task scheduler, plus a
 * parameterless AssignThread.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pulse
{
    public interface IThreadEnvironment
    {
        int ManagedThreadId { get; }
        SynchronizationContext SynchronizationContext { get; }
        TaskScheduler TaskScheduler { get; }

        void AssignThread();
    }
}
