/*
 * Draws a two-line text overlay: a statistics line rebuilt once every FrameSampleCount frames,
 * with CustomMessage on a second line below it. The glyph map is loaded in OnInitialize only when
 * FontName is set, and it is released in OnDeinitialize. The stopwatch measures the time between
 * one Draw call and the next, and these intervals are summed and averaged to give frames per
 * second.
 */
using System.Diagnostics;
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;
using Pulse.Renderers;
using Pulse.Text;

namespace BelviRen.Common.Common {
	public class DebugPanel : GameComponent {
		public Vector2D Position;
		public Vector2D Origin;
		public Matrix2D Transform;

		public Color Color;
		public string FontName;

		/// <summary>
		/// Number of Draw calls averaged for each statistics refresh; defaults to 10.
		/// </summary>
		public int FrameSampleCount;
		/// <summary>
		/// Subtracted from the device's per-frame draw-call count, so the batch figure leaves out
		/// this many draw calls.
		/// </summary>
		public int ServiceBatchesCount;

		private readonly IContentManager _contentManager;
		private readonly GlyphMapRenderContext _context;
		private readonly TextRenderer _textRenderer;

		private string _buildNumber;
		private readonly Stopwatch _stopWatch;
		private readonly string _api;

		private BlendState _blendState;
		/// <summary>
		/// Milliseconds summed over the current sample of frames; it is reset together with
		/// _frameCounter after each refresh.
		/// </summary>
		private double _span;
		private string _fpsString;
		private int _frameCounter;
		public string CustomMessage;

		public DebugPanel(Game game, IContentManager contentManager, string fontName, string buildNumber) : base(game) {
			_buildNumber = buildNumber;
			FontName = fontName;

			_contentManager = contentManager;
			_context = new GlyphMapRenderContext();
			_textRenderer = new TextRenderer();

			_stopWatch = new Stopwatch();

			FrameSampleCount = 10;
			Color = Color.White;
			Transform = Matrix2D.Identity;

			GraphicsDeviceInfo info = game.GraphicsDevice.Info;
			_api = info.RenderingApi.ToString();
		}

		protected override void OnInitialize() {
			if (!string.IsNullOrEmpty(FontName)) {
				_context.GlyphMap = _contentManager.Load<AbstractGlyphMap>(FontName);
				_blendState = RenderSupport.BlendStatesManager.AlphaBlend;

				_stopWatch.Start();
			}
		}

		protected override void OnDeinitialize() {
			_context.GlyphMap = null;

			_stopWatch.Stop();
		}

		public override void Draw(GameTime time, Batcher batcher) {
			// The time since the previous Draw is added before the restart, so each frame's
			// interval is counted once.
			_span += _stopWatch.Elapsed.TotalMilliseconds;
			_stopWatch.Restart();

			_frameCounter++;
			if (_frameCounter >= FrameSampleCount) {
				// Example: 10 frames totalling 166.7 ms average 16.67 ms, so 1000 / 16.67 gives
				// about 60.0 FPS; a zero average leaves the value at 1000 instead of dividing by
				// zero.
				double value = _span / _frameCounter;

				double valueInFps = 1000;
				if (value != 0) {
					valueInFps /= value;
				}

				_fpsString = string.Format("{0} Batches: {1} FPS: {2:N1} UpdateTime: {3:N1} RenderTime: {4:N1} VerticesCount {5} Build:{6}",
					_api,
					GraphicsDevice.Info.FrameDrawCallsCount - ServiceBatchesCount,
					valueInFps,
					Game.UpdateTime.TotalMilliseconds,
					Game.RenderTime.TotalMilliseconds,
					GraphicsDevice.Info.FrameVerticesCount,
					_buildNumber);
				_frameCounter = 0;
				_span = 0;
			}

			var textLineRenderParameters = _context.GetRenderParameters(_fpsString);

			batcher.PushStates(_blendState, null, null, null, null, null);
			_textRenderer.Draw(_context.GetRenderParameters(_fpsString), Position, Origin, Transform, Color, batcher.UseQuadBatcher());
			// The custom line is moved down by the height of the statistics line's bounds.
			_textRenderer.Draw(_context.GetRenderParameters(CustomMessage), new Vector2D(Position.X, Position.Y + textLineRenderParameters.Bounds.Height), Origin, Transform, Color, batcher.UseQuadBatcher());
			batcher.PopStates();
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			if (disposing) {
				_context.Dispose();
			}
		}
	}
}
