// Stands in for OpenTK.Platform.Android's AndroidGameView and AndroidGraphicsMode of Xamarin's
// OpenTK: a surface view that makes a GL ES context for its surface and runs a frame loop over it.
// There is no GPU here: the context is the GL stand-in's state, made when the surface comes and
// lost when it goes. The frames come from whoever plays the Android system (UpdateFrame, then
// RenderFrame), at the rate given to Run, while the view runs and is not paused.
using System;
using Android.Content;
using Android.Views;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;

namespace OpenTK.Platform.Android
{
	public class AndroidGraphicsMode : GraphicsMode
	{
		/// <summary>
		/// The device's default: 16-bit colour, 16-bit depth, no stencil.
		/// </summary>
		public AndroidGraphicsMode()
			: base(new ColorFormat(16), 16, 0, 0, 2, false)
		{
		}

		public AndroidGraphicsMode(ColorFormat color, int depth, int stencil, int samples, int buffers, bool stereo)
			: base(color, depth, stencil, samples, buffers, stereo)
		{
		}
	}

	public class AndroidGameView : SurfaceView, ISurfaceHolderCallback
	{
		private bool _hasFrameBuffer;

		public AndroidGameView(Context context)
			: base(context)
		{
			ContextRenderingApi = GLVersion.ES2;
			Holder.AddCallback(this);
		}

		public GLVersion ContextRenderingApi { get; set; }
		public GraphicsMode GraphicsMode { get; set; }
		public double UpdatesPerSecond { get; private set; }
		public bool IsRunning { get; private set; }
		public bool IsPaused { get; private set; }

		/// <summary>
		/// Makes the GL context for the surface in GraphicsMode (the default mode when none is set).
		/// Only GL ES 2.0 is here: another version fails, as on a device without it.
		/// </summary>
		protected virtual void CreateFrameBuffer()
		{
			if (ContextRenderingApi != GLVersion.ES2)
			{
				throw new NotSupportedException("No GL ES context of version " + ContextRenderingApi);
			}
			if (GraphicsMode == null)
			{
				GraphicsMode = new AndroidGraphicsMode();
			}
			_hasFrameBuffer = true;
		}

		/// <summary>
		/// Drops the context: every GL name made in it is gone.
		/// </summary>
		protected virtual void DestroyFrameBuffer()
		{
			if (_hasFrameBuffer)
			{
				GL.LoseContext();
				_hasFrameBuffer = false;
			}
		}

		/// <summary>
		/// The one context is always current here; making it so needs a framebuffer.
		/// </summary>
		public virtual void MakeCurrent()
		{
			if (!_hasFrameBuffer)
			{
				throw new InvalidOperationException("No GL context to make current");
			}
		}

		public virtual void SwapBuffers()
		{
		}

		protected virtual void OnUpdateFrame(FrameEventArgs e)
		{
		}

		protected virtual void OnRenderFrame(FrameEventArgs e)
		{
		}

		public virtual void Run()
		{
			Run(0);
		}

		/// <summary>
		/// Starts the frame loop; 0 means as fast as frames come.
		/// </summary>
		public virtual void Run(double updatesPerSecond)
		{
			UpdatesPerSecond = updatesPerSecond;
			IsRunning = true;
		}

		/// <summary>
		/// One frame of the loop, when the host plays it: UpdateFrame, then RenderFrame, while the view
		/// runs and is not paused. False when no frame ran.
		/// </summary>
		internal bool RunFrame(double elapsed)
		{
			if (!IsRunning || IsPaused)
			{
				return false;
			}
			var e = new FrameEventArgs(elapsed);
			OnUpdateFrame(e);
			OnRenderFrame(e);
			return true;
		}

		public virtual void Pause()
		{
			IsPaused = true;
		}

		public virtual void Resume()
		{
			IsPaused = false;
		}

		public void SurfaceCreated(ISurfaceHolder holder)
		{
			if (!_hasFrameBuffer)
			{
				CreateFrameBuffer();
			}
		}

		public void SurfaceChanged(ISurfaceHolder holder, global::Android.Graphics.Format format, int width, int height)
		{
		}

		public void SurfaceDestroyed(ISurfaceHolder holder)
		{
			DestroyFrameBuffer();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DestroyFrameBuffer();
				IsRunning = false;
			}
			base.Dispose(disposing);
		}
	}
}
