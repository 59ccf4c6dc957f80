/*
 * Binds a saturation shader for the unit 0 texture and passes SaturationScale, which defaults to
 * 1; End unbinds it and Equals compares the scale.
 */
namespace Pulse.Graphics
{
    public class Saturation: Effect, ISaturation
    {
        public static readonly int InterfaceMask;
        /// <summary>
        /// The BT.601 luma weights, the same ones Hue uses for its YIQ matrix; they sum to 1.
        /// </summary>
        public const float RWeight = 0.299f;
        public const float GWeight = 0.587f;
        public const float BWeight = 0.114f;

        static Saturation()
        {
            InterfaceMask = GetInterfaceMask<ISaturation>();
        }

        public Saturation(RenderSupport renderSupport): base(renderSupport, InterfaceMask)
        {
            SaturationScale = 1;
        }

        public float SaturationScale { get; set; }

        public override void Begin()
        {
            ProgramDefines defines = AbstractProgram.GetTextureDefines(Device.Textures[0]);

            ISaturationProgram program = GetProgram<ISaturationProgram>((ulong)defines);
            Device.Program = program;
            // Sent on every Begin, so a changed scale takes effect without a new program key.
            program.Saturation = SaturationScale;
        }

        public override void End()
        {
            Device.Program = null;
        }

        public override bool Equals(Effect other)
        {
            var se = other as Saturation;
            if(se!=null)
                return se.SaturationScale == SaturationScale;
            
            return false;
        }
    }
}
