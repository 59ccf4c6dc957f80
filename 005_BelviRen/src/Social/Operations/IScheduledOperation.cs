/*
 * Start, Stop and Restart controls for a scheduled operation.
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
