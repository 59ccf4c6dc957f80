/*
 * Counts coins only while a booster of the chosen type is active. BoosterStarted with that type
 * turns counting on and BoosterEnded with that type turns it off. With a Magnet mission, coins
 * collected before the magnet starts add nothing, while coins collected during it all count.
 */
using BelviRen.Play.Boosters;

namespace BelviRen.Challenge.Missions
{
	internal class CollectCoinsMissionWithBooster : CollectMission
    {
	    private readonly Booster.Type _boosterType;
	    /// <summary>
	    /// Starts false. It relies on start and end events arriving in pairs, since nothing else
	    /// clears it.
	    /// </summary>
	    private bool _collecting;

        public CollectCoinsMissionWithBooster(bool oneGame, Booster.Type boosterType)
            : base(oneGame)
		{
		    _boosterType = boosterType;
		}

		public override void CoinsCollected(int count)
		{
		    base.CoinsCollected(count);
			if (_collecting)
				Collect(count);
		}

		public override void BoosterStarted(Booster.Type type)
		{
		    base.BoosterStarted(type);
			if (_boosterType == type)
			        _collecting = true;
		}

		public override void BoosterEnded(Booster.Type type)
		{
			if(_boosterType == type)
				_collecting = false;
			base.BoosterEnded(type);
		}


	}
}
