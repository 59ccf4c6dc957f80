/*
 * Defines the loaded form of a scene node. It holds a numbering of node kinds, a reference to the
 * node's type, and arrays of property indices and values, and a container subtype adds integer
 * child entries.
 */
namespace Pulse.Resource.SceneBin
{
	public class NodeResource
	{
		/// <summary>
		/// Node kind ids run from 0 to 38, and 15 has no constant.
		/// </summary>
		public const int AbstractNode = 0;
		public const int SoundNode = 1;
		public const int StreamingNode = 2;
		public const int MeshNode = 3;
		public const int SkinnerNode = 4;
		public const int SpriteNode = 5;
		public const int TileNode = 6;
		public const int NinePatchNode = 7;
		public const int TextureRendererNode = 8;
		public const int VideoSpriteNode = 9;
		public const int BitmapTextNode = 10;
		public const int TtfTextNode = 11;
		public const int MultilineBitmapTextNode = 12;
		public const int MultilineTtfTextNode = 13;
		public const int ParticleNode = 14;
		public const int ContainerNode = 16;
		public const int ControlNode = 17;
		public const int ScreenAlignmentNode = 18;
		public const int CullingNode = 19;
		public const int SoundModelNode = 20;
		public const int AttitudeNode = 21;
		public const int ParallaxNode = 22;
		public const int RenderStateNode = 23;
		public const int ColorCorrectionNode = 24;
		public const int MaskTextureNode = 25;
		public const int MaskTextureSheetNode = 26;
		public const int MaskVideoFrameNode = 27;
		public const int RenderTargetNode = 28;
		public const int BlurNode = 29;
		public const int GlowNode = 30;
		public const int WidgetNode = 31;
		public const int TextureNode = 32;
		public const int ButtonNode = 33;
		public const int CheckBox = 34;
		public const int TtfTextEdit = 35;
		public const int BitmapTextEdit = 36;
		public const int BoneNode = 37;
		public const int ProgressNode = 38;
		/// <summary>
		/// One past the highest kind id, usable to size tables indexed by kind.
		/// </summary>
		public const int NodeTypesCount = 39;

		public NodeTypeResource NodeType;
		/// <summary>
		/// Kept as two separate arrays; nothing in this class keeps their lengths equal.
		/// </summary>
		public int[] PropertiesIndices;
		public object[] PropertiesValue;
	}

	public class ContainerResource : NodeResource
	{
		/// <summary>
		/// Child entries as integers; only the container subtype carries them.
		/// </summary>
		public int[] Children;
	}
}
