/*
 * Keeps the set of live explosions, each drifting upward at its own speed, and advances, draws and
 * disposes of them. Create must run first, since Explode reads the stored nodes factory and
 * vibrate manager. Explode builds an explosion, adds it to the list, may vibrate the device and
 * picks a sound through GameSounds. Update moves each entry and removes finished ones, Draw
 * renders what is left, and Destroy tears all of them down.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Components;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Autofac;
using Pulse.Events;
using BelviRen.Play.Obstacles;

namespace BelviRen.Play
{
	public class ExplosionManager
	{
		private class Entry
		{
			public Explosion Explosion;
			public float Speed;
			public Vector2D Position;
		}

		private NodesFactory _nodesFactory;
		private IVibrateManager _vibrateManager;
		private readonly List<Entry> _entries = new List<Entry>();

		public void Create(NodesFactory nodesFactory, IVibrateManager vibrateManager)
		{
			_nodesFactory = nodesFactory;
			_vibrateManager = vibrateManager;
		}

		public void Update(GameTime time)
		{
			float elapsed = (float)time.ElapsedTime.TotalSeconds;
			for (int i = 0; i < _entries.Count; ++i)
			{
				var entry = _entries[i];
				entry.Explosion.Update(time);
				// Speed is scaled by elapsed seconds and by 100, so a speed of 2 at 0.016 s moves
				// 3.2 units. The negative y sends the explosion up the screen.
				float move = entry.Speed * elapsed * 100;
				entry.Explosion.Move(new Vector2D(0, -move));
				if (entry.Explosion.IsFinished)
				{
					entry.Explosion.Destroy();
					// Removal copies the last entry into slot i and drops the tail, so list order
					// is not kept and nothing shifts down.
					_entries[i] = _entries[_entries.Count - 1];
					_entries.RemoveAt(_entries.Count - 1);
				}
			}
		}

		public void Draw(GameTime time, Batcher batcher)
		{
			for (int i = 0; i < _entries.Count; ++i)
			{
				var entry = _entries[i];
				entry.Explosion.Draw(time, batcher);
			}
		}

		public Explosion Explode(Node node, Explosion.Size size, float speed, EnemyVehicle.Type type)
		{
			var explosion = new Explosion();
			explosion.Create(_nodesFactory, size);
			explosion.Explode(node);

			if (size == Explosion.Size.GusTrack || size == Explosion.Size.Tank)
			{
				// Only the two large sizes vibrate, for an eighth of Duration cast to int, so a
				// Duration of 800 gives 100.
				_vibrateManager.Vibrate((int)(explosion.Duration * 0.125));
			}

			var entry = new Entry 
			{
				Explosion = explosion,
				Speed = speed,
			};

			_entries.Add(entry);

			switch (type) {
			case EnemyVehicle.Type.Rival:
				GameSounds.PlayExplosionRival();
				break;
			case EnemyVehicle.Type.GasTruck:
				GameSounds.PlayGasTruckExposion();
				break;
			case EnemyVehicle.Type.ShieldedVan:
				GameSounds.PlayMoneyTruckExposion();
				break;
			default:
				GameSounds.PlayExplosion();
				break;
			}

			return explosion;
		}

		public void Destroy()
		{
			for (int i = 0; i < _entries.Count; ++i)
			{
				var entry = _entries[i];
				entry.Explosion.Destroy();
			}
			_entries.Clear();
		}
	}
}
