/*
 * Plays menu sound effects and lobby music through two scene nodes driven by state machines. The
 * constructor stores the instance in a static field that every static Play and Stop method uses,
 * so an instance must be constructed and Create called before any of them runs. Each node sits
 * under a SoundModelNode whose volume Update copies from the app settings every frame. The music
 * wrapper is only updated while it is active, and PlayLobbyMusic and StopLobbyMusic just toggle
 * that flag.
 */
using System;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
internal class SoundsCommon
{
    /// <summary>
    /// Set by the constructor; a later instance replaces the earlier one for all static calls.
    /// </summary>
    static SoundsCommon _instance;
    private SoundModelNode _soundsVolume;
    private SoundModelNode _musicVolume;
    private Node _sounds;
    private Node _music;
    private IAppSettings _settings;

    /// <summary>
    /// Each event object is created once and reused for every send.
    /// </summary>
    static readonly ParamEvent<string> Click = new ParamEvent<string>("click");
    static readonly ParamEvent<string> ChallengeMissionChange = new ParamEvent<string>("challengeMissionDone");
    static readonly ParamEvent<string> Progress = new ParamEvent<string>("progress");
    static readonly ParamEvent<string> LevelUp = new ParamEvent<string>("levelUp");
    static readonly ParamEvent<string> Default = new ParamEvent<string>("default");
    static readonly ParamEvent<string> ContinueCountdown = new ParamEvent<string>("continuePopUp");
    static readonly ParamEvent<string> WheelEnd = new ParamEvent<string>("wheel_end");
    static readonly ParamEvent<string> WheelLightsTurnOff = new ParamEvent<string>("wheel_lights_turnoff");
    static readonly ParamEvent<string> WheelShow = new ParamEvent<string>("wheel_showup");
    static readonly ParamEvent<string> WheelStartRoll = new ParamEvent<string>("wheel_start_roll");
    /// <summary>
    /// Static handle to the looping wheel-roll sound, kept so StopWheelStartRoll can stop it
    /// directly.
    /// </summary>
    static SoundNode _wheelStartRollSnd;
    static readonly ParamEvent<string> HighScore = new ParamEvent<string>("highScore");

    public SoundsCommon() {
        _instance = this;
    }

    public void Create(MenuNodesFactory menuNodesFactory, IAppSettings settings) {
        _settings = settings;
        _sounds = menuNodesFactory.CreateSoundNode();
        _soundsVolume = new SoundModelNode(_sounds.Game, _sounds.ContentManager);
        _soundsVolume.Initialize();
        _soundsVolume.AddChild(_sounds);
        // Searches only the direct children of the sound node by file name. When nothing matches,
        // the handle stays null and both looping and stopping are skipped.
        _wheelStartRollSnd = _sounds.Children.OfType<SoundNode>().FirstOrDefault(s => s.SoundName=="Wheel_Start_Roll.ogg");
        if (_wheelStartRollSnd!=null) _wheelStartRollSnd.Loop = true;
        _music = menuNodesFactory.CreateMusicNode();
        _musicVolume = new SoundModelNode(_music.Game, _music.ContentManager);
        _musicVolume.Initialize();
        _musicVolume.AddChild(_music);
    }

    /// <summary>
    /// Most Play methods restart the sound state machine before sending, so the event is handled
    /// from the initial state whatever was playing before. Button clicks and the progress
    /// start/stop pair send their events without restarting.
    /// </summary>
    public static void PlayContinueCountdown() {
        _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(ContinueCountdown);
    }

    public static void PlayButtonClick() {
        _instance._sounds.StateMachine.SendEvent(Click);
    }

    public static void PlayChallengeMissionChange()
    {
         _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(ChallengeMissionChange);
    }

    public static void PlayLevelUp() {
        _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(LevelUp);
    }

    public static void PlayWheelEnd() {
        _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(WheelEnd);
    }

    public static void PlayHighScore() {
        _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(HighScore);
    }

    public static void PlayWheelLightsTurnOff() {
        _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(WheelLightsTurnOff);
    }

    public static void PlayWheelShow() {
        _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(WheelShow);
    }

    public static void PlayWheelStartRoll() {
        _instance._sounds.StateMachine.Restart();
        _instance._sounds.StateMachine.SendEvent(WheelStartRoll);
    }

    /// <summary>
    /// The sound is set to loop, so it is stopped explicitly before the state machine is reset.
    /// </summary>
    public static void StopWheelStartRoll() {
        if (_wheelStartRollSnd != null) _wheelStartRollSnd.Stop();
        _instance._sounds.StateMachine.Restart();
    }

    public static void StartProgress() {
        _instance._sounds.StateMachine.SendEvent(Progress);
    }

    /// <summary>
    /// Sends "default" to leave the state entered by StartProgress.
    /// </summary>
    public static void StopProgress() {
        _instance._sounds.StateMachine.SendEvent(Default);
    }

    public static void PlayLobbyMusic() {
        _instance._musicVolume.Active = true;
    }

    public static void StopLobbyMusic() {
        _instance._musicVolume.Active = false;
    }
    /// <summary>
    /// Sound volume is read from settings each frame, so changes apply at once. Music volume is
    /// neither refreshed nor updated while the music is inactive.
    /// </summary>
    public void Update(GameTime time) {
        _soundsVolume.SoundModel.Volume = _settings.SoundVolume;
        _soundsVolume.Update(time);
        if (_musicVolume.Active) {
            _musicVolume.SoundModel.Volume = _settings.MusicVolume;
            _musicVolume.Update(time);
        }
    }
}
}
