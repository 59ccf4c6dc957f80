/*
 * Binds the default program with the ColorOffset define added to the unit 0 texture defines and
 * hands it Color; End unbinds it. Equality is by Color alone.
 */
namespace Pulse.Graphics
{
	public class ColorOffset : Effect, IColorOffset
	{
	    public static readonly int InterfaceMask;

        static ColorOffset()
        {
            InterfaceMask = GetInterfaceMask<IColorOffset>();
        }

        public ColorOffset(RenderSupport renderSupport): base(renderSupport, InterfaceMask)
        {}

        public ColorF Color { get; set; }

        public override void Begin()
        {
            ProgramDefines defines = AbstractProgram.GetTextureDefines(Device.Textures[0])
                                     |ProgramDefines.ColorOffset;
            IDefaultProgram program = GetProgram<IDefaultProgram>((ulong)defines);

            Device.Program = program;
            // Color is sent on every Begin after the program is current, so changing Color needs
            // no new program key.
            program.Color = Color;
        }

        public override void End()
        {
            Device.Program = null;
        }

	    public override bool Equals(Effect other)
	    {
	        var cef = other as ColorOffset;
            return cef!=null && Color.Equals(cef.Color);
	    }
	}
}
