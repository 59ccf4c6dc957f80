using System;

namespace Pulse.Graphics
{
    /// <summary>
    /// Area of the screen in pixels, measured from the top-left corner.
    /// </summary>
    public struct ViewPort
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;

        public ViewPort(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Centres the coordinate system's aspect on the screen. LetterBox fits it whole and leaves
        /// bars; PanScan fills the screen and lets the rest fall outside. For example a 100x100
        /// system on a 200x100 screen gives (50, 0, 100, 100) with LetterBox and (0, -50, 200, 200)
        /// with PanScan.
        /// </summary>
        public static ViewPort CreateViewPort(Size screenSize, RectangleF coordinateSystem, AspectMode mode)
        {
            float scaleX = screenSize.Width / coordinateSystem.Width;
            float scaleY = screenSize.Height / coordinateSystem.Height;
            float scale = mode == AspectMode.LetterBox ? Math.Min(scaleX, scaleY) : Math.Max(scaleX, scaleY);
            var width = (int)Math.Round(coordinateSystem.Width * scale);
            var height = (int)Math.Round(coordinateSystem.Height * scale);
            return new ViewPort((screenSize.Width - width) / 2, (screenSize.Height - height) / 2, width, height);
        }
    }
}
