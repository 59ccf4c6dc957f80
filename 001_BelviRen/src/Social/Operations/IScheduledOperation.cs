/*
 * An operation that can be started, stopped and restarted.
 */
namespace BelviRen.Social.Operations
{
    public interface IScheduledOperation
    {
        void Start();
        void Stop();
        void Restart();
    }
}
