using System;
using System.Diagnostics;
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Media;
using Pulse.Platform;
using Pulse.Utils;

namespace Pulse
{
    /// <summary>
    /// The game: owns the render support, content and passes, and runs them on the view's frames.
    /// Each UpdateFrame runs the update passes (the game's own update, then the frame pulsers);
    /// each RenderFrame runs the render passes (the offscreen render targets, then the game's own
    /// render). The game is the frame pulse of everything that has no pulser of its own; pulses are
    /// in milliseconds.
    /// </summary>
    public class Game : Disposable, IFramePulse
    {
        private readonly PassesCollection _updatePasses;
        private readonly PassesCollection _renderPasses;
        private readonly ComponentCollection<GameComponent> _components;
        private readonly Stopwatch _clock;
        private readonly GameTime _updateGameTime;
        private readonly GameTime _renderGameTime;
        private TimeSpan _lastUpdateTotal;
        private TimeSpan _lastRenderTotal;
        private bool _running;
        private bool _paused;

        public readonly IPlatform Platform;
        public readonly RenderSupport RenderSupport;
        public readonly MediaProviders MediaProviders;
        public readonly DisposeCollector DisposeCollector;
        public readonly Random Random;
        public readonly PulserPass PulserPass;
        public readonly RenderTargetPass RenderTargetPass;

        public Game(IPlatform platform)
        {
            Platform = platform;
            TimeScale = 1f;
            Random = new Random();
            DisposeCollector = new DisposeCollector();
            MediaProviders = new MediaProviders(platform);
            RenderSupport = new RenderSupport(platform.GameThreadEnvironment, platform.GraphicsDevice);
            _components = new ComponentCollection<GameComponent>();
            _clock = new Stopwatch();
            _updateGameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero);
            _renderGameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero);

            // Pulsers and render-target nodes queue themselves during each update, so both passes
            // forget their items after every run.
            PulserPass = new PulserPass(16) { Mode = PassMode.CleanHistory, PassOrder = 1 };
            RenderTargetPass = new RenderTargetPass(16) { Mode = PassMode.CleanHistory, PassOrder = 0 };

            _updatePasses = new PassesCollection();
            _updatePasses.Add(new GameUpdatePass(this) { PassOrder = 0 });
            _updatePasses.Add(PulserPass);

            _renderPasses = new PassesCollection();
            _renderPasses.Add(RenderTargetPass);
            _renderPasses.Add(new GameRenderPass(this) { PassOrder = 1 });

            ContentManager = new ContentManager(this);
        }

        public event Action<float> FramePulsate;

        /// <summary>
        /// Raised by Pause and Resume, so pulses of their own (sound players) can stop and go on.
        /// </summary>
        public event Action Paused;
        public event Action Resumed;

        public float TimeScale { get; set; }

        public IGraphicsDevice GraphicsDevice
        {
            get { return Platform.GraphicsDevice; }
        }

        public IGameView GameView
        {
            get { return Platform.GameView; }
        }

        public IContentManager ContentManager { get; private set; }

        /// <summary>
        /// Time the last update passes took.
        /// </summary>
        public TimeSpan UpdateTime { get; private set; }

        /// <summary>
        /// Time the last render passes took.
        /// </summary>
        public TimeSpan RenderTime { get; private set; }

        public bool HasComponent(GameComponent component)
        {
            var all = _components.All;
            for (var i = 0; i < all.Count; i++)
            {
                if (all[i] == component)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Initializes the game once and starts the view's frame loop.
        /// </summary>
        public virtual void Run()
        {
            if (_running)
                return;
            _running = true;
            OnInitialize();
            GameView.UpdateFrame += OnViewUpdateFrame;
            GameView.RenderFrame += OnViewRenderFrame;
            _clock.Start();
            GameView.Run();
        }

        /// <summary>
        /// Stops the clock, so the time spent paused is never handed to the next frame.
        /// </summary>
        public virtual void Pause()
        {
            if (_paused)
                return;
            _paused = true;
            _clock.Stop();
            GameView.Pause();
            if (Paused != null)
                Paused();
        }

        public virtual void Resume()
        {
            if (!_paused)
                return;
            _paused = false;
            GameView.Resume();
            _clock.Start();
            if (Resumed != null)
                Resumed();
        }

        /// <summary>
        /// Throws when called from any thread but the game's, as GameComponent.VerifyAccess does.
        /// </summary>
        public void VerifyAccess()
        {
            if (Environment.CurrentManagedThreadId != Platform.GameThreadEnvironment.ManagedThreadId)
            {
                throw new InvalidOperationException("access from non ui thread to the game");
            }
        }

        /// <summary>
        /// Runs from the update pass.
        /// </summary>
        public void Update(GameTime time)
        {
            OnUpdateFrame(time);
        }

        /// <summary>
        /// Runs from the render pass: draws into the screen with the batcher open.
        /// </summary>
        public void Render(GameTime time)
        {
            GraphicsDevice.SetRenderTarget(null);
            var batcher = RenderSupport.Batcher;
            batcher.Begin();
            OnRenderFrame(time, batcher);
            batcher.End();
        }

        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Pulses the frame time in milliseconds, scaled by TimeScale; derived games update first
        /// and call this last.
        /// </summary>
        protected virtual void OnUpdateFrame(GameTime time)
        {
            if (FramePulsate != null)
                FramePulsate((float)time.ElapsedTime.TotalMilliseconds * TimeScale);
        }

        protected virtual void OnRenderFrame(GameTime time, Batcher batcher)
        {
        }

        private void OnViewUpdateFrame()
        {
            var started = _clock.Elapsed;
            _updateGameTime.TotalTime = started;
            _updateGameTime.ElapsedTime = started - _lastUpdateTotal;
            _lastUpdateTotal = started;
            PulserPass.FrameUid++;
            _updatePasses.Do(_updateGameTime);
            UpdateTime = _clock.Elapsed - started;
        }

        private void OnViewRenderFrame()
        {
            var started = _clock.Elapsed;
            _renderGameTime.TotalTime = started;
            _renderGameTime.ElapsedTime = started - _lastRenderTotal;
            _lastRenderTotal = started;
            _renderPasses.Do(_renderGameTime);
            RenderTime = _clock.Elapsed - started;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_running)
                {
                    GameView.UpdateFrame -= OnViewUpdateFrame;
                    GameView.RenderFrame -= OnViewRenderFrame;
                }
                _clock.Stop();
                DisposeCollector.DisposeAndRemove(this);
                ContentManager.Dispose();
                RenderSupport.Dispose();
            }
        }
    }
}
