/*
 * Exposes whether a flow is currently running.
 */
namespace BelviRen.Common.InApp
{
    public interface IFlowRunner
    {
        bool IsFlowRunning { get; }
    }
}
