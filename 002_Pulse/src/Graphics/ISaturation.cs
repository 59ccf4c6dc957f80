/*
 * Holds a readable and writable saturation scale.
 */
namespace Pulse.Graphics
{
	public interface ISaturation
	{
		float SaturationScale { get; set; }
	}
}
