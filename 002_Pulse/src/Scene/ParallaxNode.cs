/*
 * Moves the node around Center according to how the device is tilted. Each Update reads the device
 * attitude, median-filters its X and Y, and smooths the result with a cubic Bezier over a short
 * history of filtered samples. It then turns the sine of each smoothed value into an offset,
 * scaled by MinOffset on the negative side and MaxOffset on the positive side. Until the filter
 * yields a value, the position is left as it is.
 */
using Pulse.Components;
using Pulse.Sensors;
using Pulse.Utils;

namespace Pulse.Scene
{
    public class ParallaxNode : BaseNode
    {
        readonly DeviceMotion _deviceMotion;
        readonly MedianFilter _medianFilter;
        /// <summary>
        /// Slot 0 holds the smoothed output, slots 1 and 2 the two previous filtered samples, and
        /// slot 3 the newest filtered sample, written by the filter.
        /// </summary>
        readonly Vector2D[] _currentValues = new Vector2D[4];

        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public float Sensitivity;

        public Vector2D Center;
        public Vector2D MinOffset;
        public Vector2D MaxOffset;

        public ParallaxNode(Game game, int filterWindowSize) : base(game)
        {
            // Sensitivity scales elapsed seconds into the Bezier parameter, so larger values let
            // the output follow the device faster.
            Sensitivity = 1;
            _deviceMotion = game.Platform.DeviceMotion;
            _medianFilter = new MedianFilter(filterWindowSize, 30);
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register("Sensitivity", (ParallaxNode o, float v) => { o.Sensitivity = v; }, (o) => o.Sensitivity, 0);
            map.Register("Center", (ParallaxNode o, Vector2D v) => { o.Center = v; }, (o) => o.Center, new Vector2D());
            map.Register("MinOffset", (ParallaxNode o, Vector2D v) => { o.MinOffset = v; }, (o) => o.MinOffset, new Vector2D());
            map.Register("MaxOffset", (ParallaxNode o, Vector2D v) => { o.MaxOffset = v; }, (o) => o.MaxOffset, new Vector2D());
            return BaseNode.RegisterProperties(map);
        }

        public override void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
        {
            Vector3D attitude = _deviceMotion.OrientedAttitude;
            // The filter writes its result straight into slot 3 and reports whether it has a value
            // yet.
            bool hasValues = _medianFilter.AddValue(new Vector2D(attitude.X, attitude.Y), out _currentValues[3]);
            if (hasValues)
            {
                // The parameter is Sensitivity times elapsed seconds, e.g. 2 at 1/60 s gives about
                // 0.033, so the output moves only a small step from slot 0 toward the newer
                // samples.
                Vector2D.CubicBezieInterpolation(ref _currentValues[0], ref _currentValues[1], ref _currentValues[2], ref _currentValues[3],
                    (float) (Sensitivity * time.ElapsedTime.TotalSeconds), out _currentValues[0]);

                // Shifts the history so the next update sees the latest two filtered samples as
                // its middle control points.
                _currentValues[1] = _currentValues[2];
                _currentValues[2] = _currentValues[3];

                float offsetX = MathHelper.Sin(_currentValues[0].X);
                float offsetY = MathHelper.Sin(_currentValues[0].Y);

                // The sign picks the scale: a sine of -0.5 with MinOffset.X of 40 gives -20, and
                // 0.5 with MaxOffset.X of 60 gives 30.
                offsetX *= offsetX < 0.0f ? MinOffset.X : MaxOffset.X;
                offsetY *= offsetY < 0.0f ? MinOffset.Y : MaxOffset.Y;

                // Writes this node's own TransformModel, not the transformModel argument, before
                // base.Update runs.
                TransformModel.Position = new Vector2D(Center.X + offsetX, Center.Y + offsetY);
            }
            base.Update(time, transformModel, customModels);
        }
    }
}
