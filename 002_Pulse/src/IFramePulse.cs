/*
 * Raises a per-frame event carrying a float and has a settable time scale.
 */
using System;
namespace Pulse
{
    public interface IFramePulse
    {
        event Action<float> FramePulsate;

        float TimeScale { get; set; }
    }
}
