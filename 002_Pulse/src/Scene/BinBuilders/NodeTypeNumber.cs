namespace Pulse.Scene.BinBuilders
{
	/// <summary>
	/// Node type codes of a binary scene; the same codes index the build functions of NodeBuilder,
	/// so the two tables agree. Count is one greater than the highest code.
	/// </summary>
	public static class NodeTypeNumber
	{
		public const int SimpleSoundNode = 0x01;
		public const int StreamingSoundNode = 0x02;
		public const int SpriteNode = 0x05;
		public const int TileNode = 0x06;
		public const int NinePatchNode = 0x07;
		public const int TextureRendererNode = 0x08;
		public const int VideoSpriteNode = 0x09;
		public const int BitmapTextNode = 0x0a;
		public const int TTFTextNode = 0x0b;
		public const int MultilineBitmapTextNode = 0x0c;
		public const int MultilineTtfTextNode = 0x0d;
		public const int EmotionParticleNode = 0x0e;
		public const int Node = 0x10;
		public const int ScreenAlignmentNode = 0x12;
		public const int ColorCorrectionNode = 0x18;
		public const int MaskNode = 0x19;
		public const int RenderTargetNode = 0x1c;
		public const int BlurNode = 0x1d;
		public const int GlowNode = 0x1e;
		public const int ButtonNode = 0x21;
		/// <summary>
		/// The second button type; NodeBuilder builds a CheckBoxNode for this code.
		/// </summary>
		public const int ImageButtonNode = 0x22;
		public const int TtfTextEditNode = 0x23;
		public const int BitmapTextEditNode = 0x24;
		public const int ProgressBarNode = 0x26;

		public const int Count = 0x27;
	}
}
