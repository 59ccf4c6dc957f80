/*
 * Fixed sampler slot numbers 0 to 7 for each texture input: the main texture, the mask, the U, V
 * and A textures, and the second to fourth textures.
 */
using System;

namespace Pulse.Graphics
{
    public static class ProgramSamplers
    {
        public const Int32 Texture1Sampler = 0;
        public const Int32 MaskSampler = 1;
        public const Int32 USampler = 2;
        public const Int32 VSampler = 3;
        public const Int32 ASampler = 4;
        public const Int32 Texture2Sampler = 5;
        public const Int32 Texture3Sampler = 6;
        public const Int32 Texture4Sampler = 7;
    }
}
