namespace Pulse.Scene
{
	/// <summary>
	/// Sound model.
	/// </summary>
	public class SoundModel
	{
		/// <summary>
		/// Volume has no dirty flag, so the world volume is recomputed on every call.
		/// </summary>
		internal float _volume;

		internal float _worldVolume;

		/// <summary>
		/// Identity sound model. WorldParams are calculated before users onload uprocessed state events.
		/// </summary>
		public static readonly SoundModel Identity = CreateIdentitySoundModel();

		public SoundModel()
		{
			_volume = 1f;
		}

		protected static SoundModel CreateIdentitySoundModel()
		{
			SoundModel model = new SoundModel();
			model.CalculateWorldParams();
			return model;
		}

		/// <summary>
		/// Gets or sets the relative sound volume. By default it is 1, i.e. default sound factory volume.
		/// </summary>
		public float Volume
		{
			get
			{
				return _volume;
			}
			set
			{
				_volume = value;
			}
		}

		/// <summary>
		/// Gets the world parameter, which is calculated by the component.
		/// <para>It is used to set up the scene voices.</para>
		/// </summary>
		public float WorldVolume
		{
			get
			{
				return _worldVolume;
			}
		}

		public void CalculateWorldParams()
		{
			_worldVolume = _volume;
		}

		public void CalculateWorldParams(SoundModel parentModel)
		{
			// Volumes multiply down the tree; a parent of 0.5 and a child of 0.5 gives a world
			// volume of 0.25.
			_worldVolume = _volume * parentModel._worldVolume;
		}
	}
}
