/*
 * Holds a readable and writable ColorF color.
 */
namespace Pulse.Graphics
{
	public interface IColorOffset
	{
		ColorF Color { get; set; }
	}
}
