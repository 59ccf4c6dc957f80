/*
 * Frame pulse driven by its caller, who passes a frame id and a frame time.
 */
namespace Pulse
{
    public interface IManualFramePulse : IFramePulse
    {
        void Pulsate(uint frameUid, float frameTime);
    }
}
