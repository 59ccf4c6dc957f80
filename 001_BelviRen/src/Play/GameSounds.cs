/*
 * Plays game sound effects and music by sending named events to the state machines of sound nodes.
 * The constructor stores the instance in a static field, and every static Play and Stop method
 * goes through it. An instance must therefore be constructed and Create called before any of them.
 * Create finds the effect, booster and countdown nodes under one sounds node and wraps that node
 * and the music node in volume nodes. Update copies the current settings volumes into those
 * wrappers each frame.
 */
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Play
{
	class GameSounds
	{
		/// <summary>
		/// Shared events, built once and resent on each call; the string is the event id the state
		/// machine reacts to.
		/// </summary>
		static readonly ParamEvent<string> Explosion = new ParamEvent<string>("explosion");
		static readonly ParamEvent<string> ExplosionRival = new ParamEvent<string>("user_explotion");
		static readonly ParamEvent<string> MissileWarning = new ParamEvent<string>("missileWarning");
		static readonly ParamEvent<string> MissileShot = new ParamEvent<string>("missileShot");
		static readonly ParamEvent<string> Item = new ParamEvent<string>("item");
		static readonly ParamEvent<string> Nitro = new ParamEvent<string>("nitro");
		static readonly ParamEvent<string> CountDown = new ParamEvent<string>("AfterPause");
		static readonly ParamEvent<string> Tank = new ParamEvent<string>("tank");
        static readonly ParamEvent<string> Jeep = new ParamEvent<string>("jeep");
		static readonly ParamEvent<string> FirePower = new ParamEvent<string>("firePower");
		static readonly ParamEvent<string> NitroCoin = new ParamEvent<string>("nitroCoin");
		static readonly ParamEvent<string> CarStarting = new ParamEvent<string>("Rudy_Car_Starting");
		static readonly ParamEvent<string> MagnetBoost = new ParamEvent<string>("Magnet_boost");
		/// <summary>
		/// Static flag that lets PlayMagnetBoost send its event only once until StopMagnetBoost
		/// clears it.
		/// </summary>
		static bool _isMagnetPlaying = false;
		static readonly ParamEvent<string> GasStation = new ParamEvent<string>("shopUp");
		static readonly ParamEvent<string> GasTruckExplosion = new ParamEvent<string>("gusTruck");
		static readonly ParamEvent<string> StopMagnet = new ParamEvent<string>("empty");
		static readonly ParamEvent<string> MoneyTruckExplosion = new ParamEvent<string>("moneyTruck");

		/// <summary>
		/// Replaced by PlayMusic(string), so later PlayMusic() and FadeOutMusic calls use the last
		/// chosen track and its matching fade.
		/// </summary>
		private static ParamEvent<string> _gameMusic = new ParamEvent<string>("wildRadio");
		private static ParamEvent<string> _musicFadeOut = new ParamEvent<string>("fade_out");

		public static ParamEvent<string> GameMusic
		{
			get
			{
				return _gameMusic;
			}
		}

		static GameSounds _instance;
		
		Node _sounds;
		Node _music;
		Node _afterPauseCountdown;
		Node _boosterSounds;

		IAppSettings _settings;

		SoundModelNode _musicVolume;
		SoundModelNode _soundsVolume;

		public GameSounds()
		{
			// A later construction replaces the instance the static methods use.
			_instance = this;
		}

		public void Create(NodesFactory nodesFactory, IAppSettings settings)
		{
			_settings = settings;

			var sounds = nodesFactory.CreateSoundsNode();
			_sounds = sounds.FindById("soundFx");
			// The booster and countdown nodes may be absent, which is why their methods check for
			// null.
			_boosterSounds = sounds.FindById("boosterSound");
			_afterPauseCountdown = sounds.FindById("AfterPause");
			_music = nodesFactory.CreateMusicNode();

			_soundsVolume = new SoundModelNode(sounds.Game, sounds.ContentManager);
			_soundsVolume.Initialize();
			// Volume wrapper around the whole sounds node, so effects, booster and countdown all
			// share SoundVolume.
			_soundsVolume.AddChild(sounds);

			_musicVolume = new SoundModelNode(_music.Game, _music.ContentManager);
			_musicVolume.Initialize();
			_musicVolume.AddChild(_music);
		}

		public void Destroy()
		{
			_soundsVolume.Dispose();
			_musicVolume.Dispose();
		}

		public void Update(GameTime time)
		{
			_soundsVolume.SoundModel.Volume = _settings.SoundVolume;
			_soundsVolume.Update(time);

			// Music volume and updates are skipped while the music wrapper is inactive; effects
			// volume is refreshed every frame.
			if (_musicVolume.Active)
			{
				_musicVolume.SoundModel.Volume = _settings.MusicVolume;
				_musicVolume.Update(time);
			}
		}

		public static void PlayExplosion()
		{
			_instance._sounds.StateMachine.SendEvent(Explosion);
		}

		public static void PlayExplosionRival()
		{
			_instance._sounds.StateMachine.SendEvent(ExplosionRival);
		}

		public static void PlayGasTruckExposion()
		{
			_instance._sounds.StateMachine.SendEvent(GasTruckExplosion);
		}

		public static void PlayMoneyTruckExposion()
		{
			_instance._sounds.StateMachine.SendEvent(MoneyTruckExplosion);
		}

		public static void PlayRudyExplosionCommentary()
		{
			// The index from RandomGenerator.Next(0, 13) is appended to "voice", so 7 sends
			// "voice7"; a new event is built on each call.
			var index = RandomGenerator.Next(0, 13);
			
			var explosion = new ParamEvent<string>("voice"+index);
			_instance._sounds.StateMachine.SendEvent(explosion);
		}

		public static void PlayItem()
		{
			_instance._sounds.StateMachine.SendEvent(Item);
		}

		public static void PlayNitroCoin()
		{
			_instance._sounds.StateMachine.SendEvent(NitroCoin);
		}
		
		public static void PlayMissileWarning()
		{
            // Restarts the effects state machine before sending the warning event, resetting
            // whatever effect state it was in.
            _instance._sounds.StateMachine.Restart();
			_instance._sounds.StateMachine.SendEvent(MissileWarning);
		}

		public static void PlayMissileShot()
		{
			_instance._sounds.StateMachine.SendEvent(MissileShot);
		}

		public static void PlayTank()
		{
			_instance._sounds.StateMachine.SendEvent(Tank);
		}
		
        public static void PlayFirePower()
		{
            _instance._sounds.StateMachine.SendEvent(FirePower);
        }

        public static void PlayJeep()
		{
            _instance._sounds.StateMachine.SendEvent(Jeep);
        }

        public static void PlayNitro()
        {
            if (_instance._boosterSounds == null)
            {
                return;
            }

            _instance._boosterSounds.StateMachine.SendEvent(Nitro);
        }

		public static void PlayMusic()
		{
			// The music node is reactivated because StopMusic only deactivates it.
			_instance._music.Active = true;
			_instance._music.StateMachine.SendEvent(_gameMusic);
		}

		public static void PlayMusic(string name)
		{
			_gameMusic = new ParamEvent<string>(name);
			
			// The fade event matches the track: "hipHop" gives "fade_outHipHop", "dance_mix" gives
			// "fade_outDance", and any other name gives "fade_out".
			_musicFadeOut = new ParamEvent<string>(MapMusicEventToFadeOutEvent(name));

			PlayMusic();
		}

		private static string MapMusicEventToFadeOutEvent(string musicEventName)
		{
			switch (musicEventName)
			{
				case "hipHop":
					return "fade_outHipHop";
				case "dance_mix":
					return "fade_outDance";
				default:
					return "fade_out";
			}
		}

		public static void StopMusic()
		{
			_instance._music.Active = false;
		}

		public static void FadeOutMusic()
		{
			// Sends the fade event for the last track set through PlayMusic(string), or "fade_out"
			// if none was set.
			_instance._music.StateMachine.SendEvent(_musicFadeOut);
		}

	    public static void PlayCountDown()
		{
            if(_instance._afterPauseCountdown == null)
            {
                return;
            }
            // Restarting lets a repeated countdown run again from the machine's start.
            _instance._afterPauseCountdown.StateMachine.Restart();
			_instance._afterPauseCountdown.StateMachine.SendEvent(CountDown);
		}

		public static void PlayLooserSound(string name)
		{
			// Builds an event from any caller-given name and sends it to the effects machine.
			_instance._sounds.StateMachine.SendEvent(new ParamEvent<string>(name));
		}

		public static void PlayMagnetBoost()
		{
            if (_instance._boosterSounds == null)
            {
                return;
            }

			if(!_isMagnetPlaying)
			{
				_instance._boosterSounds.StateMachine.SendEvent(MagnetBoost);
				_isMagnetPlaying = true;
			}
		}

		public static void StopMagnetBoost()
		{
            if (_instance._boosterSounds == null)
            {
                return;
            }

			// Sends the stop event and clears the flag so the next PlayMagnetBoost sends again.
			_instance._boosterSounds.StateMachine.SendEvent(StopMagnet);
			_isMagnetPlaying = false;			
		}

		public static void PlayEngineStart()
		{
			_instance._sounds.StateMachine.SendEvent(CarStarting);
		}
		
		public static void PlayGasStationPowerUp()
		{
			_instance._sounds.StateMachine.SendEvent(GasStation);
		}

		public static void StopSounds()
		{
			// Deactivates the effects and booster nodes; PlaySounds reactivates both, and music is
			// left unchanged.
			_instance._sounds.Active = false;
		    StopBoosterSounds();
		}

	    public static void StopBoosterSounds()
	    {
	        if (_instance._boosterSounds != null)
	        {
	            _instance._boosterSounds.Active = false;
	        }
	    }

	    public static void PlaySounds()
		{
			_instance._sounds.Active = true;

	        if (_instance._boosterSounds != null)
	        {
	            _instance._boosterSounds.Active = true;
	        }
		}
	}
}
