/*
 * Shared by MultiTexture and Joint through IMultiTexture. One method turns the set textures and
 * their functions into define bits. One binds those textures to units 5, 6 and 7 according to the
 * bits, and one clears the three units. Both callers pass the same final key to the define and
 * binding steps, so each bound texture has a matching bit.
 */
namespace Pulse.Graphics
{
    internal static class MultiTextureExt
    {
        public static ProgramDefines MultitexturingDefines(this IMultiTexture effect, ProgramDefines currDefines)
        {
            var defines = ProgramDefines.None;

            // Without the Texturing bit in the caller's key, no extra texture is used.
            if ((currDefines & ProgramDefines.Texturing) != 0)
            {
                if (effect.SecondTexture != null)
                {
                    defines |= ProgramDefines.Texturing2;
                    // The second texture also accepts Blend; any other function adds only
                    // Texturing2. For example, SecondTexture set with Add and the others null
                    // gives Texturing2 | Color1Add.
                    switch (effect.SecondTextureFunction)
                    {
                        case TextureFunction.Add:
                            defines |= ProgramDefines.Color1Add;
                            break;
                        case TextureFunction.Modulate:
                            defines |= ProgramDefines.Color1Modulate;
                            break;
                        case TextureFunction.Blend:
                            defines |= ProgramDefines.Color1Blend;
                            break;
                    }
                }

                if (effect.ThirdTexture != null)
                {
                    defines |= ProgramDefines.Texturing3;
                    // The third and fourth textures handle only Add and Modulate.
                    switch (effect.ThirdTextureFunction)
                    {
                        case TextureFunction.Add:
                            defines |= ProgramDefines.Color2Add;
                            break;
                        case TextureFunction.Modulate:
                            defines |= ProgramDefines.Color2Modulate;
                            break;
                    }
                }

                if (effect.FourthTexture != null)
                {
                    defines |= ProgramDefines.Texturing4;
                    switch (effect.FourthTextureFunction)
                    {
                        case TextureFunction.Add:
                            defines |= ProgramDefines.Color3Add;
                            break;
                        case TextureFunction.Modulate:
                            defines |= ProgramDefines.Color3Modulate;
                            break;
                    }

                }
            }
            return defines;
        }

        public static void SetMultitextureUnits(this IMultiTexture effect, ProgramDefines def, IGraphicsDevice device)
        {
            // A texture is bound only when its bit is in def, so a null or skipped texture leaves
            // its unit unchanged.
            if ((def & ProgramDefines.Texturing2) != 0)
                device.Textures[5] = effect.SecondTexture;

            if ((def & ProgramDefines.Texturing3) != 0)
                device.Textures[6] = effect.ThirdTexture;

            if ((def & ProgramDefines.Texturing4) != 0)
                device.Textures[7] = effect.FourthTexture;
        }

        public static void ClearMultitextureUnits(IGraphicsDevice device)
        {
            // Clears all three units regardless of which were bound.
            device.Textures[5] = null;
            device.Textures[6] = null;
            device.Textures[7] = null;
        }
    }
}
