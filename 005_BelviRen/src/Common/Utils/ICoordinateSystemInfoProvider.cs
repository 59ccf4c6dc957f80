/*
 * Computes a coordinate system as a RectangleF and exposes its height and width as integers.
 */
using Pulse;

namespace BelviRen.Common.Utils
{
    public interface ICoordinateSystemInfoProvider
    {
        RectangleF CalculateCoordinateSystem();

        int CoordinateSystemHeight { get; }

        int CoordinateSystemWidth { get; }
    }
}
