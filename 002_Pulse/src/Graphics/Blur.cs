/*
 * Sets up a one-axis blur shader over the texture in unit 0. Begin builds a define key from
 * Radius, the texture's premultiplied alpha and the Replace function. It fetches the matching
 * program through the cached Effect.GetProgram and sets a per-texel step along one axis plus the
 * replace color and alpha multiplier. End unbinds the program. Radius is kept between 0 and
 * MaxBlurRadius, which the constructor picks per rendering API before Radius is first assigned.
 */
using System;

namespace Pulse.Graphics
{
	public class Blur: Effect, IBlur
	{
	    public static readonly int InterfaceMask;

        private int _radius;
        public readonly int MaxBlurRadius;
        private float _radiusMultiplier = 1;

        static Blur()
        {
            InterfaceMask = GetInterfaceMask<IBlur>();
        }

        public Blur(RenderSupport renderSupport): base(renderSupport, InterfaceMask)
	    {
           MaxBlurRadius = 7;
            if (renderSupport.GraphicsDevice.Info.RenderingApi == RenderingApi.DirectX11)
                MaxBlurRadius = 6;

	        Radius = MaxBlurRadius;
	        Mode = BlurMode.Vertical;
            AlphaMultiplier = 1;
	    }

        public int Radius
        {
            get { return _radius; }
            set
            {
                // Clamps into 0..MaxBlurRadius: with a cap of 7, setting 10 stores 7 and setting
                // -2 stores 0.
                _radius = value > MaxBlurRadius ? MaxBlurRadius : (value < 0 ? 0 : value);
            }
        }

        public float RadiusMultiplier
        {
            get { return _radiusMultiplier; }
            set { _radiusMultiplier = value < 0 ? 0 : value; }
        }

        public BlurMode Mode
        { get; set; }

        public TextureFunction Function
        {get;set;}

        public Color Color
        { get; set; }
		
		public float AlphaMultiplier
		{ get; set; }

		public override void Begin()
	    {
	        // Sets the low Radius bits of the key, so Radius 3 gives (1 << 3) - 1 = 7 and Radius 0
	        // sets no bits.
	        BlurProgramDefines defines = (BlurProgramDefines)((1 << Radius) - 1);

	        if (Device.Textures[0].PremultipliedAlpha)
	            defines |= BlurProgramDefines.PremultAlpha;

	        if (Function == TextureFunction.Replace)
	            defines |= BlurProgramDefines.Replace;

	        IBlurProgram bProgram = GetProgram<IBlurProgram>((ulong)defines);
	        Device.Program = bProgram;

	        // Unit 0 must hold a Texture2D, or this cast throws.
	        Texture2D t = (Texture2D)Device.Textures[0];
	        // The step is one texel scaled by RadiusMultiplier on the chosen axis; any mode other
	        // than Horizontal blurs vertically.
	        bProgram.BlurSize = Mode == BlurMode.Horizontal ? new Vector2D(t.InverseWidth*RadiusMultiplier, 0) : new Vector2D(0, t.InverseHeight*RadiusMultiplier);

			bProgram.BlurReplaceParameters = new BlurReplaceParameters{ Color = Color, AlphaMultiplier = AlphaMultiplier };
	    }
	
		public override void End() 
	    {
	        Device.Program = null;
	    }
	
		public override bool Equals(Effect other)
		{
		    Blur blurEffect = other as Blur;

		    if (blurEffect!=null)
		    {
		        // RadiusMultiplier is compared too, so two blurs that differ only in it count as
		        // different.
		        return blurEffect.Radius == Radius && blurEffect.Mode == Mode && blurEffect.Function == Function &&
		            blurEffect.Color.Equals(Color) && blurEffect.AlphaMultiplier==AlphaMultiplier &&
		            blurEffect.RadiusMultiplier == RadiusMultiplier;
		    }
		    return false;
		}
    }
}
