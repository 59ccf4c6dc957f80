/*
 * Listens to the default sensor of one type at game rate and keeps the latest event's values. When
 * Data is read, it copies the first three of those values into one reused array.
 */
using Android.Hardware;

namespace Pulse.Platform.Android.Sensors
{
    internal class SensorListener: Java.Lang.Object, ISensorEventListener
    {
        private readonly SensorManager _manager;
        private readonly Sensor _sensor;

        private System.Collections.Generic.IList<float> _dataList;
        private readonly float[] _data;

        public SensorListener(SensorManager manager, SensorType type)
        {
            _data = new float[3];

            _manager = manager;
            _sensor = _manager.GetDefaultSensor(type);
        }

        public float[] Data
        {
            get
            {
                // Until the first event arrives, Data returns the initial zeros.
                if (_dataList != null)
                {
                    _data [0] = _dataList [0];
                    _data [1] = _dataList [1];
                    _data [2] = _dataList [2];
                }

                // The same array is returned on every read, so callers see it overwritten by later
                // reads.
                return _data;
            }
        }

        public void Start()
        {
            // SensorDelay.Game sets the event rate requested from the sensor manager.
            _manager.RegisterListener(this, _sensor, SensorDelay.Game);
        }

        public void Stop()
        {
            _manager.UnregisterListener(this, _sensor);
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy) { }

        public void OnSensorChanged(SensorEvent e)
        {
            // Only the reference is stored; copying is deferred until Data is read.
            _dataList = e.Values;
        }
    }
}
