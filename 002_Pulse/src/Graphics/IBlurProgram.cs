/*
 * Blur program with write-only replace parameters and a write-only blur size.
 */
namespace Pulse.Graphics
{
    public interface IBlurProgram : IProgram
    {
        BlurReplaceParameters BlurReplaceParameters { set; }
        Vector2D BlurSize { set; }
    }
}
