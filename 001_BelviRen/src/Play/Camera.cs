/*
 * Follows the player vehicle vertically. Update rebuilds a 2D projection and its frustum rectangle
 * from the render resolution. Apply pushes that projection onto the batcher until Restore pops it,
 * so the two calls must be paired, and Update must have run first for a projection to exist.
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

        public RectangleF Frustum
        {
            get { return _frustum; }
        }

        public Camera(Game game)
        {
            _game = game;
            _graphicsDevice = game.GraphicsDevice;
        }

        public void Update(GameTime time, PlayerVehicle vehicle)
        {
            int resX = (int)_game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Width;
            int resY = (int)_game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Height;

            // Vehicle Y is scaled by 100 into pixels: with resY 800 and anchor Y 10 the top edge
            // is 460, which keeps the vehicle 260 pixels above the bottom edge.
            _cameraPosition = -resY + vehicle.AnchorPosition.Y * 100f + 260;
            
            _frustum = new RectangleF(0, _cameraPosition, resX, resY);
            _projection = _graphicsDevice.CreateState<ProjectionState>(ProjectionDescription.TwoDimensional(0, _cameraPosition, resX, resY));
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
