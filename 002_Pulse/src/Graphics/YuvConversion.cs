/*
 * Effect that draws YUV content. Begin chooses a program variant from the defines of the texture
 * in slot 0 plus the YUV defines, then binds that program. It puts the U and V planes into texture
 * slots 2 and 3, puts the optional alpha plane into slot 4, and passes UvTexCoordScale to the
 * program. End clears those slots and the program.
 */
namespace Pulse.Graphics
{
    public class YuvConversion : Effect, IYuvConversion
    {

        public YuvConversion(RenderSupport renderSupport)
            : base(renderSupport, InterfaceMask)
        {
        }

        public Texture2D U { get; set; }

        public Texture2D V { get; set; }

        public Texture2D A { get; set; }

        public Vector2D UvTexCoordScale { get; set; }

        public override void Begin()
        {
            Texture[] textures = Device.Textures;
            // Slot 0 is read when Begin runs, so the main texture must already be bound by then.
            ProgramDefines colorFilter = AbstractProgram.GetTextureDefines(textures[0]) | ProgramDefines.YuvTexturing;

            if (A !=  null) colorFilter |= ProgramDefines.YuvAlpha;

            IDefaultProgram defaultProgram = GetProgram<IDefaultProgram>((ulong)colorFilter);

            Device.Program = defaultProgram;

            if (A != null) Device.Textures[4] = A;
            Device.Textures[2] = U;
            Device.Textures[3] = V;

            defaultProgram.TexFixVector = UvTexCoordScale;
        }

        public override void End()
        {
            Device.Textures[2] = null;
            Device.Textures[3] = null;
            Device.Textures[4] = null;

            Device.Program = null;
        }

        public override bool Equals(Effect other)
        {
            YuvConversion yuvConversion = other as YuvConversion;

            if (yuvConversion != null)
            {
                // UvTexCoordScale is not part of the comparison.
                return U == yuvConversion.U && V == yuvConversion.V && A == yuvConversion.A;
            }

            return false;
        }

        public static readonly int InterfaceMask = GetInterfaceMask<IYuvConversion>();
    }
}
