/*
 * Ways to combine a texture with color: add, modulate, blend, replace or keep.
 */
namespace Pulse.Graphics
{
	public enum TextureFunction
	{
		Add,
		Modulate,
		Blend,
		Replace,
		Keep
	}
}
