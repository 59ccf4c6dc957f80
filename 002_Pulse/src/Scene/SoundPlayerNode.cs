/*
 * A sound model node that drives an AbstractPlayer, mirroring the node's loop flag and world
 * volume onto it and exposing Play and Stop as registered methods. A MonitorFramePulse serves as
 * the node's pulser, and its pause and resume notifications pause and resume the player. Play
 * starts the monitor only in Auto life mode, while Stop always stops it.
 */
using Pulse.AudioPlayers;
using Pulse.Components;
using Pulse.Content;

namespace Pulse.Scene
{
	public class SoundPlayerNode : SoundModelNode
	{
		private readonly MonitorFramePulse _framePulse;

		private readonly ComponentLifeMode _mode;

		private AbstractPlayer _player;

		private bool _loop;

		public new static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		public new static readonly MethodMap MethodMap = RegisterMethods(new MethodMap());

		protected SoundPlayerNode(Game game, IContentManager contentManager, ComponentLifeMode mode)
			: base(game, contentManager)
		{
			_mode = mode;
			_framePulse = new MonitorFramePulse(game);
			// These handlers are removed again in Dispose.
			_framePulse.PausePulsate += OnPausePulse;
			_framePulse.ResumePulsate += OnResumePulse;
			Pulser = _framePulse;
		}

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		public override MethodMap GetMethodMap()
		{
			return MethodMap;
		}

		protected new static MethodMap RegisterMethods(MethodMap map)
		{
			map.Register<SoundPlayerNode>("Play", o => o.Play());
			map.Register<SoundPlayerNode>("Stop", o => o.Stop());

			return Node.RegisterMethods(map);
		}

		protected new static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<SoundPlayerNode, bool>("Loop", (o, v) => o.Loop = v, o => o.Loop, false);

			return SoundModelNode.RegisterProperties(map);
		}

		public AbstractPlayer Player
		{
			get { return _player; }
			set
			{
				// A newly assigned player picks up the local Volume and the Loop value. Update
				// later replaces the volume with the world volume.
				_player = value;
				if (_player != null)
				{
					_player.Volume = SoundModel.Volume;
					_player.Looping = Loop;
				}
			}
		}

		public bool Loop
		{
			get { return _loop; }
			set
			{
				if (_player != null)
				{
					_player.Looping = value;
				}
				_loop = value;
			}
		}

		public override void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
		{
			base.Update(time, transformModel, customModels);
			if (_player != null)
			{
				// Applies SoundModel.WorldVolume after base.Update on every update.
				_player.Volume = SoundModel.WorldVolume;
			}
		}

		public void Play()
		{
			if (_mode == ComponentLifeMode.Auto)
			{
				_framePulse.StartMonitor();
			}
			if (_player != null)
			{
				_player.Play();
			}
		}

		public void Stop()
		{
			if (_player != null)
			{
				_player.Stop();
			}
			_framePulse.StopMonitor();
		}

		private void OnPausePulse()
		{
			if (_player != null)
			{
				_player.Pause();
			}
		}

		private void OnResumePulse()
		{
			if (_player != null)
			{
				_player.Resume();
			}
		}

		protected override void OnDeinitialize()
		{
			base.OnDeinitialize();
			// Stop runs before the player is disposed, and it also stops the frame monitor.
			Stop();
			if (_player != null)
			{
				_player.Dispose();
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_framePulse.PausePulsate -= OnPausePulse;
			_framePulse.ResumePulsate -= OnResumePulse;
		}
	}
}
