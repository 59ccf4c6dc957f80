/*
 * Implements the OpenGL ES 2.0 graphics device on a game view, keeping the states callers request
 * apart from the states GL currently has. Callers set BlendState, RasterizerState, StencilState,
 * Textures, SamplerStates, Program and the buffers, and nothing reaches GL until a draw. At that
 * point ApplyDeviceState picks a program and pushes projection, rasterizer, blend, stencil and
 * texture state; the draw then binds buffers and attribute arrays. The _cur* fields mirror what GL
 * holds so that unchanged state is skipped, and Reset nulls them to force a full re-send. Context
 * loss and return, reported by the game view, drive Initialize and the lost events.
 */
#region Using Directives

using System;
using OpenTK.Graphics.ES20;
using OpenTK.Graphics;
using Pulse.Graphics;
using Pulse.Graphics.States;
using Pulse.Internal.OpenGL.States;
using BufferUsage = Pulse.Graphics.BufferUsage;
using PrimitiveType = Pulse.Graphics.PrimitiveType;

#endregion

namespace Pulse.Internal.OpenGL
{
    internal abstract class OpenGlAbstractGraphicsDevice : Disposable, IGraphicsDevice
    {
        #region Fields

        /// <summary>
        /// Number of vertex attribute slots tracked; element locations from a layout must lie in 0
        /// to 7 to index _vertexAttributeArrays.
        /// </summary>
        private const int MaxVertexAttributeArrayLocation = 8;
        private readonly IOpenGlGameView _gameView;

        // Default states
        private readonly OpenGlBlendState _glBlendState;
        private readonly OpenGlRasterizerState _glRasterizerState;
        private readonly OpenGlStencilState _glStencilState;
        private readonly OpenGlSamplerState _glSamplerState;
        /// <summary>
        /// Built-in programs indexed by the numeric ProgramDefines value. The array has 15 slots,
        /// and only the five combinations set up in the constructor are filled; the others stay
        /// null.
        /// </summary>
        private readonly OpenGlShaderProgram[] _defaultPrograms;

        // Binded resources
        private OpenGlAbstractTargetView _curTargetView;
        /// <summary>
        /// The _cur* fields record what was last sent to GL. Null means unknown, so the next apply
        /// or bind re-sends that state.
        /// </summary>
        private OpenGlShaderProgram _curProgram;
        private OpenGlBlendState _curBlendState;
        private OpenGlRasterizerState _curRasterState;
        private OpenGlStencilState _curStensilState;
        private OpenGlAbstractVertexBuffer _curVertexBuffer;
        private OpenGlAbstractIndexBuffer _curIndexBuffer;

        // Applyed state (cached)
        private Texture[] _textures;
        /// <summary>
        /// Per-unit arrays sized to Info.MaxTextureUnit. Textures and SamplerStates hand them out
        /// by reference, so callers write entries directly and ApplyTextures2Gl reads them on every
        /// draw.
        /// </summary>
        private SamplerState[] _samplerStates;
        /// <summary>
        /// Attribute arrays are created lazily, one per location, and cleared by Reset.
        /// </summary>
        private OpenGlVertexAttributeArray[] _vertexAttributeArrays;

        private GraphicsDeviceStatus _status;
        private GraphicsDeviceInfo _info;

        /// <summary>
        /// Buffers chosen for the next draw through Indices and SetVertexBuffer. They are kept
        /// apart from _curIndexBuffer and _curVertexBuffer, which track what GL has bound.
        /// </summary>
        private OpenGlAbstractIndexBuffer _indexBuffer;
        private OpenGlAbstractVertexBuffer _vertexBuffer;

        /// <summary>
        /// Program chosen by the caller. Null makes ApplyDeviceState fall back to a default program
        /// picked from the texture in unit 0.
        /// </summary>
        private OpenGlShaderProgram _currentProgram;

        #endregion Fields

        #region Events

        /// <summary>
        /// DeviceReady and GraphicsContextualReady are both raised at the end of Initialize;
        /// DeviceLost and GraphicsContextualLost are raised from OnContextLost.
        /// </summary>
        public event Action DeviceReady;
        public event Action DeviceLost;

        public event Action GraphicsContextualReady;
        public event Action GraphicsContextualLost;

        #endregion

        #region Ctor

        /// <summary>
        /// Starts in the Lost status, subscribes to the game view, and builds the default states
        /// and five default programs. It then calls Initialize, which queries GL limits through
        /// GetInfo, so a GL context must be current when a subclass is constructed.
        /// </summary>
        protected OpenGlAbstractGraphicsDevice(IOpenGlGameView gameView)
        {
            _status = GraphicsDeviceStatus.Lost;

            _gameView = gameView;

            _gameView.DisplayModeChange += OnDisplayModeChange;
            _gameView.ContextReady += OnContextReady;
            _gameView.ContextLost += OnContextLost;
            _gameView.SwappingBuffers += OnSwappingBuffers;

            // The default projection is a parallel projection over the unit rectangle from (0,0)
            // to (1,1).
            ProjectionState = new OpenGlProjectionState(new ProjectionDescription { ParallelProjection = new RectangleF(0, 0, 1, 1) });

            // Default states
            _glBlendState = new OpenGlBlendState(this, BlendDescription.Disabled);
            // These four default states are what Reset restores and what Dispose releases.
            _glRasterizerState = new OpenGlRasterizerState(this, RasterizerDescription.ScissorDisableViewPortDisable);
            _glStencilState = new OpenGlStencilState(this, StencilDescription.Disabled);
            _glSamplerState = new OpenGlSamplerState(this, SamplerDescription.LinearClamp);

            // Default programs
            _defaultPrograms = new OpenGlShaderProgram[15];

            // Each call stores its program at the slot equal to the numeric value of the defines,
            // which is the same index ApplyDeviceState computes from the unit 0 texture.
            SetupDefaultProgram(ProgramDefines.Coloring);
            SetupDefaultProgram(ProgramDefines.Texturing);
            SetupDefaultProgram(ProgramDefines.Texturing | ProgramDefines.PremultAlpha);
            SetupDefaultProgram(ProgramDefines.Texturing | ProgramDefines.AlphaTexture);
            SetupDefaultProgram(ProgramDefines.Texturing | ProgramDefines.AlphaTexture | ProgramDefines.PremultAlpha);

            Initialize();
        }

        #endregion

        #region Factory

        public abstract T CreateTexture<T>(SurfaceFormat format, int width, int height, bool premultipliedAlpha, IntPtr data) where T : Texture;
       
        public abstract T CreateRenderTarget<T>(SurfaceFormat format, int width, int height, bool premultiplied) where T : Texture;
       
        public abstract IndexBuffer CreateIndexBuffer(IndexSize size, int indexCount, BufferUsage usage);
       
        public abstract VertexBuffer CreateVertexBuffer(VertexDescription description, int vertexCount, BufferUsage usage);

        protected abstract GraphicsDeviceInfo GetInfo();
        #endregion

        #region IGraphicsDevice

        /// <summary>
        /// The getter returns the caller's choice, not the default program in use. The setter
        /// issues glUseProgram only when the reference changes; a value that is not an
        /// OpenGlShaderProgram, such as null, leaves _currentProgram null so that draws use the
        /// default programs.
        /// </summary>
        public IProgram Program
        {
            get
            {
                return _currentProgram;
            }
            set
            {
                if (_currentProgram != value)
                {
                    _currentProgram = value as OpenGlShaderProgram;

                    if (_currentProgram != null)
                    {
                        GL.UseProgram(_currentProgram.Id);
                        _curProgram = _currentProgram;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a default program with the given defines and caches it; the double cast turns
        /// the flag value into its array index.
        /// </summary>
        private void SetupDefaultProgram(ProgramDefines defines)
        {
            var program = CreateProgram(new ProgramDescription { Defines = (ulong)defines, Type = typeof(IDefaultProgram) })
                as OpenGlShaderProgram;
            _defaultPrograms[(int)(ulong)defines] = program;
        }

        /// <summary>
        /// Maps the requested interface type to a concrete program and initializes it with the
        /// description's defines. An unrecognized type returns null without error.
        /// </summary>
        public AbstractProgram CreateProgram(ProgramDescription description)
        {
            OpenGlShaderProgram program = null;
            var type = description.Type;

            if (type == typeof(IDefaultProgram))
            {
                program = new OpenGl20DefaultProgram(this);
            }
            else if (type == typeof(IBrightnessProgram))
            {
                program = new BrightnessProgram(this);
            }
            else if (type == typeof(IContrastProgram))
            {
                program = new ContrastProgram(this);
            }
            else if (type == typeof(ISaturationProgram))
            {
                program = new SaturationProgram(this);
            }
            else if (type == typeof(IHueProgram))
            {
                program = new HueProgram(this);
            }
            else if (type == typeof(IBlurProgram))
            {
                program = new BlurProgram(this);
            }

            if (program != null)
            {
                program.Initialize(description.Defines);
            }

            return program;
        }
        #region Create State

        /// <summary>
        /// Builds the OpenGL state matching T and casts the description to the matching description
        /// type, so a mismatched description throws InvalidCastException. An unrecognized T yields
        /// null.
        /// </summary>
        public T CreateState<T>(IGraphicsResourceDescription description) where T:class
        {
            var type = typeof(T);

            if (type == typeof(BlendState))
            {
                return new OpenGlBlendState(this, (BlendDescription)description) as T;
            }
            if (type == typeof(RasterizerState))
            {
                return new OpenGlRasterizerState(this, (RasterizerDescription)description) as T;
            }
            if (type == typeof(StencilState))
            {
                return new OpenGlStencilState(this, (StencilDescription)description) as T;
            }
            if (type == typeof(SamplerState))
            {
                return new OpenGlSamplerState(this, (SamplerDescription)description) as T;
            }
            if (type == typeof(ProjectionState))
            {
                // Projection state is the only state built without a device reference.
                return new OpenGlProjectionState((ProjectionDescription)description) as T;
            }

            return default(T);
        }

        #endregion

        /// <summary>
        /// Runs at construction and on every context return. It reads limits from GL, reallocates
        /// the per-unit and attribute arrays (dropping any textures callers had set), resets cached
        /// state, marks the device Normal and raises both ready events. Status is already Normal
        /// when the handlers run.
        /// </summary>
        private void Initialize()
        {
            _info = GetInfo();

            _textures = new Texture[_info.MaxTextureUnit];
            _samplerStates = new SamplerState[_info.MaxTextureUnit];
            _vertexAttributeArrays = new OpenGlVertexAttributeArray[MaxVertexAttributeArrayLocation];

            Reset();

            _status = GraphicsDeviceStatus.Normal;
           

            if (DeviceReady != null)
            {
                DeviceReady();
            }
            if(GraphicsContextualReady!=null)
            {
                GraphicsContextualReady();
            }
        }


        void OnContextReady()
        {
            Initialize();
        }

        void OnSwappingBuffers()
        {
          
        }

        /// <summary>
        /// Clears the caller's program so that no program from the lost context stays selected.
        /// DeviceLost runs while Status still reads the old value; GraphicsContextualLost runs
        /// after Status has become Lost.
        /// </summary>
        void OnContextLost()
        {
            _currentProgram = null;
            if (DeviceLost != null)
            {
                DeviceLost();
            }
            _status = GraphicsDeviceStatus.Lost;

            if(GraphicsContextualLost!=null)
            {
                GraphicsContextualLost();  
            }
        }

        /// <summary>
        /// A display mode change goes through Reset: it reselects the game view framebuffer view
        /// and forces all state to be re-sent on the next draw.
        /// </summary>
        void OnDisplayModeChange(Platform.DisplayMode mode)
        {
            Reset();
        }

        /// <summary>
        /// Points each attribute the program uses at its data. With a bound buffer, vertexData is
        /// IntPtr.Zero and the result is a byte offset into the buffer; for example, element offset
        /// 8 gives pointer 8. With buffer id 0 the pointer is an address in client memory. Elements
        /// at location -1 are skipped.
        /// </summary>
        void SetVertexData(int vertexBufferId, OpenGlInputLayout layout, IntPtr vertexData)
        {
            foreach (var element in layout.Elements)
            {
                if (element.Location != -1)
                {
                    // Location indexes an array of MaxVertexAttributeArrayLocation entries, so it
                    // must be below 8.
                    var vertexAttributeArray = _vertexAttributeArrays[element.Location];

                    if (vertexAttributeArray == null)
                    {
                        vertexAttributeArray = new OpenGlVertexAttributeArray(element.Location);
                        _vertexAttributeArrays[element.Location] = vertexAttributeArray;
                    }

                    vertexAttributeArray.Set(vertexBufferId, element.Format, layout.Stride, IntPtr.Add(vertexData, element.Offset));
                }
            }
        }

        /// <summary>
        /// Skips glBindBuffer when the cached buffer is already bound, and null binds 0. The buffer
        /// classes also bind through here, which keeps the cache in step with GL.
        /// </summary>
        public void BindIndexBuffer(OpenGlAbstractIndexBuffer indexBuffer)
        {
            if (_curIndexBuffer != indexBuffer)
            {
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexBuffer != null ? indexBuffer.IndexBufferId : 0);
                _curIndexBuffer = indexBuffer;
            }
        }

        /// <summary>
        /// Uses the same caching as BindIndexBuffer for the array buffer. Binding 0 makes attribute
        /// pointers refer to client memory.
        /// </summary>
        public void BindVertexBuffer(OpenGlAbstractVertexBuffer vertexBuffer)
        {
            if (_curVertexBuffer != vertexBuffer)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer != null ? vertexBuffer.VertexBufferId : 0);
                _curVertexBuffer = vertexBuffer;
            }
        }

        public GraphicsDeviceStatus Status { get { return _status; } }

        /// <summary>
        /// Applied to the program on every draw with the target view's vertical scale; this state
        /// is not cached.
        /// </summary>
        public ProjectionState ProjectionState
        {
            get;
            set;
        }

        /// <summary>
        /// BlendState, StencilState and RasterizerState are plain requested values. The Apply
        /// helpers send each one only when it differs from its _cur* copy.
        /// </summary>
        public BlendState BlendState
        {
            get;
            set;
        }

        public StencilState StencilState
        {
            get;
            set;
        }

        public RasterizerState RasterizerState
        {
            get;
            set;
        }

        public Texture[] Textures { get { return _textures; } }

        public SamplerState[] SamplerStates { get { return _samplerStates; } }

        public GraphicsDeviceInfo Info { get { return _info; } }

        #region Create Resource

        /// <summary>
        /// Shorthand that always uses the Rgba8888 format.
        /// </summary>
        public T CreateRenderTarget<T>(int width, int height, bool premultiplied) where T : Texture
        {
            return CreateRenderTarget<T>(SurfaceFormat.Rgba8888, width, height, premultiplied);
        }

        #endregion

        /// <summary>
        /// Binds the render target's framebuffer and attaches its texture as color attachment 0;
        /// with null it binds the game view's framebuffer instead. Either way _curRasterState is
        /// cleared, so the next apply recomputes scissor and viewport for the new target.
        /// </summary>
        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            if (renderTarget != null)
            {
                // A render target not made by this OpenGL backend throws InvalidCastException
                // here.
                var renderTarget2d = (OpenGlRenderTarget2D)renderTarget;

                _curTargetView = renderTarget2d.RenderTargetView;

                GL.BindFramebuffer(FramebufferTarget.Framebuffer, _curTargetView.FrameBufferId);
                GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, TextureTarget.Texture2D, renderTarget2d.TextureId, 0);
                _curRasterState = null;
            }
            else
            {
                _curTargetView = _gameView.FrameBufferView;

                GL.BindFramebuffer(FramebufferTarget.Framebuffer, _curTargetView.FrameBufferId);
                _curRasterState = null;
            }
        }

        /// <summary>
        /// Makes no GL calls and needs the arrays from Initialize. It empties textures, gives every
        /// unit the default sampler, forgets attribute arrays and bound buffers, and restores the
        /// default requested states. It also nulls every _cur* cache and selects the game view
        /// framebuffer view without binding it. The caller's Program is left as it was.
        /// </summary>
        public void Reset()
        {
            for (var i = 0; i < Info.MaxTextureUnit; i++)
            {
                _textures[i] = null;
                _samplerStates[i] = _glSamplerState;
            }

            for (var i = 0; i < MaxVertexAttributeArrayLocation; i++)
            {
                _vertexAttributeArrays[i] = null;
            }

            _curProgram = null;

            BlendState = _glBlendState;
            _curBlendState = null;

            StencilState = _glStencilState;
            _curStensilState = null;

            RasterizerState = _glRasterizerState;
            _curRasterState = null;

            _curIndexBuffer = null;
            _curVertexBuffer = null;

            _curTargetView = _gameView.FrameBufferView;
        }

        /// <summary>
        /// The setter casts, so an index buffer from another backend throws. Nothing is bound until
        /// an indexed draw.
        /// </summary>
        public IndexBuffer Indices
        {
            set { _indexBuffer = (OpenGlAbstractIndexBuffer)value; }
            get { return _indexBuffer; }
        }

        /// <summary>
        /// Clears only the color plane; the zero depth and stencil values are passed along but not
        /// cleared.
        /// </summary>
        public void Clear(Color color)
        {
            Clear(ClearPlane.Color, color, 0, 0);
        }

        /// <summary>
        /// Applies rasterizer state first so the scissor and viewport of the current target are in
        /// effect for the clear. Color bytes map to 0..1; for example, 255 gives 1.0 and 128 gives
        /// about 0.502. Each ClearPlane flag adds its GL buffer bit.
        /// </summary>
        public void Clear(ClearPlane plane, Color color, float depth, int stencil)
        {
            ApplyRasterizeState2Gl();

            GL.ClearColor(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
            GL.ClearDepth(depth);
            GL.ClearStencil(stencil);
            ClearBufferMask mask = 0;

            if ((plane & ClearPlane.Color) != 0)
            {
                mask |= ClearBufferMask.ColorBufferBit;
            }

            if ((plane & ClearPlane.Depth) != 0)
            {
                mask |= ClearBufferMask.DepthBufferBit;
            }

            if ((plane & ClearPlane.Stencil) != 0)
            {
                mask |= ClearBufferMask.StencilBufferBit;
            }

            GL.Clear(mask);
        }

        /// <summary>
        /// Only records the buffer; binding waits for a draw call.
        /// </summary>
        public void SetVertexBuffer(VertexBuffer buffer)
        {
            _vertexBuffer = (OpenGlAbstractVertexBuffer)buffer;
        }

        /// <summary>
        /// Unbinds any element buffer, binds the selected vertex buffer and lets the program map
        /// the buffer's description to attribute locations. primitiveCount goes straight to
        /// glDrawArrays as its count argument. With no vertex buffer set, _vertexBuffer is null and
        /// this throws.
        /// </summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            // ApplyDeviceState runs first so that the program whose attributes are processed below
            // is the one GL is using.
            var program = ApplyDeviceState();

            BindIndexBuffer(null);
            BindVertexBuffer(_vertexBuffer);
            var layout = program.ProcessVertices(_vertexBuffer.Description);
            SetVertexData(_vertexBuffer.VertexBufferId, layout, IntPtr.Zero);

            GL.DrawArrays(OpenGlHelper.PrimitiveType2Gl(primitiveType), startVertex, primitiveCount);
        }

        /// <summary>
        /// Draws from client memory: binding array buffer 0 makes SetVertexData treat vertexData as
        /// an address rather than a buffer offset.
        /// </summary>
        public void DrawUserPrimitives(PrimitiveType primitiveType, VertexDescription description, IntPtr vertexData, int startVertex, int primitiveCount)
        {
            var program = ApplyDeviceState();

            BindIndexBuffer(null);
            BindVertexBuffer(null);
            var layout = program.ProcessVertices(description);
            SetVertexData(0, layout, vertexData);

            GL.DrawArrays(OpenGlHelper.PrimitiveType2Gl(primitiveType), startVertex, primitiveCount);
        }

        /// <summary>
        /// Draws from the selected index and vertex buffers. The byte offset is startIndex times
        /// the index size, so with two-byte indices, startIndex 6 starts 12 bytes in. An index
        /// buffer must be set through Indices first.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int startIndex, int primitiveCount)
        {
            var program = ApplyDeviceState();
            var indexSize = _indexBuffer.IndexSize;

            var offset = new IntPtr(startIndex * (int)indexSize);

            BindIndexBuffer(_indexBuffer);
            BindVertexBuffer(_vertexBuffer);
            var layout = program.ProcessVertices(_vertexBuffer.Description);
            SetVertexData(_vertexBuffer.VertexBufferId, layout, IntPtr.Zero);
            GL.DrawElements(OpenGlHelper.PrimitiveType2Gl(primitiveType), primitiveCount, OpenGlHelper.IndexSize2Gl(indexSize), offset);
        }

        /// <summary>
        /// Indices come from the selected index buffer, while vertices come from client memory at
        /// vertexData. The offset rule is the same as in DrawIndexedPrimitives.
        /// </summary>
        public void DrawIndexedUserPrimitives(PrimitiveType primitiveType, VertexDescription description, IntPtr vertexData, int vertexCount, int startIndex, int primitiveCount)
        {
            var program = ApplyDeviceState();
            var indexSize = _indexBuffer.IndexSize;

            var offset = new IntPtr(startIndex * (int)indexSize);

            BindIndexBuffer(_indexBuffer);
            BindVertexBuffer(null);
            var layout = program.ProcessVertices(description);
            SetVertexData(0, layout, vertexData);

            GL.DrawElements(OpenGlHelper.PrimitiveType2Gl(primitiveType), primitiveCount, OpenGlHelper.IndexSize2Gl(indexSize), offset);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases only the objects created in the constructor: the four default states and the
        /// non-null default programs. Buffers, textures and caller programs are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _glBlendState.Dispose();
                _glRasterizerState.Dispose();
                _glStencilState.Dispose();
                _glSamplerState.Dispose();

                for (int i = 0; i < _defaultPrograms.Length; ++i)
                {
                    if (_defaultPrograms[i] != null)
                    {
                        _defaultPrograms[i].Dispose();
                    }
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Shared first step of every draw. Without a caller program it picks the default program
        /// for the texture in unit 0 and switches GL only when that differs from the one in use; a
        /// caller program was already made current by the Program setter. It then applies
        /// projection, rasterizer, blend, stencil and textures, and returns the program.
        /// </summary>
        private OpenGlShaderProgram ApplyDeviceState()
        {
            if (_currentProgram == null)
            {
                var defines = AbstractProgram.GetTextureDefines(_textures[0]);
                // A defines combination that has no set-up default program finds a null slot, and
                // program.Id then throws.
                var program = _defaultPrograms[(int)defines];

                if (_curProgram != program)
                {
                    _curProgram = program;
                    GL.UseProgram(program.Id);
                }
            }
            else
            {
                _curProgram = _currentProgram;
            }
            // Projection is sent on every draw, scaled by the current target view's vertical
            // factor.
            _curProgram.ApplyProjection((OpenGlProjectionState)ProjectionState, _curTargetView.VerticalScale);

            ApplyRasterizeState2Gl();
            ApplyBlendState2Gl();
            ApplyStencilState2Gl();
            ApplyTextures2Gl();

            return _curProgram;
        }

        /// <summary>
        /// Re-sends the enable flag, write mask, function and operations only when StencilState is
        /// a different object from the cached one. A state from another backend fails the cast.
        /// </summary>
        private void ApplyStencilState2Gl()
        {
            if (_curStensilState != StencilState)
            {
                _curStensilState = (OpenGlStencilState)StencilState;

                if (_curStensilState.Enable)
                {
                    GL.Enable(EnableCap.StencilTest);
                }
                else
                {
                    GL.Disable(EnableCap.StencilTest);
                }

                GL.StencilMask(_curStensilState.WriteMask);
                GL.StencilFunc(_curStensilState.StencilFunction, _curStensilState.ReferenceValue, _curStensilState.Mask);

                GL.StencilOp(_curStensilState.FailStencilOperation, _curStensilState.ZFailStencilOperation,
                    _curStensilState.ZPassStencilOperation);
            }
        }

        /// <summary>
        /// Uses the same pattern for blending: the enable flag, separate color and alpha equations
        /// and factors, and the channel write mask.
        /// </summary>
        private void ApplyBlendState2Gl()
        {
            if (_curBlendState != BlendState)
            {
                _curBlendState = (OpenGlBlendState)BlendState;

                if (_curBlendState.Enable)
                {
                    GL.Enable(EnableCap.Blend);
                }
                else
                {
                    GL.Disable(EnableCap.Blend);
                }

                GL.BlendEquationSeparate(_curBlendState.EquationMode, _curBlendState.EquationAlphaMode);
                GL.BlendFuncSeparate(_curBlendState.BlendFactorSrc, _curBlendState.BlendFactorDest,
                    _curBlendState.BlendAlphaFactorSrc, _curBlendState.BlendAlphaFactorDest);
                GL.ColorMask(_curBlendState.WriteMaskR, _curBlendState.WriteMaskG, _curBlendState.WriteMaskB, _curBlendState.WriteMaskA);
            }
        }

        /// <summary>
        /// Also called by Clear. The current target view converts the scissor and viewport
        /// rectangles; with the viewport disabled, the whole target from 0,0 to Width by Height is
        /// used. Because the result depends on _curTargetView, SetRenderTarget clears this cache.
        /// </summary>
        private void ApplyRasterizeState2Gl()
        {
            if (_curRasterState != RasterizerState)
            {
                _curRasterState = (OpenGlRasterizerState)RasterizerState;

                if (_curRasterState.ScissorEnable)
                {
                    GL.Enable(EnableCap.ScissorTest);
                    var scissor = _curTargetView.ConvertScissor(_curRasterState.Scissor);
                    GL.Scissor(scissor.X, scissor.Y, scissor.Width, scissor.Height);
                }
                else
                {
                    GL.Disable(EnableCap.ScissorTest);
                }

                if (_curRasterState.ViewPortEnable)
                {
                    var viewport = _curTargetView.ConvertViewPort(_curRasterState.ViewPort);
                    GL.Viewport(viewport.Left, viewport.Top, viewport.Width, viewport.Height);
                }
                else
                {
                    GL.Viewport(0, 0, _curTargetView.Width, _curTargetView.Height);
                }
            }
        }

        /// <summary>
        /// Not cached: every draw walks all units, binds each texture or 0, and applies that unit's
        /// sampler state to the texture. The last unit is left active. A texture that is not an
        /// OpenGlTexture2D fails the cast.
        /// </summary>
        private void ApplyTextures2Gl()
        {
            for (int i = 0; i < _textures.Length; ++i)
            {
                GL.ActiveTexture(TextureUnit.Texture0 + i);
                var texture = _textures[i];

                if (texture != null)
                {
                    var glTexture = (OpenGlTexture2D)texture;
                    GL.BindTexture(TextureTarget.Texture2D, glTexture.TextureId);
                    glTexture.ApplyTexParam(i, _samplerStates[i] as OpenGlSamplerState);
                }
                else
                {
                    GL.BindTexture(TextureTarget.Texture2D, 0);
                }
            }
        }

        #endregion Helpers
    }
}
