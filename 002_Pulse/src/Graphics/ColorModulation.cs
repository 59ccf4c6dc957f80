/*
 * Picks a default-program variant that combines the texture in unit 0 with color, adding or
 * modulating according to TextureFunction, which starts as Modulate. It sets no shader parameters,
 * and Equals compares only the function.
 */
namespace Pulse.Graphics
{
    public class ColorModulation : Effect, IColorModulation
    {
       public static readonly int InterfaceMask;

        static ColorModulation()
        {
            InterfaceMask = GetInterfaceMask<IColorModulation>();
        }

       public ColorModulation(RenderSupport renderSupport): base(renderSupport, InterfaceMask)
        {
            TextureFunction = TextureFunction.Modulate;
        }

        public TextureFunction TextureFunction { get; set; }

        public override void Begin()
        {
	        // Coloring is always part of the key, whatever the function.
	        ProgramDefines defines = AbstractProgram.GetTextureDefines(Device.Textures[0])|ProgramDefines.Coloring;

	        // Only Add and Modulate add a bit; any other function leaves just the texture defines
	        // and Coloring.
	        switch (TextureFunction)
	        {
	            case TextureFunction.Add:
	                defines |= ProgramDefines.ColorAdd;
	                break;
	            case TextureFunction.Modulate:
	                defines |= ProgramDefines.ColorModulate;
	                break;
	        }

            IDefaultProgram program = GetProgram<IDefaultProgram>((ulong)defines);
            Device.Program = program;
        }

        public override void End()
        {
            Device.Program = null;
        }

        public override bool Equals(Effect other)
        {
            var cEffect = other as ColorModulation;
            if(cEffect!=null)
                return TextureFunction == cEffect.TextureFunction;
            
            return false;
        }
    }
}
