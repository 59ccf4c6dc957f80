/*
 * Binds a brightness shader chosen by the defines of the texture in unit 0 and passes it
 * BrightnessFactor, which starts at 0; End unbinds the program. Two instances are equal only when
 * their factors match exactly.
 */
namespace Pulse.Graphics
{
    public class Brightness: Effect, IBrightness
    {
        public static readonly int InterfaceMask;

        static Brightness()
        {
            InterfaceMask = GetInterfaceMask<IBrightness>();
        }

        public Brightness(RenderSupport renderSupport) : base(renderSupport, InterfaceMask)
        {
            BrightnessFactor = 0;
        }

        public float BrightnessFactor { get; set; }

        public override bool Equals(Effect other)
        {
            var sf = other as Brightness;
            if (sf!=null)
                return sf.BrightnessFactor == BrightnessFactor;
            return false;
        }

        public override void Begin()
        {
            ProgramDefines defines = AbstractProgram.GetTextureDefines(Device.Textures[0]);

            IBrightnessProgram program = GetProgram<IBrightnessProgram>((ulong)defines);
            Device.Program = program;
            // Written after binding, so the value reaches the program now current on the device.
            program.Brightness = BrightnessFactor;
        }

        public override void End()
        {
            Device.Program = null;
        }
    }
}
