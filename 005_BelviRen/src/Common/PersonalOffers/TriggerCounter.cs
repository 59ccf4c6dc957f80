/*
 * Holds the session and per-user counts produced by one TriggerCounters.Increment call; the
 * setters are private, so the values stay fixed.
 */
namespace BelviRen.Common.PersonalOffers
{
    public class TriggerCounter
    {
        public TriggerCounter(int perSession, int perUser)
        {
            PerSession = perSession;
            PerUser = perUser;
        }

        public int PerSession { get; private set; }

        public int PerUser { get; private set; }
    }
}
