/*
 * Manages one OpenGL ES 2D texture object for a render target: storage is allocated at
 * construction, allocated again when the context becomes ready, and released on context loss or
 * disposal. A static counter shared by every instance tracks the bytes of texture storage
 * currently allocated. ApplyTexParam records the texture unit last used and pushes sampler
 * parameters only when the sampler object changes. The data-upload methods select that unit, bind
 * this texture only if it is not already bound, and then restore the previous binding.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;
using Pulse.Internal.OpenGL.States;

namespace Pulse.Internal.OpenGL
{
    internal class OpenGlTexture2D : RenderTarget2D
    {
        private readonly PixelFormat _pixelFormat;
        private readonly PixelType _pixelType;
        private OpenGlSamplerState _samplerState;
        private int _lastUnitUsed;
        internal int TextureId;

        /// <summary>
        /// Init adds Texture.SurfaceSize for this format and size, and DeInit subtracts the same
        /// amount, so the total reflects only live GL textures.
        /// </summary>
        private static long _memoryUsage;

	    public OpenGlTexture2D(OpenGlAbstractGraphicsDevice device, SurfaceFormat format, int width, int height, bool premultipliedAlpha, IntPtr data)
            : base(device, format, width, height, premultipliedAlpha)
        {
            _pixelFormat = OpenGlHelper.Format2Gl(Format);
            _pixelType = OpenGlHelper.PixelType2Gl(Format);
            Init(data);
        }

        private void Init(IntPtr data)
        {
            // A nonzero TextureId means storage already exists, so repeated context-ready calls do
            // not create a second GL object.
            if (IsDisposed || (GraphicsDevice.Status != GraphicsDeviceStatus.Normal) || TextureId != 0)
                return;

            _lastUnitUsed = 0;
            // A fresh GL texture has default parameters, so clearing the cached sampler forces the
            // next ApplyTexParam to send them again.
            _samplerState = null;

	        GL.GenTextures(1, out TextureId);

            GL.BindTexture(TextureTarget.Texture2D, TextureId);
            // When data is IntPtr.Zero, as passed from OnContextReady, storage is allocated with
            // undefined contents.
            GL.TexImage2D(TextureTarget.Texture2D, 0, _pixelFormat, Width, Height, 0, _pixelFormat, _pixelType, data);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            int bytes = Texture.SurfaceSize(Format, Width, Height);
            _memoryUsage += (long)bytes;
        }


        private void DeInit()
        {
            if (IsDisposed || (GraphicsDevice.Status != GraphicsDeviceStatus.Normal) || TextureId <= 0)
                return;

            // The texture was most likely left bound on this unit, so the binding query below
            // checks that unit.
            GL.ActiveTexture(TextureUnit.Texture0 + _lastUnitUsed);

            int prevTextureId;
            GL.GetInteger(GetPName.TextureBinding2D, out prevTextureId);

            // Unbinds first only when this texture is the one bound on that unit.
            if (prevTextureId == TextureId)
	            GL.BindTexture(TextureTarget.Texture2D, 0);

            GL.DeleteTextures(1, ref TextureId);
            TextureId = 0;

            int bytes = Texture.SurfaceSize(Format, Width, Height);
            _memoryUsage -= (long)bytes;
        }
        
        protected override void OnContextReady()
        {
            Init(IntPtr.Zero);
        }

        protected override void OnContextLost()
        {
            DeInit();
        }

        public void ApplyTexParam(int lastUnitUsed, OpenGlSamplerState samplerState)
        {
            _lastUnitUsed = lastUnitUsed;
            // This is a reference comparison. TexParameter acts on the texture bound to the active
            // unit, so the caller must have bound this texture first.
            if (_samplerState == samplerState) return;
            _samplerState = samplerState;
	        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)_samplerState.MinFilter);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)_samplerState.MagFilter);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)_samplerState.AddressModeU);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)_samplerState.AddressModeV);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DeInit();
            base.Dispose(disposing);
        }

        protected override void SetDataInternal(IntPtr ptr, int level)
        {
            // Returns without effect when no GL texture exists, for example between context loss
            // and context ready.
            if (TextureId <= 0) return;
            GL.ActiveTexture(TextureUnit.Texture0 + _lastUnitUsed);
            int prevTextureId;
            GL.GetInteger(GetPName.TextureBinding2D, out prevTextureId);
            // The bind is conditional, and the same condition restores the unit's previous binding
            // afterward, so the caller's bound texture is left unchanged.
            if (prevTextureId != TextureId)
                GL.BindTexture(TextureTarget.Texture2D, TextureId);
	        GL.TexImage2D(TextureTarget.Texture2D, level, _pixelFormat, Width, Height, 0, _pixelFormat, _pixelType, ptr);
            if (prevTextureId != TextureId)
                GL.BindTexture(TextureTarget.Texture2D, prevTextureId);
        }

        protected override void SetSubDataInternal(IntPtr ptr, int level, int xOffset, int yOffset, int width, int height)
        {
            if (TextureId <= 0) return;
            GL.ActiveTexture(TextureUnit.Texture0 + _lastUnitUsed);
            int prevTextureId;
            GL.GetInteger(GetPName.TextureBinding2D, out prevTextureId);
            if (prevTextureId != TextureId)
                GL.BindTexture(TextureTarget.Texture2D, TextureId);
            GL.TexSubImage2D(TextureTarget.Texture2D, level, xOffset, yOffset, width, height, _pixelFormat, _pixelType, ptr);
            if (prevTextureId != TextureId)
                GL.BindTexture(TextureTarget.Texture2D, prevTextureId);
        }
	}
}
