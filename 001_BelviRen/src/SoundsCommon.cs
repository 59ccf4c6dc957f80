/*
 * Plays menu sound cues and lobby music through static methods that all act on one stored
 * instance. The constructor saves itself as that instance, and Create must run before any static
 * call or Update. Create builds the sound and music nodes from the factory, wraps each in a
 * SoundModelNode for volume, and looks up the wheel roll sound to make it loop. Most cue methods
 * call Restart on the sounds state machine and then send a named event. Update copies the settings
 * volumes in on each call.
 */
using System.Linq;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Input;
using Pulse.Scene;
using Pulse.Typography;
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen
{
    internal class SoundsCommon
    {
        /// <summary>
        /// Each construction overwrites this field, so static calls go to the most recently
        /// constructed instance.
        /// </summary>
        private static SoundsCommon _instance;
        public SoundsCommon()
        {
            _instance = this;
        }

        public void Create(MenuNodesFactory menuNodesFactory, IAppSettings settings)
        {
            _settings = settings;

            _sounds = menuNodesFactory.CreateSoundNode();
            _soundsVolume = new SoundModelNode(_sounds.Game, _sounds.ContentManager);
            _soundsVolume.Initialize();
            _soundsVolume.AddChild(_sounds);
            // Searches only the direct SoundNode children, by file name. The field stays null if
            // none matches, which StopWheelStartRoll checks for.
            _wheelStartRollSnd = _sounds.Children.OfType<SoundNode>()
                .FirstOrDefault(s => s.SoundName == "Wheel_Start_Roll.ogg");
            if (_wheelStartRollSnd != null)
                _wheelStartRollSnd.Loop = true;

            _music = menuNodesFactory.CreateMusicNode();
            _musicVolume = new SoundModelNode(_music.Game, _music.ContentManager);
            _musicVolume.Initialize();
            _musicVolume.AddChild(_music);
        }

        /// <summary>
        /// The cue methods below send these events to _sounds.StateMachine; each is created once
        /// and reused on every call.
        /// </summary>
        private static readonly ParamEvent<string> Click = new ParamEvent<string>("click");
        private static readonly ParamEvent<string> ChallengeMissionChange = new ParamEvent<string>("challengeMissionDone"); 
        private static readonly ParamEvent<string> Progress = new ParamEvent<string>("progress");
        private static readonly ParamEvent<string> LevelUp = new ParamEvent<string>("levelUp");
        private static readonly ParamEvent<string> Default = new ParamEvent<string>("default");
        private static readonly ParamEvent<string> ContinueCountdown = new ParamEvent<string>("continuePopUp");
        private static readonly ParamEvent<string> WheelEnd = new ParamEvent<string>("wheel_end");
        private static readonly ParamEvent<string> WheelLightsTurnOff = new ParamEvent<string>("wheel_lights_turnoff");
        private static readonly ParamEvent<string> WheelShow = new ParamEvent<string>("wheel_showup");
        private static readonly ParamEvent<string> WheelStartRoll = new ParamEvent<string>("wheel_start_roll");
        private static readonly ParamEvent<string> HighScore = new ParamEvent<string>("highScore");

        private SoundModelNode _soundsVolume;
        private SoundModelNode _musicVolume;

        private static SoundNode _wheelStartRollSnd;

        private Node _sounds;
        private Node _music;
        private IAppSettings _settings;

        public static void PlayContinueCountdown()
        {
            _instance._sounds.StateMachine.Restart();
            _instance._sounds.StateMachine.SendEvent(ContinueCountdown);
        }
        /// <summary>
        /// Unlike most cues, this one sends its event without calling Restart, so the event goes
        /// into whatever state the machine is currently in.
        /// </summary>
        public static void PlayButtonClick()
        {
            _instance._sounds.StateMachine.SendEvent(Click);
        }

        public static void PlayChallengeMissionChange()
        {
            _instance._sounds.StateMachine.Restart();
            _instance._sounds.StateMachine.SendEvent(ChallengeMissionChange);
        }
        public static void PlayLevelUp()
        {
            _instance._sounds.StateMachine.Restart(); 
            _instance._sounds.StateMachine.SendEvent(LevelUp);
        }
        public static void PlayWheelEnd()
        {
            _instance._sounds.StateMachine.Restart(); 
            _instance._sounds.StateMachine.SendEvent(WheelEnd);
        }

        public static void PlayHighScore()
        {
            _instance._sounds.StateMachine.Restart();
            _instance._sounds.StateMachine.SendEvent(HighScore);
        }

        public static void PlayWheelLightsTurnOff()
        {
            _instance._sounds.StateMachine.Restart(); 
            _instance._sounds.StateMachine.SendEvent(WheelLightsTurnOff);
        }
        public static void PlayWheelShow()
        {
            _instance._sounds.StateMachine.Restart(); 
            _instance._sounds.StateMachine.SendEvent(WheelShow);
        }
        public static void PlayWheelStartRoll()
        {
            _instance._sounds.StateMachine.Restart(); 
            _instance._sounds.StateMachine.SendEvent(WheelStartRoll);
        }

        /// <summary>
        /// Create set this sound to loop, so it is stopped directly here before the state machine
        /// is restarted.
        /// </summary>
        public static void StopWheelStartRoll()
        {
            if (_wheelStartRollSnd != null)
                _wheelStartRollSnd.Stop();
            _instance._sounds.StateMachine.Restart();
        }

        /// <summary>
        /// StartProgress and StopProgress also skip Restart; StopProgress is the counterpart and
        /// sends Default.
        /// </summary>
        public static void StartProgress()
        {
            _instance._sounds.StateMachine.SendEvent(Progress); 
        }

        public static void StopProgress()
        {
            _instance._sounds.StateMachine.SendEvent(Default); 
        }

        /// <summary>
        /// Only toggles Active; Update reads that flag to decide whether the music node is
        /// refreshed.
        /// </summary>
        public static void PlayLobbyMusic()
        {
            _instance._musicVolume.Active = true;
        }

        public static void StopLobbyMusic()
        {
            _instance._musicVolume.Active = false;
        }

        /// <summary>
        /// Settings volumes are copied in on every call, so a changed setting takes effect on the
        /// next update. Music volume and music update run only while the music node is Active,
        /// while sound effects update on every call.
        /// </summary>
        public void Update(GameTime time)
        {
            _soundsVolume.SoundModel.Volume = _settings.SoundVolume;
            _soundsVolume.Update(time);
            if (_musicVolume.Active)
            {
                _musicVolume.SoundModel.Volume = _settings.MusicVolume;
                _musicVolume.Update(time);
            }
        }
    }
}
