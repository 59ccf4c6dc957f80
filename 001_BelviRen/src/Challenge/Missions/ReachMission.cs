/*
 * High-water-mark missions. ReachMission keeps the best value seen along with the target; SetValue
 * only raises the value, and Reset zeroes it unless the mission is already done. DistanceMission
 * turns successive race distance reports into increments, credited only while CheckRule holds. The
 * two subclasses here reset progress when a booster or a coin is picked up.
 */
using Newtonsoft.Json;
using System;
using BelviRen.Play;

namespace BelviRen.Challenge.Missions
{
	abstract class ReachMission : Mission
	{
		protected struct Params
		{
			public int Current;
			public int Target;
		}
		protected Params _params;

		public override int Target { get { return _params.Target; } }

		public override int Current { get { return _params.Current; } }

		private readonly bool _oneGame;
		protected ReachMission(bool oneGame)
		{
			_oneGame = oneGame;
		}

		public override string Save()
		{
			return JsonConvert.SerializeObject(_params, Formatting.Indented);
		}

		public override void Load(string config)
		{
			_params = JsonConvert.DeserializeObject<Params>(config);
		}

		public override void SetParam(int param)
		{
			_params.Target = param;
		}

		protected void SetValue(int value)
		{
			// For example, Current 300 with value 250 stays 300, while value 400 raises it.
			_params.Current = Math.Max(_params.Current, value);
		}

		protected void Reset()
		{
			// A finished mission is never reset, so completion is permanent.
			if (!IsDone)
			{
				_params.Current = 0;
			}
		}

		public override void EndRace()
		{
			base.EndRace();
			if (_oneGame)
			{
				Reset();
			}
		}
	}

	class DistanceMission : ReachMission 
	{
		protected virtual bool CheckRule { get { return true; } }
		private int _lastDistance;
		public override void StartRace()
		{
			base.StartRace();
			_lastDistance = 0;
		}

		public override void RaceStats(RaceStats raceStats)
		{
			if (CheckRule)
			{
				// Delta since the last credited report: last 100 and new 130 adds 30.
				// _lastDistance is zeroed at race start, so the first report counts from 0.
				var delta = raceStats.Distance - _lastDistance;
				if (delta > 0)
				{
					SetValue(Current + delta);
					// Also advanced while CheckRule is false, so distance covered then is never
					// credited.
					_lastDistance = raceStats.Distance;
				}
			}
			else
			{
				_lastDistance = Math.Max(_lastDistance, raceStats.Distance);
			}
			base.RaceStats(raceStats);	
		}

		public DistanceMission(bool oneGame) : base(oneGame)
		{
		}
	}

	class AvoidBoostersMission : DistanceMission
	{
		public AvoidBoostersMission() : base(true) { }

		public override void BoosterCollected(Play.Boosters.Booster.Type type)
		{
			base.BoosterCollected(type);
			Reset();
		}
	}

	class AvoidCoinsMission : DistanceMission
	{
		public AvoidCoinsMission() : base(false) { }

		public override void CoinsCollected(int count)
		{
			base.CoinsCollected(count);
			Reset();
		}
	}
}
