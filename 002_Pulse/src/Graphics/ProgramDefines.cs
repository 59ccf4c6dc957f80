/*
 * Bit flags with one bit for each shader feature, combined into a ulong key;
 * ProgramDescription.Defines carries them as a ulong.
 */
using System;

namespace Pulse.Graphics
{    
    [Flags]
	public enum ProgramDefines : ulong
	{
        None = 0,
        /// <summary>
        /// The shifts use long literals, so bits above 31 would still be valid for the ulong base.
        /// The highest bit used so far is 23 (ColorOffset).
        /// </summary>
        Coloring = 1L << 0,
        Texturing = 1L << 1,
        AlphaTexture = 1L << 2,
        PremultAlpha = 1L << 3,
        Texturing2 = 1L << 4,
        Texturing3 = 1L << 5,
        Texturing4 = 1L << 6,

        ColorModulate = 1L << 7,
        ColorAdd = 1L << 8,
        Color1Modulate = 1L << 9,
        Color1Add = 1L << 10,
        Color1Blend = 1L << 11,
        Color2Modulate = 1L << 12,
        Color2Add = 1L << 13,
        Color3Modulate = 1L << 14,
        Color3Add = 1L << 15,
        ColorBlend = 1L << 16,
        ColorReplace = 1L << 17,
        /// <summary>
        /// The lowercase l suffix gives the same long literal as L.
        /// </summary>
        ColorAdjust = 1l << 18,

        Mask = 1L << 19,
        MaskInvert = 1L << 20,

        YuvTexturing = 1L << 21,
        YuvAlpha = 1L << 22,
        ColorOffset = 1L << 23,
	}
}
