/*
 * Layers up to three extra textures over unit 0. Begin computes extra define bits from which
 * textures are set and their functions, then binds the default program for the combined key. It
 * places the textures in units 5 to 7. End unbinds the program and clears those units. All three
 * functions start as Modulate.
 */
namespace Pulse.Graphics
{
    public class MultiTexture : Effect, IMultiTexture
    {
        public static readonly int InterfaceMask;

        static MultiTexture()
        {
            InterfaceMask = GetInterfaceMask<IMultiTexture>();
        }

        public MultiTexture(RenderSupport renderSupport) : base(renderSupport, InterfaceMask)
        {
            SecondTextureFunction = TextureFunction.Modulate;
            ThirdTextureFunction = TextureFunction.Modulate;
            FourthTextureFunction = TextureFunction.Modulate;
        }

        public TextureFunction SecondTextureFunction { get; set; }

        public TextureFunction ThirdTextureFunction { get; set; }

        public TextureFunction FourthTextureFunction { get; set; }

        public Texture2D SecondTexture { get; set; }

        public Texture2D ThirdTexture { get; set; }

        public Texture2D FourthTexture { get; set; }

        public override void Begin()
        {
            ProgramDefines defines = AbstractProgram.GetTextureDefines(Device.Textures[0]);

            // Only new bits come back, and none unless the unit 0 defines include Texturing.
            defines |= MultiTextureExt.MultitexturingDefines(this, defines);

            IDefaultProgram program = GetProgram<IDefaultProgram>((ulong)defines);
            Device.Program = program;

            // Binding follows the final key, so a texture whose bit was not added stays unbound.
            MultiTextureExt.SetMultitextureUnits(this, defines, Device);
        }

        public override void End()
        {
            Device.Program = null;
            MultiTextureExt.ClearMultitextureUnits(Device);
        }

        public override bool Equals(Effect other)
        {
            var te = other as MultiTexture;
            if (te != null)
                return SecondTextureFunction == te.SecondTextureFunction &&
                       ThirdTextureFunction == te.ThirdTextureFunction && FourthTextureFunction == te.FourthTextureFunction
                       && SecondTexture == te.SecondTexture && ThirdTexture == te.ThirdTexture && FourthTexture == te.FourthTexture;
            return false;
        }
    }
}
