// Stands in for the OpenTK.Graphics.ES20 enums of Xamarin's OpenTK that the engine names; the
// values are OpenGL ES 2.0's.
using System;

namespace OpenTK.Graphics.ES20
{
	/// <summary>
	/// Only seven members here, where OpenTK's All lists the whole ES 2.0 and extension set;
	/// Oes.MapBuffer and UnmapBuffer cast their target to BufferTarget.
	/// </summary>
	public enum All
	{
		ArrayBuffer = 0x8892,
		ElementArrayBuffer = 0x8893,
		WriteOnlyOes = 0x88B9,
		CompressedRgbPvrtc4Bppv1Img = 0x8C00,
		CompressedRgbPvrtc2Bppv1Img = 0x8C01,
		CompressedRgbaPvrtc4Bppv1Img = 0x8C02,
		CompressedRgbaPvrtc2Bppv1Img = 0x8C03
	}

	public enum BufferTarget
	{
		ArrayBuffer = 0x8892,
		ElementArrayBuffer = 0x8893
	}

	public enum BufferUsage
	{
		StaticDraw = 0x88E4,
		DynamicDraw = 0x88E8
	}

	[Flags]
	public enum ClearBufferMask
	{
		DepthBufferBit = 0x100,
		StencilBufferBit = 0x400,
		ColorBufferBit = 0x4000
	}

	public enum EnableCap
	{
		StencilTest = 0x0B90,
		Blend = 0x0BE2,
		ScissorTest = 0x0C11
	}

	public enum BlendEquationMode
	{
		FuncAdd = 0x8006,
		FuncSubtract = 0x800A,
		FuncReverseSubtract = 0x800B
	}

	public enum BlendingFactorSrc
	{
		Zero = 0,
		One = 1,
		SrcColor = 0x0300,
		OneMinusSrcColor = 0x0301,
		SrcAlpha = 0x0302,
		OneMinusSrcAlpha = 0x0303,
		DstAlpha = 0x0304,
		OneMinusDstAlpha = 0x0305,
		DstColor = 0x0306,
		OneMinusDstColor = 0x0307
	}

	/// <summary>
	/// Empty in this stub, unlike OpenTK's, which names the destination factors; only cast ints fit
	/// the dstRGB and dstAlpha of BlendFuncSeparate.
	/// </summary>
	public enum BlendingFactorDest
	{
	}

	public enum StencilFunction
	{
		Never = 0x0200,
		Less = 0x0201,
		Equal = 0x0202,
		Lequal = 0x0203,
		Greater = 0x0204,
		Notequal = 0x0205,
		Gequal = 0x0206,
		Always = 0x0207
	}

	public enum StencilOp
	{
		Zero = 0,
		Invert = 0x150A,
		Keep = 0x1E00,
		Replace = 0x1E01,
		Incr = 0x1E02,
		Decr = 0x1E03
	}

	/// <summary>
	/// OpenTK's Points, LineLoop and TriangleFan are absent here.
	/// </summary>
	public enum PrimitiveType
	{
		Lines = 1,
		LineStrip = 3,
		Triangles = 4,
		TriangleStrip = 5
	}

	public enum DrawElementsType
	{
		UnsignedByte = 0x1401,
		UnsignedShort = 0x1403
	}

	public enum TextureTarget
	{
		Texture2D = 0x0DE1
	}

	public enum TextureUnit
	{
		Texture0 = 0x84C0
	}

	public enum TextureParameterName
	{
		TextureMagFilter = 0x2800,
		TextureMinFilter = 0x2801,
		TextureWrapS = 0x2802,
		TextureWrapT = 0x2803
	}

	public enum TextureMinFilter
	{
		Nearest = 0x2600,
		Linear = 0x2601,
		NearestMipmapLinear = 0x2702
	}

	public enum TextureMagFilter
	{
		Nearest = 0x2600,
		Linear = 0x2601
	}

	public enum TextureWrapMode
	{
		Repeat = 0x2901,
		ClampToEdge = 0x812F,
		MirroredRepeat = 0x8370
	}

	public enum PixelFormat
	{
		Alpha = 0x1906,
		Rgb = 0x1907,
		Rgba = 0x1908,
		Luminance = 0x1909,
		LuminanceAlpha = 0x190A
	}

	public enum PixelType
	{
		UnsignedByte = 0x1401,
		UnsignedShort4444 = 0x8033,
		UnsignedShort5551 = 0x8034,
		UnsignedShort565 = 0x8363
	}

	public enum GetPName
	{
		MaxTextureSize = 0x0D33,
		TextureBinding2D = 0x8069,
		ActiveTexture = 0x84E0,
		MaxVertexAttribs = 0x8869,
		MaxTextureImageUnits = 0x8872,
		ArrayBufferBinding = 0x8894,
		ElementArrayBufferBinding = 0x8895,
		CurrentProgram = 0x8B8D,
		FramebufferBinding = 0x8CA6
	}

	public enum StringName
	{
		Vendor = 0x1F00,
		Renderer = 0x1F01,
		Version = 0x1F02,
		Extensions = 0x1F03
	}

	public enum FramebufferTarget
	{
		Framebuffer = 0x8D40
	}

	public enum FramebufferSlot
	{
		ColorAttachment0 = 0x8CE0
	}

	public enum ShaderType
	{
		FragmentShader = 0x8B30,
		VertexShader = 0x8B31
	}

	public enum ShaderParameter
	{
		ShaderType = 0x8B4F,
		CompileStatus = 0x8B81,
		InfoLogLength = 0x8B84
	}

	public enum ProgramParameter
	{
		LinkStatus = 0x8B82,
		InfoLogLength = 0x8B84,
		AttachedShaders = 0x8B85
	}

	public enum VertexAttribPointerType
	{
		UnsignedByte = 0x1401,
		Float = 0x1406
	}
}
