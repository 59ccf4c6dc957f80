/*
 * Three modes with implicit values: Keep is 0, Fit 1 and AutoSize 2.
 */
namespace Pulse.Scene
{
	public enum SizeMode
	{
		Keep,
		Fit,
		AutoSize
	}
}
