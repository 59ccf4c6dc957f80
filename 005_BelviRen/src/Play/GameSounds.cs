/*
 * Plays game sound effects and music by sending named events to the state machines of sound nodes.
 * The public static methods all go through the one instance stored by the constructor. The
 * constructor and then Create must run before any static call, since Create finds the effects,
 * booster and countdown nodes inside the sounds node and builds the music node. Both trees are
 * placed under SoundModelNode wrappers, and Update copies the user's volume settings into them
 * each frame. The current track, its matching fade-out and the magnet flag live in static fields
 * shared by every call.
 */
using Pulse;
using Pulse.Events;
using Pulse.Components;
using Pulse.Scene;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Play
{
	class GameSounds
	{

		/// <summary>
		/// Set by the constructor, so a later construction replaces it. Every static method
		/// dereferences it.
		/// </summary>
		private static GameSounds _instance;
		private Node _sounds;
		private Node _music;
		private Node _afterPauseCountdown;
		private Node _boosterSounds;
		/// <summary>
		/// Static flag that stops PlayMagnetBoost from sending its event again until
		/// StopMagnetBoost clears it.
		/// </summary>
		private static bool _isMagnetPlaying = false;

		private static ParamEvent<string> Explosion = new ParamEvent<string>("explosion");
		private static ParamEvent<string> ExplosionRival = new ParamEvent<string>("user_explotion");
		private static ParamEvent<string> MissileWarning = new ParamEvent<string>("missileWarning");
		private static ParamEvent<string> MissileShot = new ParamEvent<string>("missileShot");
		private static ParamEvent<string> Item = new ParamEvent<string>("item");
		private static ParamEvent<string> Nitro = new ParamEvent<string>("nitro");
		private static ParamEvent<string> CountDown = new ParamEvent<string>("AfterPause");
		private static ParamEvent<string> Tank = new ParamEvent<string>("tank");
		private static ParamEvent<string> Jeep = new ParamEvent<string>("jeep");
		private static ParamEvent<string> FirePower = new ParamEvent<string>("firePower");
		private static ParamEvent<string> NitroCoin = new ParamEvent<string>("nitroCoin");
		private static ParamEvent<string> CarStarting = new ParamEvent<string>("Rudy_Car_Starting");
		private static ParamEvent<string> MagnetBoost = new ParamEvent<string>("Magnet_boost");
		private static ParamEvent<string> GasStation = new ParamEvent<string>("shopUp");
		private static ParamEvent<string> GasTruckExplosion = new ParamEvent<string>("gusTruck");
		private static ParamEvent<string> StopMagnet = new ParamEvent<string>("empty");
		private static ParamEvent<string> MoneyTruckExplosion = new ParamEvent<string>("moneyTruck");

		/// <summary>
		/// This field is mutable. PlayMusic(string) replaces it and the fade-out event, so later
		/// calls to plain PlayMusic and FadeOutMusic use the chosen track.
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

		private IAppSettings _settings;
		private SoundModelNode _musicVolume;
		private SoundModelNode _soundsVolume;

		public GameSounds()
		{
			_instance = this;
		}

		public void Create(NodesFactory nodesFactory, IAppSettings settings)
		{
			_settings = settings;

			Node soundsNode = nodesFactory.CreateSoundsNode();
			// The soundFx node is used later without null checks. The booster and countdown nodes
			// are checked for null in the methods that use them.
			_sounds = soundsNode.FindById("soundFx");
			_boosterSounds = soundsNode.FindById("boosterSound");
			_afterPauseCountdown = soundsNode.FindById("AfterPause");
			_music = nodesFactory.CreateMusicNode();

			_soundsVolume = new SoundModelNode(soundsNode.Game, soundsNode.ContentManager);
			_soundsVolume.Initialize();
			_soundsVolume.AddChild(soundsNode);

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
			// Effects volume is refreshed and updated every frame. Music is handled only while its
			// wrapper node is active.
			_soundsVolume.SoundModel.Volume = _settings.SoundVolume;
			_soundsVolume.Update(time);

			if (_musicVolume.Active)
			{
				_musicVolume.SoundModel.Volume = _settings.MusicVolume;
				_musicVolume.Update(time);
			}
		}

		#region Sounds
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
			// The number is appended to "voice", so a draw of 7 sends the event "voice7".
			var id = RandomGenerator.Next(0, 13);
			var commentaryEvent = new ParamEvent<string>("voice" + id);
			_instance._sounds.StateMachine.SendEvent(commentaryEvent);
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
			// Resets the effects state machine before the warning event is sent, unlike the other
			// effect methods.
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
			// With no boosterSound node, the null-conditional call does nothing.
			_instance._boosterSounds?.StateMachine.SendEvent(Nitro);
		}
		#endregion

		#region Music
		public static void PlayMusic()
		{
			// The node is switched on first because StopMusic only clears Active.
			_instance._music.Active = true;
			_instance._music.StateMachine.SendEvent(_gameMusic);
		}

		public static void PlayMusic(string name)
		{
			_gameMusic = new ParamEvent<string>(name);
			// For example, "hipHop" maps to "fade_outHipHop", "dance_mix" to "fade_outDance", and
			// any other name to "fade_out".
			_musicFadeOut = new ParamEvent<string>(MapMusicEventToFadeOutEvent(name));
			PlayMusic ();
		}

		private static string MapMusicEventToFadeOutEvent(string musicEventName)
		{
			switch (musicEventName) {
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
			// Only the node's Active flag changes here, and PlayMusic sets it back.
			_instance._music.Active = false;
		}

		public static void FadeOutMusic()
		{
			_instance._music.StateMachine.SendEvent(_musicFadeOut);
		}

		public static void PlayCountDown()
		{
			_instance._afterPauseCountdown?.StateMachine.Restart();
			_instance._afterPauseCountdown?.StateMachine.SendEvent(CountDown);
		}

		/// <summary>
		/// Sends whatever event name it is given to the effects node, building a new event on each
		/// call.
		/// </summary>
		public static void PlayLooserSound(string name){
			_instance._sounds.StateMachine.SendEvent(new ParamEvent<string>(name));
		}
		#endregion

		#region Booster sounds

		public static void PlayMagnetBoost()
		{
			if (_instance._boosterSounds == null)
			{
				return;
			}
			// Repeated calls send the boost event only once until the flag is cleared.
			if(!_isMagnetPlaying){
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

			// StopMagnet is the "empty" event. It is sent even if the boost was not playing, and
			// the flag is then cleared for the next PlayMagnetBoost.
			_instance._boosterSounds.StateMachine.SendEvent(StopMagnet);
			_isMagnetPlaying = false;
		}
		#endregion

		#region Rudy's commentary
		public static void PlayEngineStart()
		{
			_instance._sounds.StateMachine.SendEvent(CarStarting);
		}
		#endregion

		#region AmbienceSounds
		public static void PlayGasStationPowerUp()
		{
			_instance._sounds.StateMachine.SendEvent(GasStation);
		}
		#endregion

		#region Stop
		public static void StopSounds()
		{
			// Music is left alone here. Only the effects and booster nodes go inactive.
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
			// Undoes StopSounds for both nodes. Neither method changes the countdown node
			// directly.
			_instance._sounds.Active = true;
			if (_instance._boosterSounds != null)
			{
				_instance._boosterSounds.Active = true;
			}
		}
		#endregion
	}
}
