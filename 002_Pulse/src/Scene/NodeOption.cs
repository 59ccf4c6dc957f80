/*
 * Pairs a Mode with a Transparent flag; Normal is transparent.
 */
namespace Pulse.Scene
{
	public struct NodeOption
	{
		public static readonly NodeOption Normal = new NodeOption { Mode = Mode.Normal, Transparent = true };

		public Mode Mode;
		public bool Transparent;
	}
}
