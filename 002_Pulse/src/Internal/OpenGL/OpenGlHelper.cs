/*
 * Translates the engine's graphics enums into OpenTK's OpenGL ES 2.0 enums, and wraps two GL calls
 * that hand back object names. Each converter is a switch or a two-way test whose default branch
 * catches every value not listed, so an unknown value maps to a fallback rather than failing.
 * PrimitiveType2Gl is the only converter that throws. Format2Gl and PixelType2Gl are used as a
 * pair to describe one pixel upload.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;
using Pulse.Graphics.States;
using BufferUsage = Pulse.Graphics.BufferUsage;
using PrimitiveType = Pulse.Graphics.PrimitiveType;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// Turns the engine's enums into OpenGL ES 2.0 ones, and wraps the GL calls that return a name.
    /// </summary>
    internal static class OpenGlHelper
    {
        public static int GenBuffer()
        {
            int buffer;
            // Asks GL for exactly one buffer name and returns it; per GL, the name has no storage
            // until it is bound and filled.
            GL.GenBuffers(1, out buffer);
            return buffer;
        }

        public static int GetUniformLocation(int program, string name)
        {
            // Per GL, the result is -1 when the program has no active uniform of that name.
            return GL.GetUniformLocation(program, name);
        }

        /// <summary>
        /// Every 16- and 32-bit colour format is uploaded as RGBA (BGRA pixels are swapped when the
        /// image is decoded); PVRTC formats name their compressed GL formats.
        /// </summary>
        public static PixelFormat Format2Gl(SurfaceFormat format)
        {
            // The format names the channels and PixelType2Gl the bit packing; for example, Rgb565
            // gives (Rgb, UnsignedShort565) and Rgba4444 gives (Rgba, UnsignedShort4444).
            // Rgba8888, the packed 4444 and 5551 formats and any unlisted value all fall to Rgba.
            switch (format)
            {
                case SurfaceFormat.Rgb888:
                case SurfaceFormat.Rgb565:
                    return PixelFormat.Rgb;
                case SurfaceFormat.Luminance:
                    return PixelFormat.Luminance;
                case SurfaceFormat.LuminanceAlpha:
                    return PixelFormat.LuminanceAlpha;
                case SurfaceFormat.Alpha:
                    return PixelFormat.Alpha;
                case SurfaceFormat.RgbPvrtc2:
                    // The PVRTC values are cast from All because that enum holds the constants of
                    // the IMG PVRTC extension.
                    return (PixelFormat)All.CompressedRgbPvrtc2Bppv1Img;
                case SurfaceFormat.RgbaPvrtc2:
                    return (PixelFormat)All.CompressedRgbaPvrtc2Bppv1Img;
                case SurfaceFormat.RgbPvrtc4:
                    return (PixelFormat)All.CompressedRgbPvrtc4Bppv1Img;
                case SurfaceFormat.RgbaPvrtc4:
                    return (PixelFormat)All.CompressedRgbaPvrtc4Bppv1Img;
                default:
                    return PixelFormat.Rgba;
            }
        }

        public static PixelType PixelType2Gl(SurfaceFormat format)
        {
            // Packed 16-bit formats share one GL type per bit layout, so Rgba4444 and Argb4444
            // both become UnsignedShort4444. Every byte-per-channel format, including Rgb888 and
            // the luminance and alpha ones, falls to UnsignedByte.
            switch (format)
            {
                case SurfaceFormat.Rgb565:
                    return PixelType.UnsignedShort565;
                case SurfaceFormat.Rgba4444:
                case SurfaceFormat.Argb4444:
                    return PixelType.UnsignedShort4444;
                case SurfaceFormat.Rgba5551:
                case SurfaceFormat.Argb1555:
                    return PixelType.UnsignedShort5551;
                default:
                    return PixelType.UnsignedByte;
            }
        }

        public static OpenTK.Graphics.ES20.BufferUsage BufferUsage2Gl(BufferUsage usage)
        {
            // Two-way mapping: Static gives StaticDraw, and every other usage gives DynamicDraw.
            return usage == BufferUsage.Static ? OpenTK.Graphics.ES20.BufferUsage.StaticDraw : OpenTK.Graphics.ES20.BufferUsage.DynamicDraw;
        }

        public static OpenTK.Graphics.ES20.PrimitiveType PrimitiveType2Gl(PrimitiveType primitiveType)
        {
            switch (primitiveType)
            {
                case PrimitiveType.TriangleList:
                    return OpenTK.Graphics.ES20.PrimitiveType.Triangles;
                case PrimitiveType.TriangleStrip:
                    return OpenTK.Graphics.ES20.PrimitiveType.TriangleStrip;
                case PrimitiveType.LineList:
                    return OpenTK.Graphics.ES20.PrimitiveType.Lines;
                case PrimitiveType.LineStrip:
                    return OpenTK.Graphics.ES20.PrimitiveType.LineStrip;
                default:
                    // Unlike the other converters there is no fallback, so a value with no GL
                    // primitive throws instead of drawing a different shape.
                    throw new ArgumentOutOfRangeException("primitiveType");
            }
        }

        public static DrawElementsType IndexSize2Gl(IndexSize size)
        {
            // Only two GL index types are reachable: UnsignedByte, or UnsignedShort for any other
            // size.
            return size == IndexSize.UnsignedByte ? DrawElementsType.UnsignedByte : DrawElementsType.UnsignedShort;
        }

        public static BlendEquationMode BlendFunction2Gl(BlendFunction function)
        {
            switch (function)
            {
                case BlendFunction.Subtract:
                    return BlendEquationMode.FuncSubtract;
                case BlendFunction.ReverseSubtract:
                    return BlendEquationMode.FuncReverseSubtract;
                default:
                    // Add is the fallback for Add and any unlisted function.
                    return BlendEquationMode.FuncAdd;
            }
        }

        public static BlendingFactorSrc BlendFactorSrc2Gl(BlendFactor factor)
        {
            // The shared switch returns the GL constant as an int. It can be cast to either OpenTK
            // enum because GL uses the same constants for source and destination factors.
            return (BlendingFactorSrc)BlendFactor2Gl(factor);
        }

        public static BlendingFactorDest BlendFactorDst2Gl(BlendFactor factor)
        {
            return (BlendingFactorDest)BlendFactor2Gl(factor);
        }

        /// <summary>
        /// For example, InverseSourceAlpha gives GL's ONE_MINUS_SRC_ALPHA. The default branch
        /// yields OneMinusDstAlpha, so any factor not listed lands there.
        /// </summary>
        private static int BlendFactor2Gl(BlendFactor factor)
        {
            switch (factor)
            {
                case BlendFactor.Zero:
                    return (int)BlendingFactorSrc.Zero;
                case BlendFactor.One:
                    return (int)BlendingFactorSrc.One;
                case BlendFactor.SourceColor:
                    return (int)BlendingFactorSrc.SrcColor;
                case BlendFactor.InverseSourceColor:
                    return (int)BlendingFactorSrc.OneMinusSrcColor;
                case BlendFactor.SourceAlpha:
                    return (int)BlendingFactorSrc.SrcAlpha;
                case BlendFactor.InverseSourceAlpha:
                    return (int)BlendingFactorSrc.OneMinusSrcAlpha;
                case BlendFactor.DestinationColor:
                    return (int)BlendingFactorSrc.DstColor;
                case BlendFactor.InverseDestinationColor:
                    return (int)BlendingFactorSrc.OneMinusDstColor;
                case BlendFactor.DestinationAlpha:
                    return (int)BlendingFactorSrc.DstAlpha;
                default:
                    return (int)BlendingFactorSrc.OneMinusDstAlpha;
            }
        }

        public static TextureMinFilter MinFilter2Gl(TextureFilter filter)
        {
            switch (filter)
            {
                case TextureFilter.Nearest:
                    return TextureMinFilter.Nearest;
                case TextureFilter.NearestMipMapLinear:
                    return TextureMinFilter.NearestMipmapLinear;
                default:
                    // Linear and any mipmap mode not listed fall back to Linear.
                    return TextureMinFilter.Linear;
            }
        }

        /// <summary>
        /// Magnification has no mipmaps, so only nearest or linear.
        /// </summary>
        public static TextureMagFilter MagFilter2Gl(TextureFilter filter)
        {
            // For example, NearestMipMapLinear gives Nearest here, while MinFilter2Gl gives
            // NearestMipmapLinear.
            return filter == TextureFilter.Linear ? TextureMagFilter.Linear : TextureMagFilter.Nearest;
        }

        public static TextureWrapMode AddressMode2Gl(TextureAddressMode mode)
        {
            switch (mode)
            {
                case TextureAddressMode.Wrap:
                    return TextureWrapMode.Repeat;
                case TextureAddressMode.Mirror:
                    return TextureWrapMode.MirroredRepeat;
                default:
                    // Modes other than Wrap and Mirror clamp to the edge.
                    return TextureWrapMode.ClampToEdge;
            }
        }

        public static StencilFunction CompareFunc2Gl(CompareFunction function)
        {
            // Always is the fallback, so an unlisted function lets every comparison pass.
            switch (function)
            {
                case CompareFunction.Never:
                    return StencilFunction.Never;
                case CompareFunction.Less:
                    return StencilFunction.Less;
                case CompareFunction.LessOrEqual:
                    return StencilFunction.Lequal;
                case CompareFunction.Greater:
                    return StencilFunction.Greater;
                case CompareFunction.GreaterOrEqual:
                    return StencilFunction.Gequal;
                case CompareFunction.Equal:
                    return StencilFunction.Equal;
                case CompareFunction.NotEqual:
                    return StencilFunction.Notequal;
                default:
                    return StencilFunction.Always;
            }
        }

        public static StencilOp StencilOperation2Gl(StencilOperation operation)
        {
            // Keep is the fallback, leaving the stencil value unchanged for any unlisted
            // operation.
            switch (operation)
            {
                case StencilOperation.Zero:
                    return StencilOp.Zero;
                case StencilOperation.Replace:
                    return StencilOp.Replace;
                case StencilOperation.Increment:
                    return StencilOp.Incr;
                case StencilOperation.Decrement:
                    return StencilOp.Decr;
                case StencilOperation.Invert:
                    return StencilOp.Invert;
                default:
                    return StencilOp.Keep;
            }
        }
    }
}
