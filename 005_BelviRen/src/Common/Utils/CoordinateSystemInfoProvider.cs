/*
 * Works out a logical drawing area that keeps a fixed 640 by 1136 design area fully visible on the
 * current display. It stretches one side so that the area matches the screen's height-to-width
 * ratio.
 */
using Pulse;
using Pulse.Platform;

namespace BelviRen.Common.Utils
{
    public class CoordinateSystemInfoProvider : ICoordinateSystemInfoProvider
    {
        public CoordinateSystemInfoProvider(IGameView gameView)
        {
            _gameView = gameView;
        }

        public RectangleF CalculateCoordinateSystem()
        {
            var cs = new RectangleF();

            var currentDeviceAspectRatio = (float) _gameView.CurrentDisplayMode.Height/_gameView.CurrentDisplayMode.Width;

            // A screen that is relatively wider than the design keeps the height fixed: 2048 high
            // by 1536 wide gives a ratio of 1.333, so the area is 1136 by 852. A taller screen
            // with ratio 2.165 keeps the width fixed and gives 640 by about 1386.
            if (ResAspectRatio > currentDeviceAspectRatio)
            {
                cs.Height = ResHeight;
                cs.Width = ResHeight/currentDeviceAspectRatio;
            }
            else
            {
                cs.Height = ResWidth*currentDeviceAspectRatio;
                cs.Width = ResWidth;
            }

            return cs;
        }

        /// <summary>
        /// Returns the fixed design height, not the height that CalculateCoordinateSystem computes.
        /// </summary>
        public int CoordinateSystemHeight
        {
            get { return ResHeight; }
        }

        public int CoordinateSystemWidth
        {
            get { return ResWidth; }
        }

        private const int ResHeight = 1136;
        private const int ResWidth = 640;
        private const float ResAspectRatio = 1.775f;
        private readonly IGameView _gameView;
    }
}
