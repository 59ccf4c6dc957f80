/*
 * Binds a contrast shader for the unit 0 texture and passes ContrastScale, which defaults to 1;
 * End unbinds it. Two static helpers turn a contrast value into a middle-point offset.
 */
namespace Pulse.Graphics
{
    public class Contrast: Effect, IContrast
    {
        public static readonly int InterfaceMask;

        static Contrast()
        {
            InterfaceMask = GetInterfaceMask<IContrast>();
        }

        public Contrast(RenderSupport renderSupport) : base(renderSupport, InterfaceMask)
        {
            ContrastScale = 1;
        }

        // Контраст не меняет среднюю точку, если
        // контраст в нуле, то цвет будет константным,
        // нулевая четреть интенсивность, (отк стандартной 128)
        // контраст = 1 - max/min - 255/0

        public static float NormalMiddlePoint(float contrast)
        {
	        // Contrast 1 gives 0, contrast 0.5 gives 0.25 and contrast 0 gives 0.5.
	        return 0.5f*(1-contrast);
        }

        public static float FlashMiddlePoint(float contrast)
        {
	        // Half the normal offset: contrast 0 gives 0.25 and contrast 1 gives 0.
	        return 0.25f*(1-contrast);
        }

        public float ContrastScale { get; set; }

        public override void Begin()
        {
            ProgramDefines defines = AbstractProgram.GetTextureDefines(Device.Textures[0]);

            IContrastProgram program = GetProgram<IContrastProgram>((ulong)defines);
            Device.Program = program;
            // Sent on every Begin, since the program may be the cached one from an earlier call.
            program.Contrast = ContrastScale;
        }

        public override void End()
        {
            Device.Program = null;
        }

        public override bool Equals(Effect other)
        {
            var cf = other as Contrast;
            if(cf!=null)
                return cf.ContrastScale == ContrastScale;
            
            return false;
        }
    }
}
