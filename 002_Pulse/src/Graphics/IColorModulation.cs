/*
 * Holds a readable and writable TextureFunction.
 */
namespace Pulse.Graphics
{
	public interface IColorModulation
	{
		TextureFunction TextureFunction { get; set; }
	}
}
