/*
 * One effect that can stand in for any combination of brightness, contrast, saturation, hue, color
 * modulation, color offset, mask, YUV conversion and multitexturing, all drawn with the default
 * program. The mask given to the constructor decides which parts are active: it fixes the base
 * define bits, which equality checks run and which parameters Begin uploads. Comparer arrays are
 * built once per mask and shared through a static dictionary under a lock. Begin adds per-call
 * bits, binds the program and fills texture units 1 to 7; End clears them.
 */
using System;
using System.Collections.Generic;

namespace Pulse.Graphics
{
    public class Joint : Effect, IBrightness, IContrast, ISaturation, IHue, IColorModulation, IColorOffset, IMask, IYuvConversion, IMultiTexture
    {
        public static readonly int InterfaceMask;
        /// <summary>
        /// One comparer per active part, in a fixed order; instances with the same mask share the
        /// same array.
        /// </summary>
        private readonly Func<Joint, Joint, bool>[] _comparers;
        /// <summary>
        /// Base define bits derived from the mask once in the constructor; Begin starts its key
        /// from them and tests them to decide which parameters to upload.
        /// </summary>
        private readonly ProgramDefines _defines;
        private readonly bool _hasMultitexturing;
        private static readonly object SyncObject = new object();
        /// <summary>
        /// Keyed by interface mask; every read and write happens inside the lock on SyncObject.
        /// </summary>
        private static readonly Dictionary<int, Func<Joint, Joint, bool>[]> Dict = new Dictionary<int, Func<Joint, Joint, bool>[]>();

        static Joint()
        {
            // Reading these fields runs each single effect's static constructor, so their bits are
            // assigned before the union is taken.
            InterfaceMask = Brightness.InterfaceMask | Contrast.InterfaceMask | Saturation.InterfaceMask |
                            Hue.InterfaceMask | ColorModulation.InterfaceMask | ColorOffset.InterfaceMask |
                Mask.InterfaceMask | YuvConversion.InterfaceMask | MultiTexture.InterfaceMask;
        }

        public Joint(RenderSupport renderSupport, int implementedInterfaceMask) : base(renderSupport, implementedInterfaceMask)
        {
            // The same starting values the single Brightness, Saturation, Contrast, Hue, Mask and
            // ColorModulation effects use.
            BrightnessFactor = 0;
            SaturationScale = 1;
            ContrastScale = 1;
            HueAngle = 0;
            Transform = Matrix2D.Identity;
            TextureFunction = TextureFunction.Modulate;

            lock (SyncObject)
            {
                // Sized by BitsCount of the mask; each active part below takes the next slot in
                // the order tested.
                int length = MathHelper.BitsCount(implementedInterfaceMask);
                Dict.TryGetValue(implementedInterfaceMask, out _comparers);

                // On a miss the array is built and stored, and a later Joint with the same mask
                // reuses it.
                if (_comparers == null)
                {
                    int index = 0;
                    _comparers = new Func<Joint, Joint, bool>[length];
                    if ((Brightness.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.BrightnessFactor == ef2.BrightnessFactor;
                    if ((Contrast.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.ContrastScale == ef2.ContrastScale;
                    if ((Saturation.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.SaturationScale == ef2.SaturationScale;
                    if ((Hue.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.HueAngle == ef2.HueAngle;

                    if ((ColorModulation.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.TextureFunction == ef2.TextureFunction;
                    if ((ColorOffset.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.Color.Equals(ef2.Color);

                    if ((Mask.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.Invert == ef2.Invert && ef1.Texture == ef2.Texture &&
                                                            ef1.Position.Equals(ef2.Position) && ef1.Origin.Equals(ef2.Origin) &&
                                                            ef1.Transform.Equals(ef2.Transform) && ef1.Size.Equals(ef2.Size)
                                                            && ef1.SourceFrame.Equals(ef2.SourceFrame);

                    if ((YuvConversion.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index++] = (ef1, ef2) => ef1.U == ef2.U && ef1.V == ef2.V && ef1.A == ef2.A;

                    // Multitexturing is tested last, so it fills the final slot without advancing
                    // index.
                    if ((MultiTexture.InterfaceMask & implementedInterfaceMask) != 0)
                        _comparers[index] = (ef1, ef2) => ef1.SecondTexture == ef2.SecondTexture &&
                                                            ef1.ThirdTexture == ef2.ThirdTexture &&
                                                            ef1.FourthTexture == ef2.FourthTexture &&
                                                            ef1.SecondTextureFunction == ef2.SecondTextureFunction &&
                                                            ef1.ThirdTextureFunction == ef2.ThirdTextureFunction &&
                                                            ef1.FourthTextureFunction == ef2.FourthTextureFunction;

                    Dict.Add(ImplementedInterfacesMask, _comparers);
                }
            }

            if ((implementedInterfaceMask & ColorModulation.InterfaceMask) != 0)
                _defines |= ProgramDefines.Coloring;

            if ((implementedInterfaceMask & YuvConversion.InterfaceMask) != 0)
                _defines |= ProgramDefines.YuvTexturing;

            if ((implementedInterfaceMask & Mask.InterfaceMask) != 0)
                _defines |= ProgramDefines.Mask;

            // Hue, brightness, contrast and saturation all map to the one ColorAdjust bit, so any
            // of them turns on the combined SetParams upload in Begin.
            if ((implementedInterfaceMask & Hue.InterfaceMask) != 0)
                _defines |= ProgramDefines.ColorAdjust;

            if ((implementedInterfaceMask & Brightness.InterfaceMask) != 0)
                _defines |= ProgramDefines.ColorAdjust;

            if ((implementedInterfaceMask & Contrast.InterfaceMask) != 0)
                _defines |= ProgramDefines.ColorAdjust;

            if ((implementedInterfaceMask & Saturation.InterfaceMask) != 0)
                _defines |= ProgramDefines.ColorAdjust;

            if ((implementedInterfaceMask & ColorOffset.InterfaceMask) != 0)
                _defines |= ProgramDefines.ColorOffset;

            if ((implementedInterfaceMask & MultiTexture.InterfaceMask) != 0)
                _hasMultitexturing = true;
        }

        public float BrightnessFactor { get; set; }

        public float SaturationScale { get; set; }

        public float ContrastScale { get; set; }

        public float HueAngle { get; set; }

        public TextureFunction TextureFunction { get; set; }

        public ColorF Color { get; set; }

        public bool Invert { get; set; }

        public Texture2D Texture { get; set; }

        public Vector2D Position { get; set; }

        public Vector2D Origin { get; set; }

        public Matrix2D Transform { get; set; }

        public Size Size { get; set; }

        public Rectangle SourceFrame { get; set; }

        public Texture2D U { get; set; }

        public Texture2D V { get; set; }

        public Texture2D A { get; set; }

        public Vector2D UvTexCoordScale { get; set; }

        public TextureFunction SecondTextureFunction { get; set; }

        public TextureFunction ThirdTextureFunction { get; set; }

        public TextureFunction FourthTextureFunction { get; set; }

        public Texture2D SecondTexture { get; set; }

        public Texture2D ThirdTexture { get; set; }

        public Texture2D FourthTexture { get; set; }

        public override void Begin()
        {
            Texture texture = Device.Textures[0];
            ProgramDefines defines = _defines;

            // With a bound texture, its defines, the YUV alpha bit and the color function are
            // added; with none, the key gets only Coloring on top of the base bits.
            if (texture != null)
            {
                defines |= AbstractProgram.GetTextureDefines(texture);

                if (A != null)
                    defines |= ProgramDefines.YuvAlpha;

                // Only Add and Modulate add bits; other functions leave just the texture's own
                // defines.
                switch (TextureFunction)
                {
                    case TextureFunction.Add:
                        defines |= ProgramDefines.ColorAdd;
                        break;
                    case TextureFunction.Modulate:
                        defines |= ProgramDefines.ColorModulate;
                        break;
                }
            }
            else
                defines |= ProgramDefines.Coloring;

            if (Invert)
                defines |= ProgramDefines.MaskInvert;

            // Built from the key so far; bits are only added when it already holds the Texturing
            // bit.
            if (_hasMultitexturing)
                defines |= MultiTextureExt.MultitexturingDefines(this, defines);

            IDefaultProgram program = GetProgram<IDefaultProgram>((ulong)defines);
            Device.Program = program;

            // These checks read the constructor's base bits, so uploads follow the mask rather
            // than this call's texture.
            if ((_defines & ProgramDefines.ColorOffset) != 0)
                program.Color = Color;

            if ((_defines & ProgramDefines.YuvTexturing) != 0)
            {
                // Fixed units: A goes to 4, U to 2 and V to 3; a null texture leaves its unit as
                // it was.
                if (A != null)
                    Device.Textures[4] = A;
                if (U != null)
                    Device.Textures[2] = U;
                if (V != null)
                    Device.Textures[3] = V;

                program.TexFixVector = UvTexCoordScale;
            }

            // All four adjustments are sent together; a part absent from the mask sends whatever
            // its property holds.
            if ((_defines & ProgramDefines.ColorAdjust) != 0)
                program.SetParams(BrightnessFactor, ContrastScale, SaturationScale, HueAngle);


            if ((_defines & ProgramDefines.Mask) != 0)
            {
                var maskParameters = new MaskParameters();
                // Without a mask texture, the coordinate fields keep the defaults of a new
                // MaskParameters and unit 1 is left as it was.
                if (Texture != null)
                {
                    // With InverseWidth 1/256, a frame at x 64 that is 128 wide, drawn at
                    // Size.Width 64, gives a start of 0.25 and a scale of 128/256/64 = 1/128.
                    maskParameters.MaskTexCoord = new Vector2D(SourceFrame.X * Texture.InverseWidth, SourceFrame.Y * Texture.InverseHeight);
                    maskParameters.MaskTexCoordScale = new Vector2D(SourceFrame.Width * Texture.InverseWidth / Size.Width, SourceFrame.Height * Texture.InverseHeight / Size.Height);
                    Device.Textures[1] = Texture;
                }

                maskParameters.MaskPosition = Position;
                maskParameters.MaskOrigin = Origin;
                maskParameters.MaskMatrix = Matrix2D.Invert(Transform);
                program.MaskParameters = maskParameters;
            }

            if (_hasMultitexturing)
                MultiTextureExt.SetMultitextureUnits(this, defines, Device);
        }

        public override void End()
        {
            Device.Program = null;
            // Clears units 1 to 4 here and, through ClearMultitextureUnits, 5 to 7, whether or not
            // this mask used them.
            Device.Textures[2] = Device.Textures[3] = Device.Textures[4] = Device.Textures[1] = null;
            MultiTextureExt.ClearMultitextureUnits(Device);
        }

        public override bool Equals(Effect other)
        {
            var joint = other as Joint;
            // Different masks never compare equal, even when every shared setting matches; with
            // the same mask, the shared comparers run in order and stop at the first mismatch.
            if (joint != null && ImplementedInterfacesMask == joint.ImplementedInterfacesMask)
            {
                for (int i = 0; i < _comparers.Length; i++)
                {
                    if (!_comparers[i](this, joint))
                        return false;
                }
                return true;
            }
            return false;
        }
    }
}
