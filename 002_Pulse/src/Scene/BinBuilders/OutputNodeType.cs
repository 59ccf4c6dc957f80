using Pulse.Resource.SceneBin;

namespace Pulse.Scene.BinBuilders
{
	/// <summary>
	/// Output kind codes of TextureOutputResource.OutputTypes that SceneBuilder turns into outputs.
	/// </summary>
	public static class OutputNodeType
	{
		public const int TextureRendererNode = TextureOutputResource.TextureRendererOutput;
		public const int MaskNode = TextureOutputResource.MaskModelOutput;
	}
}
