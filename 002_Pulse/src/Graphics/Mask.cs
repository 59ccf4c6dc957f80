/*
 * Binds the default program with the Mask define, plus MaskInvert when Invert is set. It sends a
 * MaskParameters block that places the mask texture in unit 1: position, origin and the inverse of
 * Transform. When a texture is set, the block also carries the source frame's texture coordinates
 * and their scale. End unbinds the program and clears unit 1, and Equals compares every mask
 * setting.
 */
using System;

namespace Pulse.Graphics
{
    public class Mask: Effect, IMask
    {
        public static readonly int InterfaceMask;

        static Mask()
        {
            InterfaceMask = GetInterfaceMask<IMask>();
        }

        public Mask(RenderSupport renderSupport) : base(renderSupport, InterfaceMask)
        {
            Transform = Matrix2D.Identity;
        }

        public bool Invert { get; set; }

        public Texture2D Texture { get; set; }

        public Vector2D Position { get; set; }

        public Vector2D Origin { get; set; }

        public Matrix2D Transform { get; set; }

        public Size Size { get; set; }

        public Rectangle SourceFrame { get; set; }

        public override void Begin()
        {
            ProgramDefines defines = ProgramDefines.Mask;

            defines |= AbstractProgram.GetTextureDefines(Device.Textures[0]);

            if (Invert)
                defines |= ProgramDefines.MaskInvert;

            IDefaultProgram program = GetProgram<IDefaultProgram>((ulong)defines);
            Device.Program = program;

            var maskParameters = new MaskParameters();
            if (Texture != null)
            {
                // The start is the frame's corner in texture space; the scale is the frame's
                // texture-space size divided by the drawn Size. With InverseHeight 1/512, frame y
                // 128, height 256 and Size.Height 128, that gives 0.25 and 256/512/128 = 1/256.
                maskParameters.MaskTexCoord = new Vector2D(SourceFrame.X * Texture.InverseWidth, SourceFrame.Y * Texture.InverseHeight);
                maskParameters.MaskTexCoordScale = new Vector2D(SourceFrame.Width * Texture.InverseWidth / Size.Width, SourceFrame.Height * Texture.InverseHeight / Size.Height);
            }

            maskParameters.MaskPosition = Position;
            maskParameters.MaskOrigin = Origin;
            maskParameters.MaskMatrix = Matrix2D.Invert(Transform);
            program.MaskParameters = maskParameters;

            // Assigned even when Texture is null, which leaves unit 1 empty.
            Device.Textures[1] = Texture;
        }

        public override void End()
        {
            Device.Program = null;
            Device.Textures[1] = null;
        }

        public override bool Equals(Effect other)
        {
            var en = other as Mask;
            if (en != null)
                return en.Invert == Invert && en.Texture == Texture && en.Position.Equals(Position) &&
                       en.Origin.Equals(Origin) && en.Transform.Equals(Transform) && en.Size.Equals(Size) &&
                       en.SourceFrame.Equals(SourceFrame);
            return false;
        }
    }
}
