/*
 * Follows the player's vehicle vertically with a 2D projection sized from the game's default
 * parallel projection. Update must run before Apply: it recomputes the top edge from the vehicle's
 * anchor Y, stores the matching Frustum used by BulletManager, and builds a new ProjectionState.
 * Apply pushes that state onto the batcher and Restore pops it, so each Apply needs a matching
 * Restore.
 */
using Pulse;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;


namespace BelviRen.Play
{
    public class Camera
    {
        private readonly IGraphicsDevice _graphicsDevice;

        private ProjectionState _projection;
        private float _cameraPosition;
        private readonly Game _game;

        private RectangleF _frustum;

        public Camera(Game game)
        {
            _game = game;
            _graphicsDevice = game.GraphicsDevice;
        }

        public RectangleF Frustum
        {
            get { return _frustum; }
        }

        public void Update(GameTime time, PlayerVehicle vehicle)
        {
            int width = (int)_game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Width;
            int height = (int)_game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Height;

            // Anchor Y times 100 gives pixels, and the vehicle sits 260 pixels above the bottom
            // edge. With height 800 and anchor Y 10, the top is 1000 - 800 + 260 = 460 and the
            // bottom is 1260.
            _cameraPosition = -height + vehicle.AnchorPosition.Y*100 + 260;
            _frustum = new RectangleF(0, _cameraPosition, width, height);

            // A new projection state object is created on every update.
            _projection = _graphicsDevice.CreateState<ProjectionState>(ProjectionDescription.TwoDimensional(0, _cameraPosition, width, height));
        }

        public void Apply(Batcher batcher)
        {
            batcher.PushStates(null, null, null, null, _projection, null);
        }

        public void Restore(Batcher batcher)
        {
            batcher.PopStates();
        }
    }
}
