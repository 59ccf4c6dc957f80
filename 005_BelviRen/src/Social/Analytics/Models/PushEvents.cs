/*
 * Two push event payloads built on the client event base. The sent event also carries a
 * SecToDisplay count.
 */
namespace BelviRen.Social.Analytics.Models
{
    class PushCancellationEventModel : ClientEventModel
    {
        public string UniqueIdentifier;
        public string MessageId;
    }

    class PushSentEventModel : ClientEventModel
    {
        public string UniqueIdentifier;
        public int SecToDisplay;
        public string MessageId;
    }
}
