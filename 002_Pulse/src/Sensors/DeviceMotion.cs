using Pulse.Platform;

namespace Pulse.Sensors
{
	/// <summary>
	/// The device's attitude: X roll, Y pitch, Z azimuth, in radians, in the device's natural
	/// (portrait) frame. OrientedAttitude turns it to the screen's current orientation, so X always
	/// tilts along the screen's width.
	/// </summary>
	public abstract class DeviceMotion : Disposable
	{
		readonly IGameView _gameView;

		protected DeviceMotion(IGameView gameView)
		{
			_gameView = gameView;
		}

		public abstract Vector3D Attitude { get; }

		public abstract void Start();

		public abstract void Stop();

		public Vector3D OrientedAttitude
		{
			get
			{
				var attitude = Attitude;
				var orientation = _gameView != null ? _gameView.CurrentDisplayMode.Orientation : ScreenOrientation.PortraitUp;
				switch (orientation)
				{
					case ScreenOrientation.PortraitDown:
						return new Vector3D(-attitude.X, -attitude.Y, attitude.Z);
					case ScreenOrientation.LandscapeRight:
						return new Vector3D(attitude.Y, -attitude.X, attitude.Z);
					case ScreenOrientation.LandscapeLeft:
						return new Vector3D(-attitude.Y, attitude.X, attitude.Z);
					default:
						return attitude;
				}
			}
		}
	}
}
