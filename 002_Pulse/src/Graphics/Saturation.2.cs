namespace Pulse.Graphics
{
    /// <summary>
    /// Colour effect that scales saturation through a shader program picked by the texture bound to
    /// unit 0.
    /// </summary>
    public class Saturation : Effect, ISaturation
    {
        public const float RWeight = 0.299f;
        public const float GWeight = 0.587f;
        public const float BWeight = 0.114f;

        /// <summary>
        /// Starts at 1.0 so a freshly created effect has a neutral default.
        /// </summary>
        public Saturation(RenderSupport renderSupport)
            : base(renderSupport, InterfaceMask)
        {
            SaturationScale = 1.0f; //initial value
        }

        public float SaturationScale { get; set; }

        public override void Begin()
        {
            // The program variant depends on how texture unit 0 must be sampled, so that texture
            // has to be bound before Begin.
            ProgramDefines colorFilter = AbstractProgram.GetTextureDefines(Device.Textures[0]);

            ISaturationProgram saturationProgram = GetProgram<ISaturationProgram>((ulong)colorFilter);

            // The program must be bound before its uniform is assigned.
            Device.Program = saturationProgram;
            saturationProgram.Saturation = SaturationScale;
        }

        public override void End()
        {
            Device.Program = null;
        }

        /// <summary>
        /// Two saturation effects match only when their scales are exactly equal; any other effect
        /// type never matches.
        /// </summary>
        public override bool Equals(Effect other)
        {
            Saturation saturation = other as Saturation;

            if (saturation != null)
            {
                return saturation.SaturationScale == SaturationScale;
            }

            return false;
        }

        public static readonly int InterfaceMask = GetInterfaceMask<ISaturation>();
    }
}
