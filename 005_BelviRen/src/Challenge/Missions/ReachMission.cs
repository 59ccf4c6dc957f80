/*
 * Base for missions that track a current value toward a target. Both values live in one struct
 * that is saved and loaded as JSON, and subclasses change them through SetValue and Reset.
 */
namespace BelviRen.Challenge.Missions
{
	using System;
	using Newtonsoft.Json;
	using Play;

	internal abstract class ReachMission : Mission
	{
		private readonly bool _oneGame;
		/// <summary>
		/// A struct that is edited in place through this field; it is all zero until Load or
		/// SetParam sets it.
		/// </summary>
		protected Params _params;

		protected ReachMission(bool oneGame)
		{
			_oneGame = oneGame;
		}

		public override int Target
		{
			get { return _params.Target; }
		}

		public override int Current
		{
			get { return _params.Current; }
		}

		public override string Save()
		{
			return JsonConvert.SerializeObject(_params,Formatting.Indented);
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
			// Keeps the best value seen: with Current at 120, a value of 90 leaves it at 120.
			_params.Current = Math.Max(_params.Current, value);
		}

		protected void Reset()
		{
			// A completed mission keeps its progress.
			if (!IsDone)
			{
				_params.Current = 0;
			}
		}

		public override void EndRace()
		{
			base.EndRace();
			// Per-game missions start each race from zero.
			if (_oneGame)
			{
				Reset();
			}
		}

		protected struct Params
		{
			public int Current;
			public int Target;
		}
	}
}
