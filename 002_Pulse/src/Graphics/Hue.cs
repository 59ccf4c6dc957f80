/*
 * Binds a hue shader for the unit 0 texture and passes HueAngle, which starts at 0; End unbinds it
 * and Equals compares the angle. Three static helpers fill a 3x3 hue-rotation and saturation
 * matrix for different luma weightings. The caller supplies an array of at least nine floats and a
 * hue in degrees; the helper rotates by the negative hue and scales the cosine and sine by
 * saturation.
 */
namespace Pulse.Graphics
{
    public class Hue: Effect, IHue
    {
        public static readonly int InterfaceMask;


        static Hue()
        {
            InterfaceMask = GetInterfaceMask<IHue>();
        }

        public Hue(RenderSupport renderSupport): base(renderSupport, InterfaceMask)
        {
            HueAngle = 0;
        }

        /// <summary>
        /// Entries 0-2, 3-5 and 6-8 carry the BT.601 luma weights 0.299, 0.587 and 0.114. With hue
        /// 0 and saturation 1, x = 1 and y = 0, so mtx[0], mtx[4] and mtx[8] become 1 and the rest
        /// 0. With saturation 0, each group of three holds only its own weight.
        /// </summary>
        public static void CreateHueTransformYiqColorSpace(float[] mtx, float hue, float saturation)
        {
            float angle = MathHelper.ToRadians(-hue);
            float x = MathHelper.Cos(angle) * saturation;
            float y = MathHelper.Sin(angle) * saturation;
            

            mtx[0] = 0.299f + 0.701f * x + 0.168f * y;
            mtx[1] = 0.299f - 0.299f * x - 0.328f * y;
            mtx[2] = 0.299f - 0.299f * x + 1.250f * y;

            mtx[3] = 0.587f - 0.587f * x + 0.330f * y;
            mtx[4] = 0.587f + 0.413f * x + 0.035f * y;
            mtx[5] = 0.587f - 0.587f * x - 1.050f * y;

            mtx[6] = 0.114f - 0.114f * x - 0.497f * y;
            mtx[7] = 0.114f - 0.114f * x + 0.292f * y;
            mtx[8] = 0.114f + 0.886f * x - 0.203f * y;
        }

        /// <summary>
        /// Same shape with the BT.709 luma weights 0.213, 0.715 and 0.072; hue 0 and saturation 1
        /// again give the identity, for example mtx[0] = 0.213 + 0.787 = 1.
        /// </summary>
        public static void CreateHueTransformYPbPrColorSpace(float[] mtx, float hue, float saturation)
        {
            float angle = MathHelper.ToRadians(-hue);
            float x = MathHelper.Cos(angle) * saturation;
            float y = MathHelper.Sin(angle) * saturation;


            mtx[0] = 0.213f + 0.787f * x + 0.181f * y;
            mtx[1] = 0.213f - 0.213f * x - 0.147f * y;
            mtx[2] = 0.213f - 0.213f * x + 0.928f * y;

            mtx[3] = 0.715f - 0.715f * x + 0.606f * y;
            mtx[4] = 0.715f + 0.285f * x - 0.095f * y;
            mtx[5] = 0.715f - 0.715f * x - 0.843f * y;

            mtx[6] = 0.072f - 0.072f * x - 0.788f * y;
            mtx[7] = 0.072f - 0.072f * x + 0.243f * y;
            mtx[8] = 0.072f + 0.928f * x - 0.085f * y;
        }

        /// <summary>
        /// Each entry has its own constant, so the three entries of a group differ slightly; hue 0
        /// and saturation 1 still give mtx[0] = 0.21296 + 0.78704 = 1.
        /// </summary>
        public static void CreateHueTransformFlashColorSpace(float[] mtx, float hue, float saturation)
        {
            float angle = MathHelper.ToRadians(-hue);
            float x = MathHelper.Cos(angle) * saturation;
            float y = MathHelper.Sin(angle) * saturation;


            mtx[0] = 0.21296f + 0.78704f * x + 0.21294765f * y;
            mtx[1] = 0.21303949f - 0.21303949f * x - 0.14297277f * y;
            mtx[2] = 0.21285541f - 0.21285541f * x + 0.78692025f * y;

            mtx[3] = 0.7148965f - 0.7148965f * x + 0.71495414f * y;
            mtx[4] = 0.715012f + 0.284988f * x - 0.13999861f * y;
            mtx[5] = 0.7151793f - 0.7151793f * x - 0.71488136f * y;

            mtx[6] = 0.07218747f - 0.07218747f * x - 0.9278895f * y;
            mtx[7] = 0.07194794f - 0.07194794f * x + 0.28297114f * y;
            mtx[8] = 0.0719647f + 0.9280353f * x - 0.072038926f * y;
        }

        public float HueAngle { get; set; }

        public override void Begin()
        {
            ProgramDefines defines = AbstractProgram.GetTextureDefines(Device.Textures[0]);

            IHueProgram program = GetProgram<IHueProgram>((ulong)defines);
            Device.Program = program;
            program.Hue = HueAngle;
        }

        public override void End()
        {
            Device.Program = null;
        }

        public override bool Equals(Effect other)
        {
            var he = other as Hue;
            if (he != null)
                return he.HueAngle == HueAngle;
            return false;
        }
    }
}
