/*
 * Default shader program that holds the full set of attribute and uniform locations the
 * image-adjust programs build on. Attributes get fixed indices, uniforms are looked up after
 * linking, and sampler uniforms are pinned to fixed texture units at that point. A 64-bit flag
 * value is turned into #define lines that pick shader features, and derived programs append their
 * own define after calling the base version. The public setters and SetParams push per-draw values
 * and need this program to be the one in use.
 */
using Pulse.Graphics;
using Pulse.Internal.OpenGL.GLSLSources;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using OpenTK.Graphics.ES20;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// Default shader program.
    /// </summary>
    internal class OpenGl20DefaultProgram : OpenGlShaderProgram, IDefaultProgram
    {
        #region Fields

        private int _cm;      // projection matrix uniform location
        private int _va;      // vertex attribute pointer location
        private int _tex;     // texture1 uniform location
        private int _tex2;    // texture2 uniform location
        private int _tex3;    // texture3 uniform location
        private int _tex4;    // texture4 uniform location
        private int _tc;      // text coord attribute pointer location
        /// <summary>
        /// Attribute index 2, bound to "av_Color" and returned for color vertex elements.
        /// </summary>
        private int _vcolors; // vertex color locations
        /// <summary>
        /// Location of "clrOffset", which the Color setter fills with RGB values.
        /// </summary>
        private int _clrOffLocation; // vertex color uniform
        /// <summary>
        /// Location of "br", where SetParams writes the combined contrast middle point and
        /// brightness term.
        /// </summary>
        private int _brLocation;
        /// <summary>
        /// Location of "hue", which receives the 3×3 matrix built in SetParams.
        /// </summary>
        private int _mtxLocation;

        // texture2
        private int _m;
        private int _mp;	// mask position uniform
        private int _mo;	// mask origin uniform
        private int _mm;	// mask matrix uniform
        private int _mtexc;// mask texture coord uniform
        private int _mtexcs;// mask texture coord scale uniform
        private int _u;
        private int _v;
        private int _tf;
        private int _a;

        /// <summary>
        /// Scratch 3×3 matrix that SetParams refills on each call, so no array is allocated per
        /// call.
        /// </summary>
        private readonly float[] _matrix = new float[9];
        /// <summary>
        /// Scratch 2×2 mask matrix that the MaskParameters setter refills on each set.
        /// </summary>
        private readonly float[] _maskMatrix = new float[4];
        #endregion

        #region Constructors

        /// <summary>
        /// Derived programs use this constructor to supply a different vertex or fragment source
        /// while keeping all of this class's locations and defines.
        /// </summary>
        public OpenGl20DefaultProgram(OpenGlAbstractGraphicsDevice device, string vertexShader, string fragmentShader) : base(device, vertexShader, fragmentShader)
        {
        }

        public OpenGl20DefaultProgram(OpenGlAbstractGraphicsDevice device)
            : this(device, DefaultShader.VertexShader, DefaultShader.FragmentShader)
        {
            // nothing
        }
        #endregion

        #region Methods

        /// <summary>
        /// Vertex element locations.
        /// </summary>
        /// <param name="ve"></param>
        /// <returns></returns>
        protected override int VertexElementLocation(VertexElement ve)
        {
            switch (ve.Usage)
            {
                case VertexUsage.Position:
                    return _va;
                case VertexUsage.TextureCoordinate:
                    return _tc;
                case VertexUsage.Color:
                    return _vcolors;
            }
            // Usages other than position, texture coordinate and color fall through to 0, which is
            // the position index.
            return 0;
        }


        /// <summary>
        /// Projection mtx element locations.
        /// </summary>
        /// <returns></returns>
        protected override int ProjectionLocation()
        {
            return _cm;
        }

        /// <summary>
        /// Adds all necessary defines to shader's source code.
        /// </summary>
        /// <param name="def"></param>
        /// <param name="sb"></param>
        protected override void DefinesToSource(ulong def, StringBuilder sb)
        {
            // Each set flag appends one #define line, tested in the fixed order below, and 0
            // appends nothing. For example, Texturing | ColorModulate yields "#define TEXTURING"
            // followed by "#define MODULATE".
            var defines = (ProgramDefines)def;

            if ((defines & ProgramDefines.Coloring) != 0)
            {
                sb.AppendLine("#define COLORING");
            }

            if ((defines & ProgramDefines.Texturing) != 0)
            {
                sb.AppendLine("#define TEXTURING");
            }
            if ((defines & ProgramDefines.Texturing2) != 0)
            {
                sb.AppendLine("#define TEXTURING2");
            }
            if ((defines & ProgramDefines.Texturing3) != 0)
            {
                sb.AppendLine("#define TEXTURING3");
            }
            if ((defines & ProgramDefines.Texturing4) != 0)
            {
                sb.AppendLine("#define TEXTURING4");
            }
            if ((defines & ProgramDefines.AlphaTexture) != 0)
            {
                sb.AppendLine("#define ALPHATEXTURE");
            }
            if ((defines & ProgramDefines.ColorModulate) != 0)
            {
                sb.AppendLine("#define MODULATE");
            }
            if ((defines & ProgramDefines.ColorAdd) != 0)
            {
                sb.AppendLine("#define ADD");
            }
            if ((defines & ProgramDefines.Color1Modulate) != 0)
            {
                sb.AppendLine("#define MODULATE1");
            }
            if ((defines & ProgramDefines.Color1Add) != 0)
            {
                sb.AppendLine("#define ADD1");
            }
            if ((defines & ProgramDefines.Color1Blend) != 0)
            {
                sb.AppendLine("#define BLEND1");
            }
            if ((defines & ProgramDefines.Color2Modulate) != 0)
            {
                sb.AppendLine("#define MODULATE2");
            }
            if ((defines & ProgramDefines.Color2Add) != 0)
            {
                sb.AppendLine("#define ADD2");
            }
            if ((defines & ProgramDefines.Color3Modulate) != 0)
            {
                sb.AppendLine("#define MODULATE3");
            }
            if ((defines & ProgramDefines.Color3Add) != 0)
            {
                sb.AppendLine("#define ADD3");
            }
            if ((defines & ProgramDefines.ColorBlend) != 0)
            {
                sb.AppendLine("#define BLEND");
            }
            if ((defines & ProgramDefines.ColorReplace) != 0)
            {
                sb.AppendLine("#define REPLACE");
            }
            if ((defines & ProgramDefines.ColorAdjust) != 0)
            {
                sb.AppendLine("#define COLOR_ADJUST");
            }
            if ((defines & ProgramDefines.Mask) != 0)
            {
                sb.AppendLine("#define MASK");
            }
            if ((defines & ProgramDefines.MaskInvert) != 0)
            {
                sb.AppendLine("#define MASKINVERT");
            }
            if ((defines & ProgramDefines.YuvTexturing) != 0)
            {
                sb.AppendLine("#define YUVTEXTURING");
            }
            if ((defines & ProgramDefines.YuvAlpha) != 0)
            {
                sb.AppendLine("#define YUVALPHA");
            }
            if ((defines & ProgramDefines.PremultAlpha) != 0)
            {
                sb.AppendLine("#define PREMULTALPHA");
            }
            if ((defines & ProgramDefines.ColorOffset) != 0)
            {
                sb.AppendLine("#define COLOROFFSET");
            }
        }

        /// <summary>
        /// Initialize attribute locations 
        /// </summary>
        protected override void InitializeAttributeLocations()
        {
            // vShader.vp
            _va = 0;
            _tc = 1;
            // VertexElementLocation returns these indices 0, 1 and 2, so vertex layouts and these
            // bindings stay in step. glBindAttribLocation only takes effect at the next link.
            _vcolors = 2;
            
            GL.BindAttribLocation(Id, _va, "av_Pos");
            GL.BindAttribLocation(Id, _tc, "av_TexCoord");
            GL.BindAttribLocation(Id, _vcolors, "av_Color");
        }

        /// <summary>
        /// Initialize uniform locations 
        /// </summary>
        protected override void InitializeUniformLocations()
        {
            // Every name is looked up regardless of which defines are set, so a given variant may
            // not contain some of these uniforms.
            _cm = OpenGlHelper.GetUniformLocation(Id, "uv_Projection");
            _clrOffLocation = OpenGlHelper.GetUniformLocation(Id, "clrOffset");
            _tex = OpenGlHelper.GetUniformLocation(Id, "us_0");
            _tex2 = OpenGlHelper.GetUniformLocation(Id, "us_1");
            _tex3 = OpenGlHelper.GetUniformLocation(Id, "us_2");
            _tex4 = OpenGlHelper.GetUniformLocation(Id, "us_3");
            _brLocation = OpenGlHelper.GetUniformLocation(Id, "br");
            _mtxLocation = OpenGlHelper.GetUniformLocation(Id, "hue");

            _m = OpenGlHelper.GetUniformLocation(Id, "us_M");
            _mp = OpenGlHelper.GetUniformLocation(Id, "maskPosition");
            _mo = OpenGlHelper.GetUniformLocation(Id, "maskOrigin");
            _mm = OpenGlHelper.GetUniformLocation(Id, "maskMatrix");
            _mtexc = OpenGlHelper.GetUniformLocation(Id, "maskTexCoord");
            _mtexcs = OpenGlHelper.GetUniformLocation(Id, "maskTexCoordScale");

            _u = OpenGlHelper.GetUniformLocation(Id, "us_U");
            _v = OpenGlHelper.GetUniformLocation(Id, "us_V");
            _a = OpenGlHelper.GetUniformLocation(Id, "us_A");
            _tf = OpenGlHelper.GetUniformLocation(Id, "uf_texFix");

            // Sampler uniforms are fixed to texture units as follows: us_0 → 0, us_M → 1, us_U →
            // 2, us_V → 3, us_A → 4, us_1 → 5, us_2 → 6, us_3 → 7. Textures must be bound to these
            // units when drawing. Uniform writes target the program in use, so this code must run
            // while this program is current.
            GL.Uniform1(_tex, 0);
            GL.Uniform1(_m, 1);
            GL.Uniform1(_u, 2);
            GL.Uniform1(_v, 3);
            GL.Uniform1(_a, 4);
            GL.Uniform1(_tex2, 5);
            GL.Uniform1(_tex3, 6);
            GL.Uniform1(_tex4, 7);
        }

        #endregion

        #region IShaderProgram

        /// <summary>
        /// Sets color offset 
        /// </summary>
        public ColorF Color
        {
            set
            {
                // Only the RGB channels of the color go to "clrOffset"; alpha is not sent.
                GL.Uniform3(_clrOffLocation, value.R, value.G, value.B);
            }
        }


        /// <summary>
        /// Устанавливает параметры маски текстуры.
        /// ВСЕ равно.
        /// При инициализации она не будет отправлена, если параметры для шейдера с другими defines не были установлены.
        /// Это ссылочный тип, поэтому не ресетим.
        /// </summary>
        public MaskParameters MaskParameters 
        {
            set
            {
                GL.Uniform2(_mp, value.MaskPosition.X, value.MaskPosition.Y);
                GL.Uniform2(_mo, value.MaskOrigin.X, value.MaskOrigin.Y);

                // The values are stored in the order A, C, B, D because GL reads the array
                // column-major when transpose is false. The first column is (A, C) and the second
                // is (B, D), which gives the matrix with rows (A, B) and (C, D).
                _maskMatrix[0] = value.MaskMatrix.A;
                _maskMatrix[1] = value.MaskMatrix.C;
                _maskMatrix[2] = value.MaskMatrix.B;
                _maskMatrix[3] = value.MaskMatrix.D;

                GL.UniformMatrix2(_mm, 1, false, _maskMatrix);

                // The texture coordinate and its scale go in as two separate vec2 uniforms, each
                // copied from X and Y unchanged.
                GL.Uniform2(_mtexc, value.MaskTexCoord.X, value.MaskTexCoord.Y);
                GL.Uniform2(_mtexcs, value.MaskTexCoordScale.X, value.MaskTexCoordScale.Y);
            }
        }

        /// <summary>
        /// A single call fills both the "hue" matrix and the "br" vector, so brightness, contrast,
        /// saturation and hue are all applied together by this one program.
        /// </summary>
        public void SetParams(float brightness, float contrast, float saturation, float hue)
        {
            // The hue and saturation matrix is built first. Then each of its nine entries is
            // scaled by contrast, so contrast is folded into the same matrix.
            Hue.CreateHueTransformFlashColorSpace(_matrix, hue, saturation);
            _matrix[0] *= contrast;
            _matrix[1] *= contrast;
            _matrix[2] *= contrast;
            _matrix[3] *= contrast;
            _matrix[4] *= contrast;
            _matrix[5] *= contrast;
            _matrix[6] *= contrast;
            _matrix[7] *= contrast;
            _matrix[8] *= contrast;

            // The offset combines the contrast pivot with brightness scaled by contrast. For
            // example, contrast 2 and brightness 0.1 give FlashMiddlePoint(2) + 0.2. The result is
            // written to all three channels of "br".
            float middle = Pulse.Graphics.Contrast.FlashMiddlePoint(contrast) + brightness * contrast;
            GL.UniformMatrix3(_mtxLocation, 1, false, _matrix);
            GL.Uniform3(_brLocation, middle, middle, middle);
        }

        /// <summary>
        /// Specifies fix vector which will be applied to u and v coords in fragment shader
        /// </summary>
        public Vector2D TexFixVector
        {
            set
            {
                // The vector goes unchanged into the "uf_texFix" vec2 uniform.
                GL.Uniform2(_tf, value.X, value.Y);
            }
        }
        #endregion
    }
}
