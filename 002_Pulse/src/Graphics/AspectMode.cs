/*
 * Two ways to fit content to a different aspect ratio: letterbox or pan-and-scan.
 */
namespace Pulse.Graphics
{
    public enum AspectMode
    {
        LetterBox,
        PanScan
    }
}
