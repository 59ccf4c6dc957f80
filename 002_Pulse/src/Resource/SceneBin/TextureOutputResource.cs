/*
 * Output kinds as consecutive int constants 0 to 5; OutputTypes and OutputNodeIndices are two int
 * arrays kept beside a uint target renderer node index.
 */
namespace Pulse.Resource.SceneBin
{
	public struct TextureOutputResource
	{
		public const int TextureRendererOutput = 0;

		public const int MaskModelOutput = 1;

		public const int BlurOutput = 2;

		public const int GlowOutput = 3;

		public const int MeshOutput = 4;

		public const int SkinnedMeshOutput = 5;

		public uint TargetRendererNodeIndex;

		public int[] OutputTypes;

		public int[] OutputNodeIndices;
	}
}
