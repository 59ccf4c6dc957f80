/*
 * Dims the whole screen with one black quad drawn under alpha blending over what is already drawn.
 * The quad covers the default parallel projection captured in the constructor.
 */
using Pulse;
using Pulse.Content;
using Pulse.Graphics.Batching;
using Pulse.Renderers;
using Pulse.Scene;


namespace BelviRen.Common
{
    public class FoggingNode : Node
    {
        private readonly RectangleF _screenSize;
        public float FoggingFactor;


        public FoggingNode(Game game, IContentManager contentManager, float factor) : base(game, contentManager)
        {
            FoggingFactor = factor;
            _screenSize = RenderSupport.DefaultProjectionState.Description.ParallelProjection;
        }


        protected override void DrawSelf(GameTime time, Batcher batcher)
        {
            batcher.PushStates(RenderSupport.BlendStatesManager.AlphaBlend);
            var quadBatcher = batcher.UseQuadBatcher();
            // Alpha is FoggingFactor scaled to 0–255 and truncated, so a factor of 0.5 gives
            // (byte)127.5 = 127.
            QuadHelper.AddQuad(_screenSize, 0f, 0f, 1f, 1f, Vector2D.Zero, Matrix2D.Identity, new Color(0, 0, 0, (byte) (255*FoggingFactor)), quadBatcher);
            batcher.PopStates();
        }
    }
}
