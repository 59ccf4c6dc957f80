/*
 * Seven preset blend settings are kept as static readonly values of this plain struct, ready to
 * pass to the BlendState constructor, which stores one as its Description. Every preset sets all
 * eight fields, and the blended result is the source times its factor, combined by the blend
 * function with the destination times its factor.
 */
namespace Pulse.Graphics.States
{
	public struct BlendDescription : IGraphicsResourceDescription
	{
		public bool Enable;
		public BlendFunction BlendFunction;
		public BlendFunction BlendAlphaFunction;
		public BlendFactor SourceBlendFactor;
		public BlendFactor SourceAlphaBlendFactor;
		public BlendFactor DestinationBlendFactor;
		public BlendFactor DestinationAlphaBlendFactor;
		public ColorWriteMask ColorWriteMask;

		/// <summary>
		/// Source factor One suits colors already multiplied by alpha: with source alpha 0.25,
		/// source red 0.2 and destination red 0.8, the result is 0.2 + 0.8 × 0.75 = 0.8.
		/// </summary>
		public static readonly BlendDescription AlphaBlend = new BlendDescription()
		{
			Enable = true,
			BlendFunction = BlendFunction.Add,
			BlendAlphaFunction = BlendFunction.Add,
			SourceBlendFactor = BlendFactor.One,
			SourceAlphaBlendFactor = BlendFactor.One,
			DestinationBlendFactor = BlendFactor.InverseSourceAlpha,
			DestinationAlphaBlendFactor = BlendFactor.InverseSourceAlpha,
			ColorWriteMask = ColorWriteMask.All
		};

		/// <summary>
		/// The source is scaled by its own alpha first, so with straight source red 0.8, alpha 0.25
		/// and destination red 0.8, the result is 0.8 × 0.25 + 0.8 × 0.75 = 0.8.
		/// </summary>
		public static readonly BlendDescription NonPremultAlphaBlend = new BlendDescription()
		{
			Enable = true,
			BlendFunction = BlendFunction.Add,
			BlendAlphaFunction = BlendFunction.Add,
			SourceBlendFactor = BlendFactor.SourceAlpha,
			SourceAlphaBlendFactor = BlendFactor.SourceAlpha,
			DestinationBlendFactor = BlendFactor.InverseSourceAlpha,
			DestinationAlphaBlendFactor = BlendFactor.InverseSourceAlpha,
			ColorWriteMask = ColorWriteMask.All
		};

		/// <summary>
		/// Both factors are One, so source and destination colors are simply summed.
		/// </summary>
		public static readonly BlendDescription AdditiveBlend = new BlendDescription()
		{
			Enable = true,
			BlendFunction = BlendFunction.Add,
			BlendAlphaFunction = BlendFunction.Add,
			SourceBlendFactor = BlendFactor.One,
			SourceAlphaBlendFactor = BlendFactor.One,
			DestinationBlendFactor = BlendFactor.One,
			DestinationAlphaBlendFactor = BlendFactor.One,
			ColorWriteMask = ColorWriteMask.All
		};

		/// <summary>
		/// Like AdditiveBlend, but the source is scaled by its alpha first, so a source with zero
		/// alpha adds nothing.
		/// </summary>
		public static readonly BlendDescription NonPremultAdditiveBlend = new BlendDescription()
		{
			Enable = true,
			BlendFunction = BlendFunction.Add,
			BlendAlphaFunction = BlendFunction.Add,
			SourceBlendFactor = BlendFactor.SourceAlpha,
			SourceAlphaBlendFactor = BlendFactor.SourceAlpha,
			DestinationBlendFactor = BlendFactor.One,
			DestinationAlphaBlendFactor = BlendFactor.One,
			ColorWriteMask = ColorWriteMask.All
		};

		/// <summary>
		/// Blending stays enabled, but destination factor Zero drops the existing color and the
		/// source replaces it.
		/// </summary>
		public static readonly BlendDescription Opaque = new BlendDescription()
		{
			Enable = true,
			BlendFunction = BlendFunction.Add,
			BlendAlphaFunction = BlendFunction.Add,
			SourceBlendFactor = BlendFactor.One,
			SourceAlphaBlendFactor = BlendFactor.One,
			DestinationBlendFactor = BlendFactor.Zero,
			DestinationAlphaBlendFactor = BlendFactor.Zero,
			ColorWriteMask = ColorWriteMask.All
		};

		/// <summary>
		/// Identical to Disabled except that the write mask is None instead of All.
		/// </summary>
		public static readonly BlendDescription DisabledWriteMaskNone = new BlendDescription()
		{
			Enable = false,
			BlendFunction = BlendFunction.Add,
			BlendAlphaFunction = BlendFunction.Add,
			SourceBlendFactor = BlendFactor.One,
			SourceAlphaBlendFactor = BlendFactor.One,
			DestinationBlendFactor = BlendFactor.Zero,
			DestinationAlphaBlendFactor = BlendFactor.Zero,
			ColorWriteMask = ColorWriteMask.None
		};

		/// <summary>
		/// Blending is switched off, and the factors stored here match Opaque.
		/// </summary>
		public static readonly BlendDescription Disabled = new BlendDescription()
		{
			Enable = false,
			BlendFunction = BlendFunction.Add,
			BlendAlphaFunction = BlendFunction.Add,
			SourceBlendFactor = BlendFactor.One,
			SourceAlphaBlendFactor = BlendFactor.One,
			DestinationBlendFactor = BlendFactor.Zero,
			DestinationAlphaBlendFactor = BlendFactor.Zero,
			ColorWriteMask = ColorWriteMask.All
		};
	}
}
