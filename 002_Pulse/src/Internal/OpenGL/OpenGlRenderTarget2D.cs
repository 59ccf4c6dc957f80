/*
 * Render-target texture that owns one GL framebuffer name, held in a view together with the
 * texture's size. The name is made in the constructor, deleted and nulled when the context is
 * lost, made again once the context is ready, and deleted on Dispose.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// Texture with a framebuffer of its own to draw into; the framebuffer is made again when the
    /// context comes back.
    /// </summary>
    internal class OpenGlRenderTarget2D : OpenGlTexture2D
    {
        public OpenGlRenderTargetView RenderTargetView { get; private set; }

        /// <summary>
        /// IntPtr.Zero passes no pixel data to the base texture.
        /// </summary>
        public OpenGlRenderTarget2D(OpenGlAbstractGraphicsDevice device, SurfaceFormat format, int width, int height, bool premultipliedAlpha)
            : base(device, format, width, height, premultipliedAlpha, IntPtr.Zero)
        {
            CreateView();
        }

        private void CreateView()
        {
            int frameBufferId;
            GL.GenFramebuffers(1, out frameBufferId);
            RenderTargetView = new OpenGlRenderTargetView(frameBufferId, Width, Height);
        }

        private void DeleteView()
        {
            // Returns when there is no view, so a Dispose after a context loss does not delete the
            // name twice.
            if (RenderTargetView == null)
                return;
            int frameBufferId = RenderTargetView.FrameBufferId;
            GL.DeleteFramebuffers(1, ref frameBufferId);
            RenderTargetView = null;
        }

        protected override void OnContextLost()
        {
            DeleteView();
            base.OnContextLost();
        }

        protected override void OnContextReady()
        {
            // The base restores its own state before a new framebuffer name is made.
            base.OnContextReady();
            CreateView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DeleteView();
            base.Dispose(disposing);
        }
    }
}
