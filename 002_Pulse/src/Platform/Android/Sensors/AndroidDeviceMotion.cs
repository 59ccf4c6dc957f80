/*
 * Turns accelerometer and magnetic-field readings into an attitude vector. Attitude builds a
 * rotation matrix from the latest samples, converts it to orientation angles and reorders them.
 * Start and Stop register and unregister both listeners together.
 */
using Android.Content;
using Android.Hardware;
using Android.Views;

using Pulse.Sensors;

namespace Pulse.Platform.Android.Sensors
{
    public class AndroidDeviceMotion: DeviceMotion
    {
        private readonly SensorListener _accelerometer;
        private readonly SensorListener _magnetic;

        private readonly float[] _rotationMatrix;
        private readonly float[] _orientation;

        public AndroidDeviceMotion(global::Android.App.Activity activity, IGameView gameView)
            : base(gameView)
        {
            var manager = (SensorManager)activity.GetSystemService(Context.SensorService);

            _accelerometer = new SensorListener(manager, SensorType.Accelerometer);
            _magnetic = new SensorListener(manager, SensorType.MagneticField);

            _rotationMatrix = new float[9];
            _orientation = new float[3];
        }

        public override Vector3D Attitude
        {
            get
            {
                // Fills the 3×3 matrix with inclination omitted. Before any events arrive, both
                // Data arrays are still zero.
                SensorManager.GetRotationMatrix(_rotationMatrix, null, _accelerometer.Data, _magnetic.Data);
                // Android writes azimuth, pitch and roll, in radians, into elements 0, 1 and 2.
                SensorManager.GetOrientation(_rotationMatrix, _orientation);

                // Maps roll to X, negated pitch to Y and azimuth to Z.
                return new Vector3D(
                    _orientation[2],
                    -_orientation[1],
                    _orientation[0]
                );
            }
        }

        public override void Start()
        {
            _accelerometer.Start();
            _magnetic.Start();
        }

        public override void Stop()
        {
            _accelerometer.Stop();
            _magnetic.Stop();
        }


        protected override void Dispose(bool disposing)
        {

        }
    }
}
