/*
 * Base for counting missions. Params keeps Collected and Target, which Save and Load turn into
 * indented JSON and back. SetParam sets only the target, and subclasses add progress through
 * Collect.
 */
using Newtonsoft.Json;

namespace BelviRen.Challenge.Missions
{
	internal abstract class CollectMission : Mission
	{
	    /// <summary>
	    /// As a struct, it starts with both fields at zero until SetParam or Load fills it.
	    /// </summary>
	    protected Params _params;
        private readonly bool _oneGame;

	    protected CollectMission(bool oneGame)
		{
		    _oneGame = oneGame;
		}

	    public override int Current => _params.Collected;

	    public override int Target => _params.Target;

	    public override void SetParam(int param)
	    {
	        // Leaves Collected as it is, so a fresh mission starts from zero progress.
	        _params.Target = param;
	    }

        protected void Collect(int count)
        {
            _params.Collected += count;
        }

        public override void EndRace()
        {
            // With oneGame, an unfinished count returns to zero at race end: 7 of 10 becomes 0,
            // while 10 of 10 stays.
            if(_oneGame && _params.Collected < _params.Target)
                _params.Collected = 0;

            base.EndRace();
        }

        public override string Save()
        {
            return JsonConvert.SerializeObject(_params, Formatting.Indented);
        }

        public override void Load(string config)
        {
            _params = JsonConvert.DeserializeObject<Params>(config);
        }


        protected struct Params
        {
            public int Collected;

            public int Target;
        }
	}
}
