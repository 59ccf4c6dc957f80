// Stands in for OpenTK.Graphics.ES20.GL of Xamarin's OpenTK. There is no GPU and no GL ES context
// here, so nothing is drawn: the calls keep only the state that a caller reads back, as a GL ES 2.0
// device keeps it: the names made by Gen* and Create* until deleted, the bindings, shader compile
// and program link status, uniform locations, the GetInteger limits (8 texture units, 2048-pixel
// textures) and mapped buffer memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace OpenTK.Graphics.ES20
{
	public static class GL
	{
		private const int MaxTextureImageUnits = 8;
		private const int MaxTextureSize = 2048;
		private const int MaxVertexAttribs = 8;

		private sealed class Shader
		{
			public ShaderType Type;
			public string Source;
			public bool Compiled;
		}

		private sealed class Program
		{
			public readonly List<int> Shaders = new List<int>();
			public readonly Dictionary<string, int> Uniforms = new Dictionary<string, int>();
			public bool Linked;
			public string Log = string.Empty;
			public string Source = string.Empty;
		}

		private static readonly object Sync = new object();
		private static int _lastName;
		private static readonly HashSet<int> Textures = new HashSet<int>();
		private static readonly Dictionary<int, int> BufferSizes = new Dictionary<int, int>();
		private static readonly Dictionary<int, IntPtr> MappedBuffers = new Dictionary<int, IntPtr>();
		private static readonly HashSet<int> Framebuffers = new HashSet<int>();
		private static readonly Dictionary<int, Shader> Shaders = new Dictionary<int, Shader>();
		private static readonly Dictionary<int, Program> Programs = new Dictionary<int, Program>();
		private static readonly int[] BoundTextures = new int[MaxTextureImageUnits];
		private static int _activeUnit;
		private static int _arrayBuffer;
		private static int _elementArrayBuffer;
		private static int _framebuffer;
		private static int _program;

		/// <summary>
		/// One counter names textures, buffers, framebuffers, shaders and programs alike, and
		/// LoseContext does not reset it: in a fresh process, GenTextures then GenBuffers gives the
		/// buffer 2.
		/// </summary>
		private static int NewName()
		{
			return ++_lastName;
		}

		/// <summary>
		/// The shader of that name; null for a name that is none.
		/// </summary>
		private static Shader ShaderOf(int shader)
		{
			Shader s;
			Shaders.TryGetValue(shader, out s);
			return s;
		}

		/// <summary>
		/// The program of that name; null for a name that is none, and for one that must be linked and
		/// is not.
		/// </summary>
		private static Program ProgramOf(int program, bool linked = false)
		{
			Program p;
			return Programs.TryGetValue(program, out p) && (!linked || p.Linked) ? p : null;
		}

		/// <summary>
		/// The context is gone: every name made in it and every binding with it.
		/// </summary>
		internal static void LoseContext()
		{
			lock (Sync)
			{
				foreach (var memory in MappedBuffers.Values)
				{
					Marshal.FreeHGlobal(memory);
				}
				MappedBuffers.Clear();
				Textures.Clear();
				BufferSizes.Clear();
				Framebuffers.Clear();
				Shaders.Clear();
				Programs.Clear();
				Array.Clear(BoundTextures, 0, BoundTextures.Length);
				_activeUnit = _arrayBuffer = _elementArrayBuffer = _framebuffer = _program = 0;
			}
		}

		/// <summary>
		/// Fixed strings here, not the driver's; every other name, Extensions included, gives only
		/// GL_OES_mapbuffer.
		/// </summary>
		public static string GetString(StringName name)
		{
			switch (name)
			{
				case StringName.Vendor:
					return "OpenTK stand-in";
				case StringName.Renderer:
					return "no GPU";
				case StringName.Version:
					return "OpenGL ES 2.0";
				default:
					return "GL_OES_mapbuffer";
			}
		}

		/// <summary>
		/// The limits are fixed rather than read from a device, and any name not listed gives 0.
		/// </summary>
		public static void GetInteger(GetPName pname, out int @params)
		{
			lock (Sync)
			{
				switch (pname)
				{
					case GetPName.MaxTextureImageUnits:
						@params = MaxTextureImageUnits;
						break;
					case GetPName.MaxTextureSize:
						@params = MaxTextureSize;
						break;
					case GetPName.MaxVertexAttribs:
						@params = MaxVertexAttribs;
						break;
					case GetPName.TextureBinding2D:
						@params = BoundTextures[_activeUnit];
						break;
					case GetPName.ActiveTexture:
						@params = (int)TextureUnit.Texture0 + _activeUnit;
						break;
					case GetPName.ArrayBufferBinding:
						@params = _arrayBuffer;
						break;
					case GetPName.ElementArrayBufferBinding:
						@params = _elementArrayBuffer;
						break;
					case GetPName.CurrentProgram:
						@params = _program;
						break;
					case GetPName.FramebufferBinding:
						@params = _framebuffer;
						break;
					default:
						@params = 0;
						break;
				}
			}
		}

		#region Textures

		/// <summary>
		/// n is ignored: each call makes one name, as GenBuffers and GenFramebuffers do.
		/// </summary>
		public static void GenTextures(int n, out int textures)
		{
			lock (Sync)
			{
				textures = NewName();
				Textures.Add(textures);
			}
		}

		/// <summary>
		/// A deleted texture that is bound to a unit leaves that unit with none.
		/// </summary>
		public static void DeleteTextures(int n, ref int textures)
		{
			lock (Sync)
			{
				if (textures == 0 || !Textures.Remove(textures))
				{
					return;
				}
				for (var i = 0; i < BoundTextures.Length; i++)
				{
					if (BoundTextures[i] == textures)
					{
						BoundTextures[i] = 0;
					}
				}
			}
		}

		public static void ActiveTexture(TextureUnit texture)
		{
			lock (Sync)
			{
				var unit = texture - TextureUnit.Texture0;
				if (unit >= 0 && unit < MaxTextureImageUnits)
				{
					_activeUnit = unit;
				}
			}
		}

		/// <summary>
		/// Binds on the active unit; a name not made yet is made by its first binding.
		/// </summary>
		public static void BindTexture(TextureTarget target, int texture)
		{
			lock (Sync)
			{
				if (texture != 0)
				{
					Textures.Add(texture);
				}
				BoundTextures[_activeUnit] = texture;
			}
		}

		/// <summary>
		/// These keep nothing: texel data, sizes and parameters go unread, where OpenTK hands them
		/// to the driver.
		/// </summary>
		public static void TexImage2D(TextureTarget target, int level, PixelFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels) { }
		public static void TexSubImage2D(TextureTarget target, int level, int xoffset, int yoffset, int width, int height, PixelFormat format, PixelType type, IntPtr pixels) { }
		public static void TexParameter(TextureTarget target, TextureParameterName pname, int param) { }

		#endregion

		#region Buffers

		public static void GenBuffers(int n, out int buffers)
		{
			lock (Sync)
			{
				buffers = NewName();
				BufferSizes[buffers] = 0;
			}
		}

		public static void DeleteBuffers(int n, ref int buffers)
		{
			lock (Sync)
			{
				if (buffers == 0 || !BufferSizes.Remove(buffers))
				{
					return;
				}
				Unmap(buffers);
				if (_arrayBuffer == buffers)
				{
					_arrayBuffer = 0;
				}
				if (_elementArrayBuffer == buffers)
				{
					_elementArrayBuffer = 0;
				}
			}
		}

		public static void BindBuffer(BufferTarget target, int buffer)
		{
			lock (Sync)
			{
				if (buffer != 0 && !BufferSizes.ContainsKey(buffer))
				{
					BufferSizes[buffer] = 0;
				}
				if (target == BufferTarget.ArrayBuffer)
				{
					_arrayBuffer = buffer;
				}
				else
				{
					_elementArrayBuffer = buffer;
				}
			}
		}

		/// <summary>
		/// Any target but ArrayBuffer means the element array binding here, in BindBuffer and the
		/// Oes casts too, where GL rejects an unknown target.
		/// </summary>
		private static int Bound(BufferTarget target)
		{
			return target == BufferTarget.ArrayBuffer ? _arrayBuffer : _elementArrayBuffer;
		}

		/// <summary>
		/// New storage of the given size for the bound buffer; a mapping of the old one ends.
		/// </summary>
		public static void BufferData(BufferTarget target, IntPtr size, IntPtr data, BufferUsage usage)
		{
			lock (Sync)
			{
				var buffer = Bound(target);
				if (buffer == 0 || (long)size < 0)
				{
					return;
				}
				Unmap(buffer);
				// Only the size is kept; data is never read, and BufferSubData keeps nothing.
				BufferSizes[buffer] = (int)size;
			}
		}

		public static void BufferSubData(BufferTarget target, IntPtr offset, IntPtr size, IntPtr data) { }

		private static void Unmap(int buffer)
		{
			IntPtr memory;
			if (MappedBuffers.TryGetValue(buffer, out memory))
			{
				Marshal.FreeHGlobal(memory);
				MappedBuffers.Remove(buffer);
			}
		}

		/// <summary>
		/// The GL_OES_mapbuffer extension.
		/// </summary>
		public static class Oes
		{
			/// <summary>
			/// Memory of the bound buffer's size to write into, until UnmapBuffer; IntPtr.Zero when
			/// no buffer is bound or it is already mapped.
			/// </summary>
			public static IntPtr MapBuffer(All target, All access)
			{
				lock (Sync)
				{
					var buffer = Bound((BufferTarget)target);
					if (buffer == 0 || MappedBuffers.ContainsKey(buffer))
					{
						return IntPtr.Zero;
					}
					// Fresh memory, at least one byte, holding none of the buffer's data; it is
					// freed unread on unmap, and access is ignored.
					var memory = Marshal.AllocHGlobal(Math.Max(1, BufferSizes[buffer]));
					MappedBuffers[buffer] = memory;
					return memory;
				}
			}

			public static bool UnmapBuffer(All target)
			{
				lock (Sync)
				{
					var buffer = Bound((BufferTarget)target);
					if (!MappedBuffers.ContainsKey(buffer))
					{
						return false;
					}
					Unmap(buffer);
					return true;
				}
			}
		}

		#endregion

		#region Framebuffers

		public static void GenFramebuffers(int n, out int framebuffers)
		{
			lock (Sync)
			{
				framebuffers = NewName();
				Framebuffers.Add(framebuffers);
			}
		}

		public static void DeleteFramebuffers(int n, ref int framebuffers)
		{
			lock (Sync)
			{
				if (framebuffers != 0 && Framebuffers.Remove(framebuffers) && _framebuffer == framebuffers)
				{
					_framebuffer = 0;
				}
			}
		}

		public static void BindFramebuffer(FramebufferTarget target, int framebuffer)
		{
			lock (Sync)
			{
				if (framebuffer != 0)
				{
					Framebuffers.Add(framebuffer);
				}
				_framebuffer = framebuffer;
			}
		}

		public static void FramebufferTexture2D(FramebufferTarget target, FramebufferSlot attachment, TextureTarget textarget, int texture, int level) { }

		#endregion

		#region Shaders and programs

		public static int CreateShader(ShaderType type)
		{
			lock (Sync)
			{
				var name = NewName();
				Shaders[name] = new Shader { Type = type };
				return name;
			}
		}

		public static void ShaderSource(int shader, string source)
		{
			lock (Sync)
			{
				var s = ShaderOf(shader);
				if (s == null)
				{
					return;
				}
				s.Source = source;
			}
		}

		/// <summary>
		/// No GLSL compiler is here: a shader compiles when it has source text.
		/// </summary>
		public static void CompileShader(int shader)
		{
			lock (Sync)
			{
				var s = ShaderOf(shader);
				if (s == null)
				{
					return;
				}
				s.Compiled = !string.IsNullOrWhiteSpace(s.Source);
			}
		}

		public static void GetShader(int shader, ShaderParameter pname, out int @params)
		{
			lock (Sync)
			{
				var s = ShaderOf(shader);
				@params = 0;
				if (s == null)
				{
					return;
				}
				switch (pname)
				{
					case ShaderParameter.CompileStatus:
						@params = s.Compiled ? 1 : 0;
						break;
					case ShaderParameter.ShaderType:
						@params = (int)s.Type;
						break;
					case ShaderParameter.InfoLogLength:
						@params = s.Compiled ? 0 : ShaderLog(s).Length + 1;
						break;
				}
			}
		}

		private static string ShaderLog(Shader s)
		{
			return s.Compiled ? string.Empty : "ERROR: 0:1: '' : shader has no source";
		}

		public static string GetShaderInfoLog(int shader)
		{
			lock (Sync)
			{
				Shader s;
				return Shaders.TryGetValue(shader, out s) ? ShaderLog(s) : string.Empty;
			}
		}

		public static void DeleteShader(int shader)
		{
			lock (Sync)
			{
				// Removed at once even when attached, where GL only flags it; the program still
				// counts the name in AttachedShaders, but LinkProgram skips it.
				Shaders.Remove(shader);
			}
		}

		public static int CreateProgram()
		{
			lock (Sync)
			{
				var name = NewName();
				Programs[name] = new Program();
				return name;
			}
		}

		public static void AttachShader(int program, int shader)
		{
			lock (Sync)
			{
				var p = ProgramOf(program);
				if (p == null || ShaderOf(shader) == null)
				{
					return;
				}
				if (!p.Shaders.Contains(shader))
				{
					p.Shaders.Add(shader);
				}
			}
		}

		public static void DetachShader(int program, int shader)
		{
			lock (Sync)
			{
				Program p;
				if (Programs.TryGetValue(program, out p))
				{
					p.Shaders.Remove(shader);
				}
			}
		}

		/// <summary>
		/// Ignored: LinkProgram uses no attribute locations.
		/// </summary>
		public static void BindAttribLocation(int program, int index, string name) { }

		/// <summary>
		/// A program links when one compiled vertex shader and one compiled fragment shader are
		/// attached; linking forgets its uniform locations.
		/// </summary>
		public static void LinkProgram(int program)
		{
			lock (Sync)
			{
				var p = ProgramOf(program);
				if (p == null)
				{
					return;
				}
				var shaders = p.Shaders.Where(Shaders.ContainsKey).Select(s => Shaders[s]).ToList();
				var vertex = shaders.Count(s => s.Type == ShaderType.VertexShader);
				var fragment = shaders.Count(s => s.Type == ShaderType.FragmentShader);
				p.Linked = vertex == 1 && fragment == 1 && shaders.All(s => s.Compiled);
				p.Log = p.Linked ? string.Empty : "error: a vertex and a fragment shader, both compiled, must be attached";
				p.Source = string.Join("\n", shaders.Select(s => s.Source));
				p.Uniforms.Clear();
			}
		}

		public static void GetProgram(int program, ProgramParameter pname, out int @params)
		{
			lock (Sync)
			{
				var p = ProgramOf(program);
				@params = 0;
				if (p == null)
				{
					return;
				}
				switch (pname)
				{
					case ProgramParameter.LinkStatus:
						@params = p.Linked ? 1 : 0;
						break;
					case ProgramParameter.AttachedShaders:
						@params = p.Shaders.Count;
						break;
					case ProgramParameter.InfoLogLength:
						@params = p.Log.Length == 0 ? 0 : p.Log.Length + 1;
						break;
				}
			}
		}

		public static string GetProgramInfoLog(int program)
		{
			lock (Sync)
			{
				Program p;
				return Programs.TryGetValue(program, out p) ? p.Log : string.Empty;
			}
		}

		public static void DeleteProgram(int program)
		{
			lock (Sync)
			{
				// Deleted at once even while in use, dropping CurrentProgram to 0, where GL waits
				// until the program is no longer current.
				if (Programs.Remove(program) && _program == program)
				{
					_program = 0;
				}
			}
		}

		public static void UseProgram(int program)
		{
			lock (Sync)
			{
				if (program != 0 && ProgramOf(program, true) == null)
				{
					return;
				}
				_program = program;
			}
		}

		private static bool Names(Program p, string name)
		{
			return Regex.IsMatch(p.Source, @"\b" + Regex.Escape(name) + @"\b");
		}

		/// <summary>
		/// The location of a name that the linked program's sources use; -1 for any other.
		/// </summary>
		public static int GetUniformLocation(int program, string name)
		{
			lock (Sync)
			{
				var p = ProgramOf(program, true);
				if (p == null)
				{
					return -1;
				}
				int location;
				if (!p.Uniforms.TryGetValue(name, out location))
				{
					// Any whole word of the joined sources matches, declared uniform or not, so a
					// function name such as main gets a location too; locations follow query
					// order: the first new name gets 0, the next 1, and relinking starts again at
					// 0.
					location = Names(p, name) ? p.Uniforms.Count : -1;
					if (location >= 0)
					{
						p.Uniforms[name] = location;
					}
				}
				return location;
			}
		}

		#endregion

		#region State that draws (nothing to keep)

		public static void Enable(EnableCap cap) { }
		public static void Disable(EnableCap cap) { }
		public static void BlendEquationSeparate(BlendEquationMode modeRGB, BlendEquationMode modeAlpha) { }
		public static void BlendFuncSeparate(BlendingFactorSrc srcRGB, BlendingFactorDest dstRGB, BlendingFactorSrc srcAlpha, BlendingFactorDest dstAlpha) { }
		public static void ColorMask(bool red, bool green, bool blue, bool alpha) { }
		public static void StencilFunc(StencilFunction func, int @ref, int mask) { }
		public static void StencilMask(int mask) { }
		public static void StencilOp(StencilOp fail, StencilOp zfail, StencilOp zpass) { }
		public static void Scissor(int x, int y, int width, int height) { }
		public static void Viewport(int x, int y, int width, int height) { }
		public static void ClearColor(float red, float green, float blue, float alpha) { }
		public static void ClearDepth(float depth) { }
		public static void ClearStencil(int s) { }
		public static void Clear(ClearBufferMask mask) { }
		public static void EnableVertexAttribArray(int index) { }
		public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, IntPtr ptr) { }
		public static void DrawArrays(PrimitiveType mode, int first, int count) { }
		public static void DrawElements(PrimitiveType mode, int count, DrawElementsType type, IntPtr indices) { }
		public static void Uniform1(int location, int x) { }
		public static void Uniform1(int location, float x) { }
		public static void Uniform2(int location, float x, float y) { }
		public static void Uniform3(int location, float x, float y, float z) { }
		public static void Uniform4(int location, float x, float y, float z, float w) { }
		public static void UniformMatrix2(int location, int count, bool transpose, float[] value) { }
		public static void UniformMatrix3(int location, int count, bool transpose, float[] value) { }

		#endregion
	}
}
