/*
 * Draws one line of text with the rendering API, draw call count, frame rate, update and render
 * times, vertex count and a custom message. A Stopwatch started in OnInitialize times the gap
 * between Draw calls. Draw adds each gap to a running sum and, after FrameSampleCount frames,
 * turns the average into frames per second and rebuilds the string. The glyph map, blend state and
 * timer are set up only when FontName is non-empty at initialization. The text is drawn each frame
 * inside a pushed blend state.
 */
using System.Diagnostics;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;
using Pulse.Renderers;
using Pulse.Text;

namespace Pulse.Components
{
	/// <summary>
	/// Fps meter
	/// </summary>
	public class FpsMeterComponent : GameComponent
	{
		readonly IContentManager _contentManager;
		readonly GlyphMapRenderContext _context;
		readonly TextRenderer _textRenderer;
		readonly Stopwatch _stopWatch;
		readonly string _api;

		BlendState _blendState;

		double _span;
		string _fpsString;

		int _frameCounter;

		/// <summary>
		/// Font position
		/// </summary>
		public Vector2D Position;

		/// <summary>
		/// Font origin
		/// </summary>
		public Vector2D Origin;
		
		/// <summary>
		/// Font transformation matrix
		/// </summary>
		public Matrix2D Transform;

		/// <summary>
		/// Color
		/// </summary>
		public Color Color;

		/// <summary>
		/// Font name
		/// </summary>
		public string FontName;

		/// <summary>
		/// Frame sample count
		/// </summary>
		public int FrameSampleCount;

		/// <summary>
		/// Service batches count
		/// </summary>
		public int ServiceBatchesCount;

		/// <summary>
		/// Custom message
		/// </summary>
		public string CustomMessage;

		/// <summary>
		/// Creates new instance of the FpsMeterComponent class
		/// </summary>
		/// <param name="game">Game instance</param>
		/// <param name="contentManager">Content manager</param>
		/// <param name="fontName">Font source</param>
		public FpsMeterComponent(Game game, IContentManager contentManager, string fontName)
			: base(game)
		{
			FontName = fontName;
			_contentManager = contentManager;
			_context = new GlyphMapRenderContext();
			_textRenderer = new TextRenderer();
			_stopWatch = new Stopwatch();
			FrameSampleCount = 10;
			Color = Color.White;
			Transform = Matrix2D.Identity;

			var info = game.GraphicsDevice.Info;
			// The API name is read once here and reused in every rebuilt string.
			_api = info.RenderingApi.ToString();
		}

		protected override void OnInitialize()
		{
			if (!string.IsNullOrEmpty(FontName))
			{
				_context.GlyphMap = _contentManager.Load<AbstractGlyphMap>(FontName);
				_blendState = RenderSupport.BlendStatesManager.AlphaBlend;
				_stopWatch.Start();
			}
		}


		protected override void OnDeinitialize()
		{
			_context.GlyphMap = null;
			_stopWatch.Stop();
		}

		public override void Draw(GameTime time, Batcher batcher)
		{
			// Elapsed covers only the time since the previous restart, so each call adds exactly
			// one frame's duration to _span.
			_span += _stopWatch.Elapsed.TotalMilliseconds;
			_stopWatch.Restart();
			if (++_frameCounter >= FrameSampleCount)
			{
				// For example, 10 frames summing 200 ms give an average of 20 ms, so fps is 1000 /
				// 20 = 50. A zero average leaves fps at 1000 instead of dividing by zero.
				var avg = _span / _frameCounter;
				var fps = 1000d;
				if (avg != 0)
				{
					fps = fps / avg;
				}

				// ServiceBatchesCount is subtracted from the device's frame draw call count before
				// it is shown as Batches.
				_fpsString = string.Format("{0} Batches: {1} FPS: {2:N1} UpdateTime: {3:N1} RenderTime: {4:N1} VerticesCount {5} Message: {6}", _api,
				                           GraphicsDevice.Info.FrameDrawCallsCount - ServiceBatchesCount, fps, Game.UpdateTime.TotalMilliseconds, Game.RenderTime.TotalMilliseconds,
				                           GraphicsDevice.Info.FrameVerticesCount, CustomMessage);
				// Resetting both values starts a fresh sample window, so the text updates once
				// every FrameSampleCount frames.
				_frameCounter = 0;
				_span = 0;
			}

			// Only the blend state is pushed; the other five slots are passed as null, and
			// PopStates below restores what was active before.
			batcher.PushStates(_blendState, null, null, null, null, null);

			_textRenderer.Draw(_context.GetRenderParameters(_fpsString), Position, Origin, Transform, Color, batcher.UseQuadBatcher());

			batcher.PopStates();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				// The render context is disposed only on the managed disposal path, after the base
				// class has run.
				_context.Dispose();
			}
		}
	}
}
