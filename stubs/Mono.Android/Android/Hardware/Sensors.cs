// Stands in for android.hardware's sensor types of Xamarin's Mono.Android. The stand-in device has
// no motion sensors: no default sensor is found and registering for none fails, as on Android.
// GetRotationMatrix and GetOrientation are Android's plain math over the readings they are given.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Hardware
{
	public enum SensorType
	{
		Accelerometer = 1,
		MagneticField = 2
	}

	public enum SensorDelay
	{
		Game = 1
	}

	public enum SensorStatus
	{
		Unreliable = 0,
		AccuracyLow = 1,
		AccuracyMedium = 2,
		AccuracyHigh = 3
	}

	[Register("android/hardware/Sensor")]
	public sealed class Sensor : Java.Lang.Object
	{
	}

	[Register("android/hardware/SensorEvent")]
	public class SensorEvent : Java.Lang.Object
	{
		public IList<float> Values { get; set; }
	}

	[Register("android/hardware/SensorEventListener")]
	public interface ISensorEventListener : IJavaObject
	{
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
		void OnSensorChanged(SensorEvent e);
	}

	[Register("android/hardware/SensorManager")]
	public class SensorManager : Java.Lang.Object
	{
		public Sensor GetDefaultSensor(SensorType type)
		{
			return null;
		}

		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
		{
			return sensor != null;
		}

		public void UnregisterListener(ISensorEventListener listener, Sensor sensor)
		{
		}

		/// <summary>
		/// The rotation matrix (row-major 3x3 in r) from device to world coordinates (east, north,
		/// up), from gravity and the geomagnetic field. False, leaving r as it was, when the device
		/// is in free fall or the field is parallel to gravity.
		/// </summary>
		public static bool GetRotationMatrix(float[] r, float[] i, float[] gravity, float[] geomagnetic)
		{
			float ax = gravity[0], ay = gravity[1], az = gravity[2];
			float ex = geomagnetic[0], ey = geomagnetic[1], ez = geomagnetic[2];
			// East is the field crossed with gravity.
			float hx = ey * az - ez * ay, hy = ez * ax - ex * az, hz = ex * ay - ey * ax;
			var normH = (float)Math.Sqrt(hx * hx + hy * hy + hz * hz);
			var normA = (float)Math.Sqrt(ax * ax + ay * ay + az * az);
			if (normA < 0.1f * 9.81f || normH < 0.1f)
			{
				return false;
			}
			hx /= normH; hy /= normH; hz /= normH;
			ax /= normA; ay /= normA; az /= normA;
			// North is up crossed with east.
			float mx = ay * hz - az * hy, my = az * hx - ax * hz, mz = ax * hy - ay * hx;
			r[0] = hx; r[1] = hy; r[2] = hz;
			r[3] = mx; r[4] = my; r[5] = mz;
			r[6] = ax; r[7] = ay; r[8] = az;
			if (i != null)
			{
				var normE = (float)Math.Sqrt(ex * ex + ey * ey + ez * ez);
				var c = (ex * mx + ey * my + ez * mz) / normE;
				var s = (ex * ax + ey * ay + ez * az) / normE;
				i[0] = 1; i[1] = 0; i[2] = 0;
				i[3] = 0; i[4] = c; i[5] = s;
				i[6] = 0; i[7] = -s; i[8] = c;
			}
			return true;
		}

		/// <summary>
		/// Azimuth, pitch and roll in radians from a 3x3 rotation matrix.
		/// </summary>
		public static float[] GetOrientation(float[] r, float[] values)
		{
			values[0] = (float)Math.Atan2(r[1], r[4]);
			values[1] = (float)Math.Asin(-r[7]);
			values[2] = (float)Math.Atan2(-r[6], r[8]);
			return values;
		}
	}
}
